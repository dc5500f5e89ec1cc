/*
 * Fills and refreshes the per-seat stats panels. init gives each seat its colour and player data,
 * and UpdateStats passes new player data. Both index stats by player index, so stats needs at
 * least as many entries as there are players.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    public static PlayerStats Instance;

    [SerializeField] private stats[] stats;
    public Colors Colors;

    private void Awake()
    {
        Instance = this;
    }

    public void init(MatchData data)
    {
        for (int i = 0; i < data.match_players.Length; i++)
        {
            stats[i].init(Colors.GetNormalColor(i), data.match_players[i]);
        }
    }

    public void UpdateStats(MatchData.Player[] players)
    {
        for (int i = 0; i < players.Length; i++)
        {
            stats[i].UpdateProfile(players[i]);
        }
    }
}
