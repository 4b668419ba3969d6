/*
 * Keeps the user's friend list and a list of strangers' nicknames, and updates them from the
 * message service's notices. Friends are matched by account id and strangers only by nickname.
 * Every handler that changes either list raises OnFriendListChangedEvent, so a view can re-read
 * friends and strangers. A notice about an account that is not on the list changes nothing and
 * raises no event.
 */
using System.Collections.Generic;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Detail;
using LanvaNix.Protocols;

namespace Bralefen.User.Message
{
    /// <summary>
    /// The user's friends and their online state, and the strangers who whispered, kept from what
    /// the message service sends.
    /// </summary>
    public class FriendListModel
    {
        public delegate void FriendListChanged();
        /// <summary>
        /// Starts as an empty handler, so the event can be raised with no subscribers without a
        /// null check.
        /// </summary>
        public event FriendListChanged OnFriendListChangedEvent = () => { };

        private IUserClientSealed m_userClient;
        private List<FriendData_IG> m_friends = new List<FriendData_IG>();
        private List<string> m_strangers = new List<string>();

        public FriendListModel(IUserClientSealed userClient, CommandHandler sendCommand)
        {
            m_userClient = userClient;
        }

        /// <summary>
        /// Gives the live list: a caller that edits it changes the model without raising the event.
        /// </summary>
        public List<FriendData_IG> friends
        {
            get { return m_friends; }
        }

        public List<string> strangers
        {
            get { return m_strangers; }
        }

        public FriendData_IG FindFriend(AccountId accountId)
        {
            return m_friends.Find(friend => friend.bio.accountId == accountId);
        }

        public void NotifyList(FriendList list)
        {
            // Takes the message's own list object as the new list, so later edits here change that
            // object; strangers are left as they were.
            m_friends = list.friends;
            OnFriendListChangedEvent();
        }

        public void NotifyLogin(UserActionNotify notify)
        {
            SetState(notify.accountId, UserState.IG_ONLINE);
        }

        public void NotifyLogout(UserActionNotify notify)
        {
            SetState(notify.accountId, UserState.NONE);
        }

        public void PermitAddRelation(AddRelationPermit permit)
        {
            // An error permit carries only the user name: there is no friend to add.
            if (permit.friend.bio.accountId == AccountId.INVALID)
            {
                return;
            }
            // Removing any old entry first means a permit sent again replaces the friend instead
            // of listing them twice.
            m_friends.RemoveAll(friend => friend.bio.accountId == permit.friend.bio.accountId);
            m_friends.Add(permit.friend);
            // Strangers are kept by nickname, so a new friend's name leaves the strangers list.
            m_strangers.Remove(permit.friend.bio.nickname);
            OnFriendListChangedEvent();
        }

        /// <summary>
        /// FRIEND_NONE ends the relation and takes the friend off the list.
        /// </summary>
        public void PermitChangeRelation(ChangeRelation change)
        {
            FriendData_IG friend = FindFriend(change.friend.accountId);
            if (friend == null)
            {
                return;
            }
            if (FriendRelation.FRIEND_NONE == change.relation)
            {
                m_friends.Remove(friend);
            }
            else
            {
                friend.relation = change.relation;
            }
            OnFriendListChangedEvent();
        }

        /// <summary>
        /// A whisper from someone who is not a friend adds the sender to the strangers.
        /// </summary>
        public void NotifyWhisper(TalkData talk)
        {
            // The sender is added only if they are not a friend, not the user themself and not
            // already listed. This keeps the list free of duplicates and raises the event only
            // when it grows.
            if (FindFriend(talk.fromUser.accountId) == null && talk.fromUser.accountId != m_userClient.accountId
                && !m_strangers.Contains(talk.fromUser.nickname))
            {
                m_strangers.Add(talk.fromUser.nickname);
                OnFriendListChangedEvent();
            }
        }

        public void RemoveStranger(string nickname)
        {
            // List.Remove returns false when the name was absent, so then no event is raised.
            if (m_strangers.Remove(nickname))
            {
                OnFriendListChangedEvent();
            }
        }

        private void SetState(AccountId accountId, UserState state)
        {
            FriendData_IG friend = FindFriend(accountId);
            if (friend == null)
            {
                return;
            }
            friend.state = state;
            OnFriendListChangedEvent();
        }
    }
}
