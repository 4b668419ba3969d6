/*
 * Pairs the action type of a chest request with the acknowledgement that came back for it. Both
 * values are set only by the constructor and are read-only afterwards.
 */
namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>寶箱錯誤結果</summary>
    public class TreasureChestErrorResult
    {
        #region property

        /// <summary>寶箱資料請求時的操作類型</summary>
        public TreasureChestActionType action { get; private set; }
        /// <summary>寶箱操作結果回應</summary>
        public TreasureChestOperationAck ack { get; private set; }

        #endregion //property

        #region constructor

        /// <summary>建構式</summary>
        public TreasureChestErrorResult(TreasureChestActionType actionType, TreasureChestOperationAck operationAck)
        {
            // The acknowledgement object is stored by reference, not copied.
            action = actionType;
            ack = operationAck;
        }

        #endregion //constructor
    }

    #endregion //usertype
}
