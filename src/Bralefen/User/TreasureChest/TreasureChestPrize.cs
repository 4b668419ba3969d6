/*
 * Describes the prize won from one chest, made of the chest index, the item's name and the item
 * count. GetObjectData writes all three in that order.
 */
using System;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>寶箱禮物</summary>
    public class TreasureChestPrize : Serializable
    {
        #region property

        /// <summary>
        /// 寶箱索引。
        /// </summary>
        public UInt32 chestIndex { get; set; }
        /// <summary>
        /// 獲獎物品名稱。
        /// </summary>
        public string itemName { get; set; }
        /// <summary>
        /// 獲獎物品數量。
        /// </summary>
        public UInt32 amount { get; set; }

        #endregion //property

        #region constructor

        /// <summary>
        /// 建構式。
        /// </summary>
        public TreasureChestPrize()
        {
            // The item name starts as an empty string rather than null, so serializing an unfilled
            // prize still has a string to write.
            chestIndex = 0;
            itemName = string.Empty;
            amount = 0;
        }

        #endregion //constructor

        #region method

        /// <summary>
        /// 序列化。
        /// </summary>
        public void GetObjectData(SerializationInfo info)
        {
            // Only itemName is added with StringType.WIDE; the index and the amount are plain
            // unsigned integers.
            info.AddValue(() => chestIndex);
            info.AddValue(() => itemName, StringType.WIDE);
            info.AddValue(() => amount);
        }

        #endregion //method
    }

    #endregion //usertype
}
