/*
 * While enabled, follows MultiplayerManager state changes to swap the loading panel with the
 * online menu: entering lookingForGame shows loading and hides the menu, leaving it does the
 * reverse. Other transitions change nothing.
 */
using TMPro;
using UnityEngine;


    public class FindingMatchPanel : MonoBehaviour
    {
        [SerializeField] PanelScript loadingPanel;
    void OnEnable()
    {
        MultiplayerManager.Instance.OnChecngeState += OnChangeState;
    }

    void OnChangeState(MultiplayerManager.State previos, MultiplayerManager.State newsState)
        {
            print("OnChangeStateColled");
        if (newsState == MultiplayerManager.State.lookingForGame)
        {
            loadingPanel.SetActive(true);
            MainMenuManager.Instance.onlineMenu.SetActive(false);
        }
        else if (previos == MultiplayerManager.State.lookingForGame)
        {
            loadingPanel.SetActive(false);
            MainMenuManager.Instance.onlineMenu.SetActive(true);
        }
        }

    private void OnDisable()
    {
        MultiplayerManager.Instance.OnChecngeState-= OnChangeState;
    }
}
