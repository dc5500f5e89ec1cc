/*
 * One ring or middle tile in the pieces shop. init stores the tile's id, type, sprite and price,
 * and hides the price tag when the item is owned or free. The type decides whether ownership and
 * equipped state are read from the ring lists and ids or from the middle ones. SetAsBuyed records
 * ownership only in the local inventory, while SetAsEquiped asks the server first and changes the
 * local active id only when the server reports success.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

public class PiecesContent : MonoBehaviour
{
    public Image image;
    public RTLTextMeshPro PriceText;
    [HideInInspector] public int Price;
    [SerializeField] GameObject PricePlaceHolder;
    public int id;
    NakamaShopManager.ItemType type;
    public void init(int id, NakamaShopManager.ItemType type, Sprite sprite, int price)
    {
        this.type = type;
        this.id = id;
        image.sprite = sprite;
        Price = price;
        PriceText.text = Price.ToString();
        if (IsBuyed() || Price == 0)
        {
            PricePlaceHolder.SetActive(false);
        }
    }

    public bool IsBuyed()
    {
        // Any type other than PieceRing is treated as a middle.
        if (type == NakamaShopManager.ItemType.PieceRing)
        {
            return MultiplayerManager.Instance.inventory.rings.Contains(id);
        }
        return MultiplayerManager.Instance.inventory.middles.Contains(id);
    }
    public void SetAsBuyed()
    {
        if (type == NakamaShopManager.ItemType.PieceRing)
        {
            MultiplayerManager.Instance.inventory.rings.Add(id);
        }
        else
        {
            MultiplayerManager.Instance.inventory.middles.Add(id);
        }
        PricePlaceHolder.SetActive(false);
    }
    public bool IsEquip()
    {
        if (type == NakamaShopManager.ItemType.PieceRing)
        {
            return MultiplayerManager.Instance.playerData.active_RingId == id;
        }
        else
        {
            return MultiplayerManager.Instance.playerData.active_MiddleId == id;
        }
    }

    public async void SetAsEquiped()
    {
        // Control returns to the caller at this await, and the active id changes only after the
        // reply arrives.
        var result = await NakamaShopManager.Instance.Equip(new NakamaShopManager.EquipItem()
        {
            id = id,
            type = type
        });

        if (result.success)
        {
            if (type == NakamaShopManager.ItemType.PieceRing)
            {
                MultiplayerManager.Instance.playerData.active_RingId = id;
            }
            else
            {
                MultiplayerManager.Instance.playerData.active_MiddleId = id;
            }
        }
        else
        {
            // On failure the local active id stays as it was and the error is only printed.
            print(result.error);
        }
    }
}
