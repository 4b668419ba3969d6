/*
 * Holds the server's acknowledgement for one chest operation, made of the chest index and a result
 * code. It is written out through GetObjectData in that order.
 */
using System;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>
    /// 寶箱系統操作結果回應。
    /// </summary>
    public class TreasureChestOperationAck : Serializable
    {
        #region property

        /// <summary>
        /// 寶箱索引。
        /// </summary>
        public UInt32 chestIndex { get; set; }
        /// <summary>
        /// 操作結果。
        /// </summary>
        public TreasureChestOperationAckType result { get; set; }

        #endregion //property

        #region constructor

        /// <summary>
        /// 建構式。
        /// </summary>
        public TreasureChestOperationAck()
        {
            // The result starts as UNDEF rather than SUCCESS, so an acknowledgement that is never
            // filled in cannot be read as a success.
            chestIndex = 0;
            result = TreasureChestOperationAckType.UNDEF;
        }

        #endregion //constructor

        #region method

        /// <summary>
        /// 序列化。
        /// </summary>
        public void GetObjectData(SerializationInfo info)
        {
            // The chest index is added before the result, matching the order the properties are
            // declared in.
            info.AddValue(() => chestIndex);
            info.AddValue(() => result);
        }

        #endregion //method
    }

    #endregion //usertype
}
