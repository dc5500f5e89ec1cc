/*
 * Drives one dice card in the dice shop: init spawns a copy of the dice model, records its
 * starting transform and fills name, price label and equip state. Ownership comes from
 * MultiplayerManager's inventory dice list and equip state from playerData.active_DiceId. Buy
 * either equips an owned dice or buys it through NakamaShopManager and then equips it. Equip waits
 * for server confirmation before updating local data and telling Shop_Dice. Rotate, Stop, Inspect
 * and ResetDice run the spinning preview.
 */
using DG.Tweening;
using RTLTMPro;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using static NakamaShopManager;

public class Dice_Content : MonoBehaviour
{
    [SerializeField] RTLTextMeshPro PriceText;
    [SerializeField] RTLTextMeshPro NameText;
    [SerializeField] Transform ContentPlaceHolder;
    [SerializeField] GameObject EquipText;
    [SerializeField] GameObject ApplyButton;

    [HideInInspector] public GameObject Content;

    [HideInInspector] public Vector3 OriginalContentPos;
    [HideInInspector] public Vector3 OriginalContentScale;
    [HideInInspector] public Quaternion OriginalContentRotate;

    public int id;
    int price;
    // INIT Content Prefeb Gameobject And Set The Price
    public void init(int id, GameObject content, int price, string name)
    {
        this.price = price;
        this.id = id;
        // The scale is set to 1200 before the original values are stored, so ResetDice returns to
        // that scale rather than the prefab's.
        Content = Instantiate(content, ContentPlaceHolder);
        Content.transform.localScale = new Vector3(1200, 1200, 1200);
        OriginalContentPos = Content.transform.position;
        OriginalContentScale = Content.transform.localScale;
        OriginalContentRotate = Content.transform.rotation;
        SetPrice();
        CheckForEquiption();
        NameText.text = name;
    }
    public void SetPrice()
    {
        // Ownership is checked before price, so an owned dice shows the owned label even at price
        // 0; an unowned dice at price 0 shows the free label, otherwise the number, e.g. 250 shows
        // "250".
        if (IsBuyed())
        {
            PriceText.text = "انتخاب";
        }
        else if (price == 0)
        {
            PriceText.text = "رایگان";
        }
        else
        {
            PriceText.text = price.ToString();
        }
    }
    public void CheckForEquiption()
    {
        if (IsEquiped())
        {
            ApplyButton.SetActive(false);
            EquipText.SetActive(true);
        }
        else
        {
            ApplyButton.SetActive(true);
            EquipText.SetActive(false);
        }
    }

    // Handle Buying The Dice
    public bool IsBuyed()
    {
        return MultiplayerManager.Instance.inventory.dices.Contains(id);
    }
    public async void Buy()
    {
        // An owned dice skips the purchase. CanBuy is a local check by Shop_Dice, and the server
        // can still answer CoinNotEnough.
        if (IsBuyed())
        {
            Equip();
        }
        else if (Shop_Dice.Instance.CanBuy(price))
        {
            var request = new List<BuyRequestItem>
            {
                new BuyRequestItem(ItemType.Dice, id),
            };
            var res = await NakamaShopManager.Instance.Buy(new BuyRequest(request));

            switch (res.result_type)
            {
                case BuyResultType.OtherError:
                    break;
                case BuyResultType.Ok:
                    // The server's new coin total replaces the shown and stored balance, and each
                    // bought id is added to the local dice list so IsBuyed turns true before
                    // equipping.
                    MainMenuManager.Instance.balance.UpdateBalance(res.new_coin);
                    foreach (var item in res.items_boughts)
                    {
                        MultiplayerManager.Instance.inventory.dices.Add(item.itemId);
                    }
                    Equip();
                    break;
                case BuyResultType.CoinNotEnough:
                    Instantiate(MainMenuManager.Instance.notEnoughCoin, new Vector3(0f, 0f, -100f), Quaternion.identity, MainMenuManager.Instance.transform).Show();
                    break;
                default:
                    break;
            }
        }
        else
        {
            Instantiate(MainMenuManager.Instance.notEnoughCoin, new Vector3(0, 0, -100), Quaternion.identity, MainMenuManager.Instance.transform).Show();
        }
        SetPrice();
    }

    // Equip Or Equip The Dice By If The Dice Has Buyed Or Not
    public bool IsEquiped()
    {
        return MultiplayerManager.Instance.playerData.active_DiceId == id;
    }
    public async void Equip()
    {
        // Local state changes only when the server reports success; on failure the error is
        // printed and the equipped id stays as it was.
        var response = await NakamaShopManager.Instance.Equip(new EquipItem() { id = id, type = ItemType.Dice });
        if (response.success)
        {
            MultiplayerManager.Instance.playerData.active_DiceId = id;
            Shop_Dice.Instance.Equip(this);
        }
        else
        {
            print(response.error);
        }
    }

    // Handle Rotation And Inspection For Dice Content
    public void Rotate()
    {
        // Spins 360 degrees around Y every 2 seconds at constant speed, looping endlessly (-1)
        // relative to the current rotation; Stop kills it.
        Content.transform.DORotate(new Vector3(0, 360, 0), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).SetRelative(true);
    }
    public void Stop()
    {
        Content.transform.DOKill();
    }
    public void Inspect()
    {
        Shop_Dice.Instance.inspect(this);
    }
    public void ResetDice()
    {
        Content.transform.rotation = OriginalContentRotate;
        Content.transform.localScale = OriginalContentScale;
    }
}
