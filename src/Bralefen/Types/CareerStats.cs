/*
 * Holds the result of a career stats query, which is a result code, a raw data stream and a game
 * name, and writes all three into a SerializationInfo in a fixed order.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Bralefen.Serialization;

namespace Bralefen.Types
{
    public class CareerStats : Serializable
    {
        #region インスタンス操作メソッド
        /// <summary>
        /// The defaults mean no field is null before GetObjectData reads it: an UNDEFINED result,
        /// an empty stream and an empty name.
        /// </summary>
        public CareerStats()
        {
            queryResult = QueryCareerStatsResult.UNDEFINED;
            data = new MemoryStream();
            gameName = string.Empty;
        }
        #endregion

        #region シリアル化メソッド
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => this.queryResult);
            info.AddValue(() => this.data);
            info.AddValue(() => this.gameName, StringType.NARROW);
        }
        #endregion

        #region プロパティ
        public QueryCareerStatsResult queryResult { get; set; }
        public MemoryStream data { get; set; }
        public string gameName { get; set; }
        #endregion
    }
}
