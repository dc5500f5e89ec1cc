/*
 * Builds the dice shop list from the game's dice skins, tracks which entry is equipped and which
 * one is being inspected, and shrinks entries as they scroll toward the edges of the list area.
 * Awake publishes the static Instance, and Start saves the scroll content's starting position and
 * then fills the list. OnDisable stops any inspection, restores that position and resets every
 * entry, so the next opening starts from the same state. Entries call back into CanBuy, Equip and
 * inspect, which keep CurrentEpuiped and CurrentInspecting pointing at no more than one entry
 * each.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Shop_Dice : MonoBehaviour
{
    public static Shop_Dice Instance { get; private set; }
    public Dice_Content Content;
    public Transform contentPlaceHolder;

    List<Dice_Content> Contents = new List<Dice_Content>();

    [Header("Dice Smaler")]
    [SerializeField] private float Speed;
    [SerializeField] private Transform endOfManitorUP;
    [SerializeField] private Transform endOfManitorBottom;

    Dice_Content CurrentEpuiped;
    Dice_Content CurrentInspecting;

    Vector2 BasePlaceHolderPos;
    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        BasePlaceHolderPos = contentPlaceHolder.GetComponent<RectTransform>().anchoredPosition;

        init();
    }

    public void init()
    {
        foreach (var dice in GameManager.Instance.skins.dices)
        {
            var content = Instantiate(Content, contentPlaceHolder);

            content.init(dice.id, dice.content, dice.price, dice.name);
            Contents.Add(content);
        }

        // Find returns null when no entry matches the active dice id, and Equip then skips the
        // old-entry step.
        CurrentEpuiped = Contents.Find(p => p.id == MultiplayerManager.Instance.playerData.active_DiceId);
    }

    /// <summary>
    /// Equal amounts pass: with 100 coins and a cost of 100 this returns true. With 99 it spawns a
    /// not-enough-coin popup under the main menu and returns false.
    /// </summary>
    public bool CanBuy(int cost)
    {
        if (MultiplayerManager.Instance.playerData.coin >= cost)
        {
            return true;
        }
        else
        {
            var Popup = Instantiate(MainMenuManager.Instance.notEnoughCoin, MainMenuManager.Instance.transform);
            Popup.Show();
            return false;
        }
    }

    public void Equip(Dice_Content content)
    {
        // The old entry gets CheckForEquiption first and the new one second, and the new one is
        // remembered so the next Equip reaches it.
        if (CurrentEpuiped != null)
        {
            CurrentEpuiped.CheckForEquiption();
        }
        content.CheckForEquiption();
        CurrentEpuiped = content;
    }

    public void inspect(Dice_Content content)
    {
        // Selecting the entry that is already inspected calls Stop, forgets it and returns, so the
        // next selection of it rotates it again. Any other entry
        // stops the previous one before its own Rotate starts, so only one entry rotates at a
        // time.
        if (CurrentInspecting == content)
        {
            CurrentInspecting.Stop();
            CurrentInspecting = null;
            return;
        }
        if (CurrentInspecting != null)
        {
            CurrentInspecting.Stop();
            content.Rotate();
            CurrentInspecting = content;
        }
        else
        {
            content.Rotate();
            CurrentInspecting = content;
        }
    }
    /// <summary>
    /// Called with the scroll position. Each entry's scale is its distance from the nearer edge
    /// marker times Speed, clamped between zero and the entry's OriginalContentScale.
    /// </summary>
    public void OnValueChange(Vector2 scrol)
    {
        foreach (var content in Contents)
        {
            // Entries at or above world y 0 measure to the top marker and the rest to the bottom
            // marker. Example: with the top marker at y 5 and an entry at 4.8, a Speed of 3 gives
            // a scale of 0.6; at y 4 it would be 3, which is cut back to the original scale.
            if (content.Content.transform.position.y >= 0)
            {
                var value = endOfManitorUP.position.y - content.Content.transform.position.y;

                content.Content.transform.localScale = new Vector3(value, value, value) * Speed;

                // The scale is uniform, so checking x covers all three axes.
                if (content.Content.transform.localScale.x < 0)
                {
                    content.Content.transform.localScale = new Vector3(0, 0, 0);
                }
                else if (content.Content.transform.localScale.x > content.OriginalContentScale.x)
                {
                    content.Content.transform.localScale = content.OriginalContentScale;
                }
                continue;
            }
            else
            {
                var value = content.Content.transform.position.y - endOfManitorBottom.position.y;

                content.Content.transform.localScale = new Vector3(value, value, value) * Speed;

                if (content.Content.transform.localScale.x < 0)
                {
                    content.Content.transform.localScale = new Vector3(0, 0, 0);
                }
                else if (content.Content.transform.localScale.x > content.OriginalContentScale.x)
                {
                    content.Content.transform.localScale = content.OriginalContentScale;
                }
            }
        }
    }

    private void OnDisable()
    {
        if (CurrentInspecting != null)
        {
            CurrentInspecting.Stop();
            CurrentInspecting = null;
        }
        // Restoring the anchored position saved in Start puts the list back where it was when it
        // first opened.
        contentPlaceHolder.GetComponent<RectTransform>().anchoredPosition = BasePlaceHolderPos;
        foreach (var dice in Contents)
        {
            dice.ResetDice();
        }
    }
}
