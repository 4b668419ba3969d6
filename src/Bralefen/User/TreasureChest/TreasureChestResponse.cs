/*
 * Gathers the outcome of a chest action for the caller: a result code, an optional prize and a
 * lightning flag. Unlike the acknowledgement types it is not Serializable, and it only assembles
 * values in memory.
 */
namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>寶箱回應</summary>
    public class TreasureChestResponse
    {
        #region property

        /// <summary>
        /// 操作結果。
        /// </summary>
        public TreasureChestOperationAckType result { get; set; }
        /// <summary>
        /// 獎品。
        /// </summary>
        public TreasureChestPrize prize { get; set; }
        /// <summary>
        /// 是否閃電。
        /// </summary>
        public bool light { get; set; }

        #endregion //property

        #region constructor

        /// <summary>
        /// 建構式。
        /// </summary>
        public TreasureChestResponse()
        {
            // The parameterless form defaults to SUCCESS, whereas TreasureChestOperationAck
            // defaults to UNDEF; in both of the shorter constructors prize stays null, so readers
            // must check it before use.
            result = TreasureChestOperationAckType.SUCCESS;
            light = false;
            prize = null;
        }
        /// <summary>
        /// 建構式。
        /// </summary>
        /// <param name="result">操作結果</param>
        public TreasureChestResponse(TreasureChestOperationAckType result)
        {
            // Use this form for a result that carries no prize, such as a failure code; light is
            // false and prize is null.
            this.result = result;
            light = false;
            prize = null;
        }
        /// <summary>
        /// 建構式。
        /// </summary>
        /// <param name="result">操作結果。</param>
        /// <param name="prize">獎品。</param>
        /// <param name="light">是否閃電。</param>
        public TreasureChestResponse(TreasureChestOperationAckType result, TreasureChestPrize prize, bool light)
        {
            // The prize is stored by reference, and null is accepted here as well.
            this.result = result;
            this.prize = prize;
            this.light = light;
        }

        #endregion //constructor
    }

    #endregion //usertype
}
