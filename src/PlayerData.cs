/*
 * Holds the signed-in player's coin count, names and equipped item ids; init fills them from the
 * server profile and wallet.
 */
using Nakama.Helpers;
using UnityEngine;


[System.Serializable]
public class PlayerData
{
    public int coin;
    public string userName;
    public string displayName;
    public void init(MultiplayerManager.Profile data, int walet)
    {
        // Each equipment entry sets the active id for its type, with id 0 mapped to 1, e.g. a Dice
        // entry with id 0 gives active_DiceId 1; types with no entry keep the default 1.
        if (data.metadata.equipment != null)
        {
            foreach (var item in data.metadata.equipment)
            {
                switch (item.type)
                {
                    case NakamaShopManager.ItemType.PieceRing:
                        active_RingId = item.id == 0 ? 1 : item.id;
                        break;
                    case NakamaShopManager.ItemType.PieceMiddle:
                        active_MiddleId = item.id == 0 ? 1 : item.id;


                        break;
                    case NakamaShopManager.ItemType.Dice:
                        active_DiceId = item.id == 0 ? 1 : item.id;
                        break;

                }
            }
        }
        coin = walet;
        userName = data.username;
        displayName = data.displayName;
    }

    public int active_RingId = 1;
    public int active_MiddleId = 1;
    public int active_DiceId = 1;
}
