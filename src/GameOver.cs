/*
 * Fills the end-of-game panel from the winner's seat index.
 */
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    [SerializeField] RTLTextMeshPro Winner;
    [SerializeField] RTLTextMeshPro youLoseText;
    [SerializeField] Colors Colors;
    [SerializeField] GameObject WinPanel;
    [SerializeField] GameObject LosePanel;

    public void init(int winnerIndex)
    {
        // Online, the win panel appears only when the winner is this client's own index. A local
        // game has no own seat, so the lose panel always shows, with its heading replaced by a
        // fixed end-of-game text.
        if (!LudoClient.instance.isLocalGame)
        {
            if (winnerIndex == LudoClient.instance.server.myIndex)
            {
                WinPanel.SetActive(true);
            }
            else
            {
                LosePanel.SetActive(true);
            }
        }
        else
        {
            LosePanel.SetActive(true);
            youLoseText.text = "پایان بازی";
        }
        // The winner text and color come from the same index, so index 2 gets the third message
        // and the color Colors returns for index 2.
        Winner.text = MakeWinnerText(winnerIndex);
        Winner.color = Colors.GetNormalColor(winnerIndex);
    }

    string MakeWinnerText(int winner)
    {
        // Indices 0 to 3 each map to a fixed message, and any other index gives an empty string.
        switch (winner)
        {
            case 0:
                return "سبز برنده شد";
            case 1:
                return "بنفش برنده شد";
            case 2:
                return "آبی برنده شد";
            case 3:
                return "قرمز برنده شد";
            default:
                return "";
        }
    }
}
