/*
 * Asset that lists the selectable seat layouts, plus a static MatchConfig that holds the chosen
 * menu options, which LudoClient reads when the game scene starts.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/MatchMaker")]
public class MatchMaker : ScriptableObject
{
    public List<MatchLenght> matchMake;
    /// <summary>
    /// Being static, the config survives scene loads but is never saved.
    /// </summary>
    public static MatchConfig config = new MatchConfig();
}
[System.Serializable]
public class MatchLenght
{
    public string playerCount;
    public MatchData.PlayerType[] matchLenght;
}
public class MatchConfig
{
    public bool robotGame;
    public bool onlineGame;
    /// <summary>
    /// Indexes MatchMaker.matchMake and selects the seat layout; it defaults to 2 until a menu sets
    /// it.
    /// </summary>
    public int MatchLenghtIndex = 2;
}
