/*
 * Declares the callbacks a game implements for chest events. The first six receive a
 * TreasureChestResponse and the last eight a TreasureChestUpdate. They cover chests being deleted,
 * moved, bought, opened, sold, created or expired, and updates to keys, grid and trading.
 */
namespace Bralefen.User.TreasureChest
{
    /// <summary>
    /// The game's receiver of every TreasureChestModel event, joined by TreasureChestModel.Initial.
    /// </summary>
    public interface ITreasureChestHandler
    {
        void OnChestDeleted(TreasureChestResponse chestResponse);
        void OnChestMoved(TreasureChestResponse chestResponse);
        void OnChestBought(TreasureChestResponse chestResponse);
        void OnChestOpened(TreasureChestResponse chestResponse);
        void OnChestSold(TreasureChestResponse chestResponse);
        void OnChestSoldCancel(TreasureChestResponse chestResponse);
        void OnChestNewed(TreasureChestUpdate chestUpdate);
        void OnChestExpired(TreasureChestUpdate chestUpdate);
        void OnChestBeBought(TreasureChestUpdate chestUpdate);
        void OnKeyNewed(TreasureChestUpdate chestUpdate);
        void OnGridUpdated(TreasureChestUpdate chestUpdate);
        void OnChestUpdated(TreasureChestUpdate chestUpdate);
        void OnKeyUpdated(TreasureChestUpdate chestUpdate);
        void OnTradingUpdated(TreasureChestUpdate chestUpdate);
    }
}
