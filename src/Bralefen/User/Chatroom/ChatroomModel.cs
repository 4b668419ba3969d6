using System.Collections.Generic;
using Bralefen.Types;

namespace Bralefen.User.Chatroom
{
    /// <summary>
    /// The chat lines of one game, oldest first.
    /// </summary>
    public class ChatroomModel
    {
        private List<ThemeChat> m_chatMessages = new List<ThemeChat>();

        public void AddChatMessage(ThemeChat chat)
        {
            m_chatMessages.Add(chat);
        }

        public List<ThemeChat> chatMessages { get { return m_chatMessages; } }
    }
}
