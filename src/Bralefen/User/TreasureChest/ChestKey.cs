/*
 * Holds one kind of chest key and how many of it the user has, and writes both values through the
 * Serializable contract's GetObjectData.
 */
using System;
using Bralefen.Serialization;
using System.Linq.Expressions;

namespace Bralefen.User.TreasureChest
{
    #region usertype

    /// <summary>
    /// 寶箱鑰匙
    /// </summary>
    public class ChestKey : Serializable
    {
        #region property

        /// <summary>
        /// 鑰匙種類
        /// </summary>
        public ChestKeyKind kind { get; set ; }
        /// <summary>
        /// 寶箱鑰匙數量
        /// </summary>
        public UInt32 amount { get; set;}

        #endregion //property

        #region constructor

        /// <summary>建構式</summary>
        public ChestKey()
            :
            base()
        {
            // A new key starts as kind NONE with amount zero, so an instance that is never filled
            // still serializes to defined values.
            kind = ChestKeyKind.NONE;
            amount = 0;
        }

        #endregion //constructor

        #region method

        /// <summary>序列化</summary>
        public void GetObjectData(SerializationInfo info)
        {
            // Values are added kind first, then amount; each is passed as a lambda that names the
            // property rather than as a plain value.
            info.AddValue(() => kind);
            info.AddValue(() => amount);
        }

        #endregion //method
    }

    #endregion //usertype
}
