/*
 * Offline match setup menu. A group of toggles picks the seat-layout index and another toggle
 * picks robot opponents. MatchMake writes both into MatchMaker.config, marks the game offline and
 * starts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineMatch : MonoBehaviour
{
    [SerializeField]
    private Toggle[] toggles;

    [SerializeField]
    private Toggle robotGame;

    /// <summary>
    /// Starts at 0 and is written into the config even if no toggle ever changes.
    /// </summary>
    int matchLenght = 0;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onValueChanged.AddListener(OnToggleValueChanged);
        }
    }

    public void MatchMake()
    {
        MatchMaker.config.MatchLenghtIndex = matchLenght;
        MatchMaker.config.robotGame = robotGame.isOn;
        MatchMaker.config.onlineGame = false;
        GameManager.Instance.StartGame();
    }

    /// <summary>
    /// Reacts only when a toggle turns on. The chosen index is the last toggle that is on, which
    /// selects the layout at the same position in MatchMaker.matchMake.
    /// </summary>
    public void OnToggleValueChanged(bool isOn)
    {
        if (isOn)
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].isOn)
                {
                    matchLenght = i;
                }
            }
        }
    }

    public void Back()
    {
        GetComponent<PanelScript>().SetActive(false);
        MainMenuManager.Instance.firstMenu.SetActive(true);
    }
}
