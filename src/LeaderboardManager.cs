/*
 * Asks MultiplayerManager for the weekly or seasonal bucketed leaderboard and shows the rows under
 * the matching container. Each board keeps its own list of row objects, which is reused between
 * fetches: existing rows are filled again, extra rows are destroyed, and missing rows are cloned
 * from the template. A single self-rank row is rebuilt at the end of every refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    [SerializeField]
    private LeaderboardItem leaderboardItem;

    [SerializeField]
    private LeaderboardItem selfRankMudel;

    [SerializeField]
    private Transform weeklyPlaceHolder;
    [SerializeField]
    private Transform seasonlyPlaceHolder;

    [SerializeField]
    TabGroup TabGroup;

    List<LeaderboardItem> _weekly = new List<LeaderboardItem>();
    List<LeaderboardItem> _seasonly = new List<LeaderboardItem>();

    private LeaderboardItem _selfRank;

    public void OnEnable()
    {
        TabGroup.Show();
    }
    /// <summary>
    /// Because this is async void, callers cannot await it or catch its errors, and the rows change
    /// whenever the request finishes.
    /// </summary>
    public async void FetchWeekly()
    {
        var data = await MultiplayerManager.Instance.GetLeaderboard(new LeaderboardRequest()
        {
            ids = new List<string>() { "bucketed_weekly" },
            bucketSize = 10
        });

        ShowData(data, _weekly, weeklyPlaceHolder);
    }

    public async void FetchSeasonly()
    {
        var data = await MultiplayerManager.Instance.GetLeaderboard(new LeaderboardRequest()
        {
            ids = new List<string>() { "bucketed_seasonly" },
            bucketSize = 10
        });

        ShowData(data, _seasonly, seasonlyPlaceHolder);
    }

    void ShowData(List<LeaderboardItemData> result , List<LeaderboardItem> items , Transform itemsTransform)
    {
        // Only one self-rank row exists at a time, and both boards share it, so each refresh
        // destroys the previous one.
        if (_selfRank != null)
        {
            Destroy(_selfRank.gameObject);
        }

        // Example: with 7 results and 10 rows, rows 0–6 are filled again and rows 7–9 are
        // destroyed. Removal always uses index j because RemoveAt shifts the later rows down.
        if (result.Count < items.Count)
        {
            int j = 0;
            for (j = 0; j < result.Count; j++)
            {
                items[j].init(result[j]);
            }
            while (items.Count > j)
            {
                Destroy(items[j].gameObject);
                items.RemoveAt(j);
            }
        }
        else
        {
            // Example: with 12 results and 10 rows, rows 0–9 are filled again and two new rows are
            // cloned for results 10 and 11. Equal counts only refill.
            int j = 0;
            for (j = 0; j < items.Count; j++)
            {
                items[j].init(result[j]);
            }

            for (; j < result.Count; j++)
            {
                var l = Instantiate<LeaderboardItem>(leaderboardItem , itemsTransform);
                l.init(result[j]);
                items.Add(l);
            }
        }

        // The new self-rank row goes under the current board's container and is not given any
        // data.
        _selfRank = Instantiate<LeaderboardItem>(selfRankMudel, itemsTransform);
    }
}
