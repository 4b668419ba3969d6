/*
 * Tracks a user's chat mute and a separate loud state, each as a flag paired with an ExpiredTime.
 * The setters set the flag from whether the deadline is still pending. The isMute and isLoud
 * getters clear the flag only when they are read after the deadline has passed, so nothing changes
 * until someone checks.
 */
using Bralefen.Types;
using Solrotix;

namespace Bralefen.User.Admin
{
    public class MuteInfo
    {
        #region 内部変数-禁言設定

        private bool m_isMute;
        public ExpiredTime deadline { get; private set; }
        public string muteByMaster { get; set; }
        public void SetMute(ExpiredTime deadline)
        {
            this.deadline = deadline;
            // A deadline that has already passed leaves the user unmuted rather than muted.
            this.m_isMute = !this.deadline.IsExpired();
        }

        public MuteInfo()
        {
            muteByMaster = string.Empty;
            muteMessage = new ThemeChat();
        }

        public ThemeChat muteMessage { get; set; }
        /// <summary>
        /// A new system message is built on every read, with ChatType.ANNOUNCE and an invalid theme
        /// id.
        /// </summary>
        public ThemeChat unmuteMessage { get { return ThemeChat.CreateSystemMessage(ChatType.ANNOUNCE, "禁言期限已到，解除禁言。", ThemeId.INVALID); } }
        internal void ResetMute()
        {
            // Only the flag and the master name are cleared; deadline and muteMessage keep their
            // last values.
            m_isMute = false;
            muteByMaster = string.Empty;
        }

        public bool isMute
        {
            get
            {
                if (m_isMute && deadline.IsExpired())
                {
                    //ここで初めて解除処理する
                    m_isMute = false;
                }
                return m_isMute;
            }
        }
        #endregion

        #region 内部変数-砲砲テロ設定
        private bool m_isLoud;
        private ExpiredTime m_loudExpiredTime = new ExpiredTime();
        public void SetLoud(uint durationInMillisecond)
        {
            this.m_loudExpiredTime = new ExpiredTime(durationInMillisecond);
            this.m_isLoud = !this.m_loudExpiredTime.IsExpired();
        }
        public void ResetLoud()
        {
            m_isLoud = false;
        }
        public bool isLoud
        {
            get
            {
                if (m_isLoud && m_loudExpiredTime.IsExpired())
                {
                    //ここで初めて解除処理する
                    m_isLoud = false;
                }
                return m_isLoud;
            }
        }

        #endregion
    }
}
