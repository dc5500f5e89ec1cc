/*
 * Asset that stores one MatchData snapshot and can be created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "custom match data", menuName = "SO/custom match data", order = 0)]
public class CustomDataSO : ScriptableObject
{
    public MatchData data;
}
