/*
 * Pairs a chest index with a chest kind to report a change to one chest. Both values are plain
 * settable properties.
 */
namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>寶箱更新</summary>
    public class TreasureChestUpdate
    {
        #region property

        /// <summary>
        /// 寶箱索引。
        /// </summary>
        public uint index { get; set; }
        /// <summary>
        /// 寶箱種類。
        /// </summary>
        public uint kind { get; set; }

        #endregion //property

        #region constructor

        /// <summary>
        /// 建構式。
        /// </summary>
        public TreasureChestUpdate()
        {
            // The default kind is uint.MaxValue rather than zero, while the index defaults to
            // zero; code that reads kind can tell this default apart from zero.
            index = 0;
            kind = uint.MaxValue;
        }
        /// <summary>
        /// 建構式。
        /// </summary>
        /// <param name="index">寶箱索引。</param>
        /// <param name="kind">寶箱種類。</param>
        public TreasureChestUpdate(uint index, uint kind)
        {
            // Both values are taken unchecked.
            this.index = index;
            this.kind = kind;
        }

        #endregion //constructor
    }

    #endregion //usertype
}
