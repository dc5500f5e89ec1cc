/*
 * One leaderboard row. It fills the rank, name and score texts from a LeaderboardItemData and sets
 * the ring and middle sprites from the game's skin set.
 */
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;

public class LeaderboardItem : MonoBehaviour
{
    [SerializeField]
    private RTLTextMeshPro rank;

    [SerializeField]
    private RTLTextMeshPro userName;

    [SerializeField]
    private RTLTextMeshPro score;

    [SerializeField]
    private Image ring;

    [SerializeField]
    private Image middle;

    private string userId;
    public void init(LeaderboardItemData data)
    {
        userId = data.userId;
        rank.text = data.rank.ToString();
        userName.text = data.displayName;
        score.text = data.score.ToString();

        // Skin index 1 is used for every row, whatever the player's own skins are.
        ring.sprite = GameManager.Instance.skins.GetRing(1);
        middle.sprite = GameManager.Instance.skins.GetMiddle(1);
    }

    public void OnClick()
    {
    }
}
