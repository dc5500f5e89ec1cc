/*
 * Holds the ids of the owned dice, ring and middle skins in a ScriptableObject asset. InsertData
 * clears all three lists and then sorts the server's inventory result by item type, so each call
 * replaces the earlier contents instead of adding to them.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "SO/Inventory")]
public class Inventory : ScriptableObject
{
    public List<int> dices = new List<int>();
    public List<int> rings = new List<int>();
    public List<int> middles = new List<int>();

    public void InsertData(List<NakamaShopManager.GetInventoryResult> result)
    {
        rings.Clear();
        middles.Clear();
        dices.Clear();

        foreach (var item in result)
        {
            if (item.type == NakamaShopManager.ItemType.PieceRing)
            {
                rings.Add(item.id);
            }
            else if (item.type == NakamaShopManager.ItemType.PieceMiddle)
            {
                middles.Add(item.id);
            }
            else
            {
                dices.Add(item.id);
            }
        }
    }
}
