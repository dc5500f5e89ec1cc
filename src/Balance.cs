/*
 * Shows the player's coin count in a text field and keeps playerData.coin in step, either from an
 * amount already known or by fetching the wallet from the server first.
 */
using RTLTMPro;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class Balance : MonoBehaviour
{
    [SerializeField] RTLTextMeshPro Amount;
    public void UpdateBalance(int amount)
    {
        Amount.text = amount.ToString();
        MultiplayerManager.Instance.playerData.coin = amount;
    }
    public async Task UpdateBalance()
    {
        var apiResponse = await MultiplayerManager.Instance.GetWallet();
        MultiplayerManager.Instance.playerData.coin = apiResponse.coins;

        Amount.text = apiResponse.coins.ToString();

    }



}
