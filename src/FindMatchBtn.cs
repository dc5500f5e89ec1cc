/*
 * Starts matchmaking for the serialized match type when the locally known coin count covers the
 * cost, refreshing the balance from the server first; otherwise shows the not-enough-coin popup.
 * Cancelling passes on to MultiplayerManager.
 */
using System;
using TMPro;
using UnityEngine;
using RTLTMPro;

public class FindMatchBtn : MonoBehaviour
{
    [SerializeField] MultiplayerManager.MatchType matchType;
    [SerializeField] RTLTextMeshPro costText;
    public int cost;
    [SerializeField] RTLTextMeshPro winPrizeText;
    public async void FindMatch()
    {
        if (cost <= MultiplayerManager.Instance.playerData.coin)
        {

            await MainMenuManager.Instance.balance.UpdateBalance();
            MultiplayerManager.Instance.MakeOrJoinMatch(matchType);

        }
        else
        {

            var notEnoughCoin = Instantiate(MainMenuManager.Instance.notEnoughCoin, MainMenuManager.Instance.transform);
            notEnoughCoin.Show();
        }
    }

    public void CancleFindingMatch()
    {
        MultiplayerManager.Instance.CancleMakeOrJoinMatch();

    }


}
