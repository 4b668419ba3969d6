/*
 * Carries one chest listing in the trading market: its trading and chest indexes, the chest kind,
 * the asking price, a lightning-prize flag, the seller's nickname and a deadline. GetObjectData
 * writes all seven properties in declaration order.
 */
using System;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>交易寶箱User Type</summary>
    public class Trading : Serializable
    {
        #region property

        /// <summary>
        /// 交易寶箱索引
        /// </summary>
        public UInt32 tradingIndex { get; set; }
        /// <summary>
        /// 寶箱索引
        /// </summary>
        public UInt32 chestIndex { get; set; }
        /// <summary>
        /// 寶箱種類
        /// </summary>
        public byte chestKind { get; set; }
        /// <summary>
        /// 寶箱出價
        /// </summary>
        public UInt32 price { get; set; }
        /// <summary>
        /// 是否閃電特別獎
        /// </summary>
        public bool isLightening { get; set; }
        /// <summary>
        /// 賣家暱稱
        /// </summary>
        public string sellerNickname { get; set; }
        /// <summary>
        /// 寶箱期限
        /// </summary>
        public DateTime deadline { get; set; }

        #endregion //property

        #region constructor

        /// <summary>建構式</summary>
        public Trading()
        {
            // Every property gets a defined default, so a freshly built listing can be serialized
            // as is: numbers are zero, the flag is false, the nickname is an empty string rather
            // than null, and the deadline is DateTime.MinValue.
            tradingIndex = 0;
            chestIndex = 0;
            chestKind = 0;
            price = 0;
            isLightening = false;
            sellerNickname = string.Empty;
            deadline = DateTime.MinValue;
        }

        #endregion //constructor

        #region method

        /// <summary>序列化</summary>
        public void GetObjectData(SerializationInfo info)
        {
            // Values are added in this fixed sequence, from tradingIndex down to deadline.
            info.AddValue(() => tradingIndex);
            info.AddValue(() => chestIndex);
            info.AddValue(() => chestKind);
            info.AddValue(() => price);
            info.AddValue(() => isLightening);
            // Only the nickname passes StringType.WIDE; the other values are numbers, a bool or a
            // DateTime and take no string type.
            info.AddValue(() => sellerNickname, StringType.WIDE);
            info.AddValue(() => deadline);
        }

        #endregion //method
    }

    #endregion //usertype
}
