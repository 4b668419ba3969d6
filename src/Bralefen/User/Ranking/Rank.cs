/*
 * Defines serializable ranking records: a score with a description, a single player entry, a fixed
 * three-slot table of top players, and a result message with three prize lines. Each type's
 * constructor sets non-null defaults, and GetObjectData hands its fields to SerializationInfo,
 * with every string passed as StringType.WIDE. TopPlayerInfo builds its own PlayerInfo objects
 * through the copy constructor, so later changes to the caller's list entries do not reach the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Solrotix;
using Bralefen.Common;
using Bralefen.Serialization;

namespace Bralefen.User.Ranking
{
    #region Cloned by QuotaCenter so modify them'll need double modify.

    public class ScoreWithDescription : Serializable
    {
        #region Properties

        public uint arcadeNo { get; set; }
        public uint score { get; set; }
        public string desc { get; set; }

        #endregion

        /// <summary>
        /// Resets the three fields to the same defaults the constructor sets, so a cleared instance
        /// matches a new one.
        /// </summary>
        public void clear()
        {
            arcadeNo = 0;
            score = 0;
            desc = String.Empty;
        }

        public ScoreWithDescription()
        {
            arcadeNo = 0;
            score = 0;
            desc = String.Empty;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => arcadeNo);
            info.AddValue(() => score);
            info.AddValue(() => desc, StringType.WIDE);
        }
    }

    public class PlayerInfo : Serializable
    {
        #region Properties

        public uint accountId { get; set; }
        public string nickname { get; set; }
        public uint score { get; set; }
        
        #endregion

        #region Creator

        public PlayerInfo()
        {
            this.accountId = 0;
            this.nickname = String.Empty;
            this.score = 0;
        }

        /// <summary>
        /// Builds a separate object with its own nickname string. Both copy and copy.nickname must
        /// be non-null, because ToCharArray is called on the nickname.
        /// </summary>
        public PlayerInfo(PlayerInfo copy)
        {
            this.accountId = copy.accountId;
            this.score = copy.score;
            this.nickname = new string(copy.nickname.ToCharArray());
        }

        #endregion

        #region Serialization

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => this.accountId);
            info.AddValue(() => this.nickname, StringType.WIDE);
            info.AddValue(() => this.score);
        }
        
        #endregion
    }

    public class TopPlayerInfo : Serializable
    {
        #region Properties

        public PlayerInfo[] topPlayer { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Assumes all three slots hold instances, as both constructors leave them.
        /// </summary>
        public void Clear()
        {
            // Resets the fields in place and keeps the same three PlayerInfo instances instead of
            // replacing them.
            for (int i = 0; i < 3; i++)
            {
                this.topPlayer[i].accountId = 0;
				this.topPlayer[i].score = 0;
				this.topPlayer[i].nickname = String.Empty;
            }
        }
        
        #endregion
        
        #region Creator

        /// <summary>
        /// The array is sized to three, each slot an empty player.
        /// </summary>
        public TopPlayerInfo()
        {
            this.topPlayer = new PlayerInfo[3];
            for (int i = 0; i < 3; i++)
                this.topPlayer[i] = new PlayerInfo();
        }

        /// <summary>
        /// Copies only the first three entries of topPlayers, each through the PlayerInfo copy
        /// constructor. With fewer than three entries the List indexer throws
        /// ArgumentOutOfRangeException, and any entries past the third are ignored.
        /// </summary>
        public TopPlayerInfo(List<PlayerInfo> topPlayers)
        {
            this.topPlayer = new PlayerInfo[3];
            for (int i = 0; i < 3; i++)
                this.topPlayer[i] = new PlayerInfo(topPlayers[i]);
        }
        #endregion

        #region Serialize

        //----- 以降メソッドは予め用意されたシリアライズ保存用のID、メソッドです。 -----//
        //----- どんな名前（変数名など）に変えても構いませんが、その際は他のクラスでの「名前の使用箇所」を書き換える必要が有ります。 -----//
        /// <summary>直列化を行う際に呼べれれるメソッドです。</summary>
        public void GetObjectData(SerializationInfo info)
        {
            // The (short)3 passed with the array matches the three slots that both constructors
            // allocate.
            info.AddValue(() => this.topPlayer, (short)3);
        }

        #endregion Serialize
    }

    public class ResultInfo : Serializable
    {
        #region Properties

        public string message { get; set; }
        public string[]	prizeMesssage { get; set; }

        #endregion
        
        #region Creator

        /// <summary>
        /// Starts with an empty message and exactly three empty prize strings, so no entry is null
        /// when serialized.
        /// </summary>
        public ResultInfo()
        {
            this.message = String.Empty;
            this.prizeMesssage = new string[3];
            for( int i = 0; i < 3; ++i )
                this.prizeMesssage[ i ] = String.Empty;
        }

        #endregion
                
        #region Serialize

        //----- 以降メソッドは予め用意されたシリアライズ保存用のID、メソッドです。 -----//
        //----- どんな名前（変数名など）に変えても構いませんが、その際は他のクラスでの「名前の使用箇所」を書き換える必要が有ります。 -----//
        /// <summary>直列化を行う際に呼べれれるメソッドです。</summary>
        public void GetObjectData(SerializationInfo info)
        {
			info.AddValue(() => this.message,       StringType.WIDE);
			info.AddValue(() => this.prizeMesssage, StringType.WIDE);
        }

        #endregion Serialize
    }

    #endregion
}
