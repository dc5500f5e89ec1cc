/*
 * Serializable types for leaderboard queries: the request names the leaderboard ids and a bucket
 * size, and each item is one ranked entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Nakama;
using Nakama.Helpers;

[System.Serializable]
public class LeaderboardRequest
{
    public List<string> ids;
    public int bucketSize;
}

[System.Serializable]
public class LeaderboardItemData
{
    public string userId;
    public string displayName;
    public int rank;
    public int score;
}
