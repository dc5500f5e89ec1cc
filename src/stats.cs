/*
 * Runs one player's stats panel: name, piece skin, colour, three health icons and a leave notice.
 * init fills all of it. UpdateProfile refreshes health and marks the seat inactive when the player
 * type is empty_user.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class stats : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private GameObject pieceGameObj;
    [SerializeField] private Image Ring;
    [SerializeField] private Image Middle;
    [SerializeField] private Image playerColor;
    [SerializeField] private GameObject healthGameObj;
    [SerializeField] private Image[] healths;
    [SerializeField] private Sprite deActiveHealth;
    [SerializeField] GameObject leaveObject;
    [SerializeField] TextMeshProUGUI leaveNoticeText;



    public void init(Color color, MatchData.Player player)
    {
        UpdateProfile(player);
        Name.text = player.player_name;
        Ring.sprite = GameManager.Instance.skins.GetRing(player.pieceSkin_ring);
        Middle.sprite = GameManager.Instance.skins.GetMiddle(player.pieceSkin_middle);
        playerColor.color = color;
    }

    public void SetPlayerActive(bool yes)
    {
        // Local games hide the name, piece and health. Online games instead toggle the leave
        // notice and set its text.
        if (LudoClient.instance.isLocalGame)
        {
            Name.gameObject.SetActive(yes);
            pieceGameObj.SetActive(yes);
            healthGameObj.SetActive(yes);
            return;
        }
        leaveObject.SetActive(!yes);
        leaveNoticeText.text = "از بازی رفت";
    }

    void UpdateHealth(int health)
    {
        // Greys out icons from the third one down to health + 1. For example, health 1 greys
        // healths[2] and healths[1], and health 0 greys all three. Icons are never set back to
        // active here.
        for (int i = 3; i > health; i--)
        {
            healths[i - 1].sprite = deActiveHealth;
        }
    }

    public void UpdateProfile(MatchData.Player data)
    {
        UpdateHealth(data.health);
        if (data.type == MatchData.PlayerType.empty_user)
        {
            // Only false is passed from here, so a seat that stops being empty is not shown again
            // by this method.
            SetPlayerActive(false);
        }
    }
}
