/*
 * Serializable treasure-chest record holding an index, a kind, a cost, a trade count, four status
 * flags, a source string and two timestamps. The constructor sets every property to a zero, false,
 * NONE, empty-string or DateTime.MinValue default. GetObjectData writes all eleven properties in
 * the order they are declared.
 */
using System;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>寶箱User Type</summary>
    public class TreasureChest : Serializable
    {
        #region property

        /// <summary>
        /// 寶箱的索引ID
        /// </summary>
        public uint index { get; set; }
        /// <summary>
        /// 寶箱種類
        /// </summary>
        public TreasureChestKind kind { get; set; }
        /// <summary>
        /// 鑰匙花費
        /// </summary>
        public uint sellCost { get; set; }
        /// <summary>
        /// 交易次數
        /// </summary>
        public byte tradeTimes { get; set; }
        /// <summary>
        /// 是否開啟過一次寶箱
        /// </summary>
        public bool isUsed { get; set; }
        /// <summary>
        /// 是否為閃電幸運物品
        /// </summary>
        public bool isLightening { get; set; }
        /// <summary>
        /// 是否正在交易中
        /// </summary>
        public bool isOnTrading { get; set; }
        /// <summary>
        /// 資料來源
        /// </summary>
        public string source { get; set; }
        /// <summary>
        /// 寶箱結尾時間戳
        /// </summary>
        public DateTime endTime { get; set; }
        /// <summary>
        /// 鎖定效果結束時間戳
        /// </summary>
        public DateTime gridDeadline { get; set; }
        /// <summary>
        /// 寶箱是否過期
        /// </summary>
        public bool isExpired { get; set; }

        #endregion //property

        #region constructor

        /// <summary>建構式</summary>
        public TreasureChest()
        {
            // The dates start at DateTime.MinValue and the kind at NONE, so a new chest holds no
            // real time or kind until they are assigned.
            index = 0;
            kind = TreasureChestKind.NONE;
            sellCost = 0;
            tradeTimes = 0;
            isUsed = false;
            isLightening = false;
            isOnTrading = false;
            source = string.Empty;
            endTime = DateTime.MinValue;
            gridDeadline = DateTime.MinValue;
            isExpired = false;
        }

        #endregion //constructor

        #region method

        /// <summary>序列化</summary>
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => index);
            info.AddValue(() => kind);
            info.AddValue(() => sellCost);
            info.AddValue(() => tradeTimes);
            info.AddValue(() => isUsed);
            info.AddValue(() => isLightening);
            info.AddValue(() => isOnTrading);
            // source is the only string property and the only value passed with StringType.WIDE.
            info.AddValue(() => source, StringType.WIDE);
            // Both DateTime values are handed over as they stand, with no conversion done here.
            info.AddValue(() => endTime);
            info.AddValue(() => gridDeadline);
            info.AddValue(() => isExpired);
        }

        #endregion //method
    }

    #endregion //usertype
}
