/*
 * Handlers that UI buttons call to move between main menu panels, each hiding or showing
 * GameObjects held by the MainMenuManager singleton, plus hooks that pass on to the match client,
 * the game scene close popup, the chat box and application quit.
 */
using UnityEngine;

public class BtnFunction : MonoBehaviour
{
    public void OpenShop()
    {
        MainMenuManager.Instance.firstMenu.SetActive(false);
        MainMenuManager.Instance.shop.SetActive(true);
    }
    /// <summary>
    /// The setting panel opens over whatever is showing, since firstMenu is left active here.
    /// </summary>
    public void OpenSetting()
    {
        MainMenuManager.Instance.setting.SetActive(true);
    }
    public void OpenOfflineMenu()
    {
        MainMenuManager.Instance.firstMenu.SetActive(false);
        MainMenuManager.Instance.offlineMenu.SetActive(true);
    }
    public void OpenOnlineMenu()
    {
        MainMenuManager.Instance.firstMenu.SetActive(false);
        MainMenuManager.Instance.onlineMenu.SetActive(true);
    }
    public void OpenProfile()
    {
        MainMenuManager.Instance.profile.SetActive(true);
        MainMenuManager.Instance.firstMenu.SetActive(false);
    }
    public void OpenLeaderboard()
    {
        MainMenuManager.Instance.leaderboard.SetActive(true);
        MainMenuManager.Instance.firstMenu.SetActive(false);
    }
    /// <summary>
    /// Returns to the first menu by hiding the online, offline, shop, profile and leaderboard
    /// panels; the setting panel is not touched, and UpdateProfile refreshes the profile view as
    /// the first menu comes back.
    /// </summary>
    public void OpenMainMenu()
    {
        MainMenuManager.Instance.onlineMenu.SetActive(false);
        MainMenuManager.Instance.offlineMenu.SetActive(false);
        MainMenuManager.Instance.shop.SetActive(false);
        MainMenuManager.Instance.profile.SetActive(false);
        MainMenuManager.Instance.firstMenu.SetActive(true);
        MainMenuManager.Instance.UpdateProfile();
        MainMenuManager.Instance.leaderboard.SetActive(false);
    }
    public void CloseMatch()
    {
        LudoClient.instance.CloseMatch();
    }
    public void ShowCloseMatchPopup()
    {
        GameSceneUi.instance.ClosePopup.SetActive(true);
    }
    public void CloseGame()
    {
        Application.Quit();
    }
    public void ShowChatBox()
    {
        Chatbox.ShowChatBoxPanel();
    }
}
