/*
 * The art of the dice, ring and middle skins, each by its shop id. InsertData takes each shop
 * item's name and price from the server into the skin of the same type and id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameArts
{
    [CreateAssetMenu(menuName = "SO/Skins")]
    public class Skins : ScriptableObject
    {
        [System.Serializable]
        public class Item
        {
            public int id;
            public string name;
            public int price;
            public Sprite sprite;
            public GameObject content;
        }

        public List<Item> dices = new List<Item>();
        public List<Item> rings = new List<Item>();
        public List<Item> middles = new List<Item>();

        public Sprite GetRing(int id)
        {
            return rings.Find(p => p.id == id)?.sprite;
        }

        public Sprite GetMiddle(int id)
        {
            return middles.Find(p => p.id == id)?.sprite;
        }

        public GameObject GetDice(int id)
        {
            return dices.Find(p => p.id == id)?.content;
        }

        public void InsertData(NakamaShopManager.GetShopResult result)
        {
            foreach (var shopItem in result.data)
            {
                var list = shopItem.type == NakamaShopManager.ItemType.Dice ? dices
                    : shopItem.type == NakamaShopManager.ItemType.PieceRing ? rings : middles;
                var item = list.Find(p => p.id == shopItem.id);
                if (item != null)
                {
                    item.name = shopItem.name;
                    item.price = shopItem.price;
                }
            }
        }
    }
}
