/*
 * Lets the player pick a ring skin and a middle skin from two horizontal carousels, previews the
 * pair, and then either buys the unowned items or equips the chosen pair. Awake builds one
 * PiecesContent per skin and works out the step width, and OnEnable uses Fetch to snap both rows
 * to the currently equipped items. SwitchRing and SwitchMiddle move one step, and once the slide
 * ends they refresh the preview, totalPrice and the apply button. Apply then calls Buy or Equip
 * depending on isAttemptingToBuy, which UpdateApplyButton sets, so UpdateTotalPrice must run
 * before UpdateApplyButton.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Shop_Pieces : MonoBehaviour
{
    [SerializeField] private Image ring;
    [SerializeField] private Image middle;

    [Header("Item")]
    [SerializeField] private Transform RingsPlaceHolder;
    [SerializeField] private Transform MiddlesPlaceHolder;


    [SerializeField] private PiecesContent content;

    List<PiecesContent> _Rings = new List<PiecesContent>();
    List<PiecesContent> _Middles = new List<PiecesContent>();

    [Header("Apply Button")]
    [SerializeField] RTLTMPro.RTLTextMeshPro ApplyButtonText;
    [SerializeField] GameObject ApplyButton;
    [SerializeField] GameObject ChoosenText;
    [SerializeField] Image coinIcon;


    [Header("Move")]
    [SerializeField] private float moveDuration;
    [SerializeField] private Vector2 activeItemSize;
    private Vector2 nonActiveItemSize;

    private int current_ring_index;
    private int current_middle_index;
    private int totalPrice = 0;

    private float moveAmount;
    private bool isAttemptingToBuy;

    void Awake()
    {
        init();

        // One step is an item's width plus the layout spacing. With a width of 200 and spacing of
        // 20 the step is 220, so index 3 sits at anchored x -660.
        moveAmount = content.gameObject.GetComponent<RectTransform>().sizeDelta.x;
        moveAmount += RingsPlaceHolder.GetComponent<HorizontalLayoutGroup>().spacing;
    }

    private void OnEnable()
    {
        // The resting size for unselected items comes from the prefab reference's sizeDelta, while
        // activeItemSize comes from the Inspector.
        nonActiveItemSize = content.gameObject.GetComponent<RectTransform>().sizeDelta;

        Fetch();
    }

    public void Fetch()
    {
        // Both indices are found before either row is placed, because UpdateTotalPrice and
        // UpdateApplyButton read both rows.
        current_ring_index = _Rings.FindIndex(p => p.id == MultiplayerManager.Instance.playerData.active_RingId);
        current_middle_index = _Middles.FindIndex(p => p.id == MultiplayerManager.Instance.playerData.active_MiddleId);

        if (_Rings.Count > 0)
        {
            // The forced Switch places the row at once and runs the highlight callback right away,
            // so no tween plays when the panel opens.
            Switch(RingsPlaceHolder.GetComponent<RectTransform>(), -moveAmount * current_ring_index, () =>
            {
                _Rings[current_ring_index].image.color = Color.white;
                _Rings[current_ring_index].GetComponent<RectTransform>().sizeDelta = activeItemSize;
                ring.sprite = _Rings[current_ring_index].image.sprite;
            }, true);
            UpdateTotalPrice();
            UpdateApplyButton();
        }

        if (_Middles.Count > 0)
        {
            Switch(MiddlesPlaceHolder.GetComponent<RectTransform>(), -moveAmount * current_middle_index, () =>
            {
                _Middles[current_middle_index].image.color = Color.white;
                _Middles[current_middle_index].GetComponent<RectTransform>().sizeDelta = activeItemSize;
                middle.sprite = _Middles[current_middle_index].image.sprite;
            }, true);
            UpdateTotalPrice();
            UpdateApplyButton();
        }
    }

    public void SwitchRing(string leftOrRight)
    {
        // Only the exact string "right" steps forward, and any other value steps back. At either
        // end the call returns without changing anything.
        if (leftOrRight == "right")
        {
            if (current_ring_index == _Rings.Count - 1)
            {
                return;
            }
            // The item being left fades to half alpha and shrinks over 0.2 seconds, while the
            // newly selected one grows and fades in.
            _Rings[current_ring_index].image.DOFade(0.5f, 0.2f);
            _Rings[current_ring_index].GetComponent<RectTransform>().DOSizeDelta(nonActiveItemSize, 0.2f);
            current_ring_index++;
        }
        else
        {
            if (current_ring_index == 0)
            {
                return;
            }
            _Rings[current_ring_index].image.DOFade(0.5f, 0.2f);
            _Rings[current_ring_index].GetComponent<RectTransform>().DOSizeDelta(nonActiveItemSize, 0.2f);
            current_ring_index--;
        }
        _Rings[current_ring_index].image.DOFade(1f, 0.2f);
        _Rings[current_ring_index].GetComponent<RectTransform>().DOSizeDelta(activeItemSize, 0.2f);
        // The preview, price and button refresh only in the tween's completion callback, after the
        // row has finished sliding.
        Switch(RingsPlaceHolder.GetComponent<RectTransform>(), -moveAmount * current_ring_index, () =>
        {
            ring.sprite = _Rings[current_ring_index].image.sprite;
            UpdateTotalPrice();
            UpdateApplyButton();
        });
    }
    public void SwitchMiddle(string leftOrRight)
    {
        if (leftOrRight == "right")
        {
            if (current_middle_index == _Middles.Count - 1)
            {
                return;
            }
            _Middles[current_middle_index].image.DOFade(0.5f, 0.2f);
            _Middles[current_middle_index].GetComponent<RectTransform>().DOSizeDelta(nonActiveItemSize, 0.2f);
            current_middle_index++;
        }
        else
        {
            if (current_middle_index == 0)
            {
                return;
            }
            _Middles[current_middle_index].image.DOFade(0.5f, 0.2f);
            _Middles[current_middle_index].GetComponent<RectTransform>().DOSizeDelta(nonActiveItemSize, 0.2f);
            current_middle_index--;
        }
        _Middles[current_middle_index].image.DOFade(1f, 0.2f);
        _Middles[current_middle_index].GetComponent<RectTransform>().DOSizeDelta(activeItemSize, 0.2f);
        Switch(MiddlesPlaceHolder.GetComponent<RectTransform>(), -moveAmount * current_middle_index, () =>
        {
            middle.sprite = _Middles[current_middle_index].image.sprite;
            UpdateTotalPrice();
            UpdateApplyButton();
        });
    }

    /// <summary>
    /// When forced, the row jumps to x = amount with y set to 0, and OnComplate runs synchronously.
    /// Otherwise DOTween slides anchored x over moveDuration and calls OnComplate when the slide
    /// ends.
    /// </summary>
    void Switch(RectTransform placeHolder, float amount, Action OnComplate, bool forced = false)
    {
        if (forced)
        {
            placeHolder.anchoredPosition = new Vector2(amount, 0);
            OnComplate();
        }
        else
        {
            placeHolder.DOAnchorPosX(amount, moveDuration).OnComplete(() => OnComplate());
        }
    }

    /// <summary>
    /// Sums the prices of the selected items that are not owned. An unowned ring at 50 with an
    /// owned middle gives 50; both unowned, with the middle at 30, gives 80; both owned gives 0.
    /// </summary>
    public void UpdateTotalPrice()
    {
        totalPrice = 0;
        if (!_Middles[current_middle_index].IsBuyed())
        {
            totalPrice += _Middles[current_middle_index].Price;
        }
        if (!_Rings[current_ring_index].IsBuyed())
        {
            totalPrice += _Rings[current_ring_index].Price;
        }
    }

    public void UpdateApplyButton()
    {
        // Both controls are hidden first, so exactly one of the three outcomes below is shown.
        ChoosenText.SetActive(false);
        ApplyButton.SetActive(false);

        // Buy mode: at least one selected item is unowned, so the label shows totalPrice next to
        // the coin icon and Apply will buy.
        if (!_Rings[current_ring_index].IsBuyed() || !_Middles[current_middle_index].IsBuyed())
        {
            coinIcon.enabled = true;
            ApplyButton.SetActive(true);
            ApplyButtonText.text = "خرید با " + totalPrice;
            isAttemptingToBuy = true;
        }
        else if (_Rings[current_ring_index].IsEquip() && _Middles[current_middle_index].IsEquip())
        {
            // Both items are owned and both are already active, so only the chosen marker shows
            // and there is no button.
            ChoosenText.SetActive(true);
        }
        else
        {
            // Both items are owned but not both are active, so the button confirms and Apply will
            // equip.
            coinIcon.enabled = false;
            ApplyButton.SetActive(true);
            ApplyButtonText.text = "تایید";
            isAttemptingToBuy = false;
        }
    }

    /// <summary>
    /// Items are created in the order the skins lists give them, so a carousel index is also an
    /// index into the matching skins list.
    /// </summary>
    void init()
    {
        foreach (var ring in GameManager.Instance.skins.rings)
        {
            var piece = Instantiate(content, RingsPlaceHolder);
            piece.init(ring.id, NakamaShopManager.ItemType.PieceRing, ring.sprite, ring.price);
            _Rings.Add(piece);
        }
        foreach (var middle in GameManager.Instance.skins.middles)
        {
            var piece = Instantiate(content, MiddlesPlaceHolder);
            piece.init(middle.id, NakamaShopManager.ItemType.PieceMiddle, middle.sprite, middle.price);
            _Middles.Add(piece);
        }
    }

    public void Apply()
    {
        // isAttemptingToBuy holds the result of the last UpdateApplyButton call for the current
        // selection.
        if (isAttemptingToBuy)
        {
            Buy(current_ring_index, current_middle_index);
        }
        else
        {
            Equip(current_ring_index, current_middle_index);
        }
    }

    #region OnlineFunction
    public async void Buy(int ring, int middle)
    {
        // A local coin check runs first, and the server still answers with its own result type
        // below.
        if (totalPrice <= MultiplayerManager.Instance.playerData.coin)
        {
            var BuyRequestItemList = new List<NakamaShopManager.BuyRequestItem>();
            // Only unowned items go into the request, so buying an unowned ring with an owned
            // middle sends a single item.
            if (!_Middles[middle].IsBuyed())
            {
                BuyRequestItemList.Add(new NakamaShopManager.BuyRequestItem(NakamaShopManager.ItemType.PieceMiddle, _Middles[middle].id));
            }
            if (!_Rings[ring].IsBuyed())
            {
                BuyRequestItemList.Add(new NakamaShopManager.BuyRequestItem(NakamaShopManager.ItemType.PieceRing, _Rings[ring].id));
            }

            // The method pauses here until the server replies. Because it is async void, callers
            // carry on without waiting.
            var result = await NakamaShopManager.Instance.Buy(new NakamaShopManager.BuyRequest(BuyRequestItemList));

            switch (result.result_type)
            {
                case NakamaShopManager.BuyResultType.Ok:
                    // On success the balance shows the server's new coin count, both items are
                    // marked as owned locally, and the pair is equipped straight away.
                    MainMenuManager.Instance.balance.UpdateBalance(result.new_coin);
                    _Rings[ring].SetAsBuyed();
                    _Middles[middle].SetAsBuyed();
                    Equip(ring, middle);
                    break;
                case NakamaShopManager.BuyResultType.CoinNotEnough:
                    var Popup = Instantiate(MainMenuManager.Instance.notEnoughCoin, MainMenuManager.Instance.transform);
                    Popup.Show();
                    break;
                case NakamaShopManager.BuyResultType.OtherError:
                    // Other errors change nothing, and the price and button are still refreshed
                    // below.
                    break;
            }
            UpdateTotalPrice();
            UpdateApplyButton();
        }
        else
        {
            var Popup = Instantiate(MainMenuManager.Instance.notEnoughCoin, MainMenuManager.Instance.transform);
            Popup.Show();
        }
    }

    public void Equip(int ring, int middle)
    {
        // Only items that are not already active get an equip request, so applying the current
        // pair again sends nothing.
        if (!_Rings[ring].IsEquip())
        {
            _Rings[ring].SetAsEquiped();
        }
        if (!_Middles[middle].IsEquip())
        {
            _Middles[middle].SetAsEquiped();
        }

        UpdateApplyButton();
    }
    #endregion
}
