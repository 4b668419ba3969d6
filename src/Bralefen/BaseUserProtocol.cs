/*
 * Holds one public UInt32 constant that caps games per user, and nothing else.
 */
using System;

namespace Bralefen
{
    public class BaseUserProtocol
    {
        /// <summary>
        /// 最大游戏数量
        /// </summary>
        public const UInt32 MAX_GAMES_PER_USER = 8;
    }
}
