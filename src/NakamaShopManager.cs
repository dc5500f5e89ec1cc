/*
 * Loads shop items and inventory through MultiplayerManager when the shop first starts, then shows
 * the tab group; later enables show it again only once that load has finished. Buy and Equip
 * serialize a request with JsonUtility, call the buy_item or equip_item RPC and parse the reply
 * into the nested result types, which with the enums describe those payloads and item kinds.
 */
using DG.Tweening;
using Nakama.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NakamaShopManager : MonoBehaviour
{
    public static NakamaShopManager Instance { get; private set; }
    public static int coin { get; private set; }
    public TabGroup tabGroup;
    /// <summary>
    /// Set only after Start's loads complete; the first OnEnable runs before Start, so tabs are not
    /// shown before data exists.
    /// </summary>
    private bool isDataTaken;
    private void Awake()
    {
        Instance = this;
    }

    private async void Start()
    {
        await MultiplayerManager.Instance.GetItems();
        await MultiplayerManager.Instance.GetInventory();
        isDataTaken = true;
        tabGroup.Show();
    }

    private void OnEnable()
    {
        if (isDataTaken)
        {
            tabGroup.Show();
        }
    }


    public async Task<BuyResult> Buy(BuyRequest request)
    {
        var requestJson = JsonUtility.ToJson(request);
        var apiRequest = await NakamaManager.Instance.SendRPC("buy_item", requestJson);
        var resultResponse = JsonUtility.FromJson<BuyResult>(apiRequest.Payload);
        return resultResponse;
    }

    public async Task<EquipResult> Equip(EquipItem request)
    {
        var requestJson = JsonUtility.ToJson(request);
        var apiRequest = await NakamaManager.Instance.SendRPC("equip_item", requestJson);
        var resultResponse = JsonUtility.FromJson<EquipResult>(apiRequest.Payload);
        return resultResponse;

    }

    /// <summary>
    /// Hides the shop's own PanelScript, reopens the first menu and refreshes the profile.
    /// </summary>
    public void Back()
    {

        GetComponent<PanelScript>().SetActive(false);
        MainMenuManager.Instance.firstMenu.SetActive(true);
        MainMenuManager.Instance.UpdateProfile();

    }

    [System.Serializable]
    public class GetShopResult
    {
        public List<ShopItem> data;
    }
    [System.Serializable]
    public class ShopItem
    {
        public int id;
        public string name;
        public int price;
        public ItemType type;
    }
    [System.Serializable]
    public class GetInventoryResult
    {
        public int id;
        public ItemType type;
    }
    /// <summary>
    /// JsonUtility writes enums as their numbers, so a Dice item goes to the server as 1.
    /// </summary>
    public enum ItemType
    {
        Dice = 1,
        PieceRing = 2,
        PieceMiddle = 3
    }
    [System.Serializable]
    public class BuyRequest
    {
        public List<BuyRequestItem> items;

        public BuyRequest(List<BuyRequestItem> items)
        {
            this.items = items;
        }
    }
    [System.Serializable]
    public class BuyRequestItem
    {
        public ItemType itemType;
        public int itemId;

        public BuyRequestItem(ItemType itemType, int itemId)
        {
            this.itemType = itemType;
            this.itemId = itemId;
        }
    }
    [System.Serializable]
    public class BuyResult
    {
        public BuyResultType result_type;
        public int new_coin;
        public List<BuyRequestItem> items_boughts;
    }

    [System.Serializable]
    public class EquipResult
    {
        public bool success;
        public EquipItem equippedItem;
        public string error;
    }

    [System.Serializable]
    public class EquipItem
    {
        public int id;
        public ItemType type;
    }

    /// <summary>
    /// Dice_Content.Buy switches on these three values to update the balance, show the
    /// not-enough-coin popup or do nothing.
    /// </summary>
    public enum BuyResultType
    {
        Ok,
        CoinNotEnough,
        OtherError
    }
}
