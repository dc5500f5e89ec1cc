/*
 * Central main-menu object that other scripts reach through Instance to get the panels, the
 * balance display and the not-enough-coin popup prefab. On Start it copies the coins, display
 * name, and equipped ring and middle sprites from the player data into the header, then starts
 * background music track 0. UpdateProfile can be called again whenever that data changes.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager _Instance;
    public static MainMenuManager Instance
    {
        get
        {
            // When nothing is cached, or the cached object was destroyed, the instance is looked
            // up in the scene and stored.
            if (!_Instance)
            {
                return _Instance = FindObjectOfType<MainMenuManager>();
            }
            return _Instance;
        }
    }

    public RTLTextMeshPro displayName;
    public Image profilePicture_ring;
    public Image profilePicture_middle;
    public Balance balance;

    public PanelScript firstMenu;
    public PanelScript offlineMenu;
    public PanelScript onlineMenu;
    public PanelScript shop;
    public PanelScript profile;
    public PanelScript leaderboard;
    public PanelScript setting;
    public NotEnoughCoin notEnoughCoin;

    void Start()
    {
        UpdateProfile();
        BackgroundMusic.instance.Play(0);
    }

    public void UpdateProfile()
    {
        balance.UpdateBalance(MultiplayerManager.Instance.playerData.coin);
        displayName.text = MultiplayerManager.Instance.playerData.displayName;
        profilePicture_ring.sprite = GameManager.Instance.skins.GetRing(MultiplayerManager.Instance.playerData.active_RingId);
        profilePicture_middle.sprite = GameManager.Instance.skins.GetMiddle(MultiplayerManager.Instance.playerData.active_MiddleId);
    }
}
