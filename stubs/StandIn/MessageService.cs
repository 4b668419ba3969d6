// Stand-in game servers: the message service. Mail boxes (data/mail.json), friend lists
// (data/friends.json) and their adds and changes, friends' login/logout notices and whispers, all
// nested in ICALLCALL_COMMAND.
using System;
using System.Collections.Generic;
using System.IO;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User.Message;
using LanvaNix.Protocols;

namespace StandIn
{
    /// <summary>One mail of data/mail.json; createTime is in Unix seconds.</summary>
    public class Mail
    {
        public int mailIndex;
        public string sender = string.Empty;
        public string title = string.Empty;
        public string content = string.Empty;
        public byte type;
        public bool isRead;
        public bool hasAttachment;
        public int createTime;
    }

    /// <summary>data/mail.json: the most mails a box holds, and each account's box.</summary>
    public class MailData
    {
        public int boxSize;
        public Dictionary<uint, List<Mail>> boxes = new Dictionary<uint, List<Mail>>();
    }

    /// <summary>One entry of an account's list in data/friends.json.</summary>
    public class Friend
    {
        public uint accountId;
        public uint groupId;
        public byte relation;
    }

    public class MessageService : IService, IUserNotice
    {
        private const int PAGE_SIZE = 10;
        private readonly Host m_host;
        private int m_nextMailIndex = 1;

        public MessageService(Host host)
        {
            m_host = host;
            mail = host.LoadData<MailData>("mail.json");
            friends = host.LoadData<Dictionary<uint, List<Friend>>>("friends.json");
            foreach (List<Mail> box in mail.boxes.Values)
            {
                box.ForEach(m => m_nextMailIndex = Math.Max(m_nextMailIndex, m.mailIndex + 1));
            }
        }

        public MailData mail { get; private set; }
        public Dictionary<uint, List<Friend>> friends { get; private set; }

        public ServiceType type
        {
            get { return ServiceType.MESSAGE; }
        }

        public List<Mail> Box(uint accountId)
        {
            List<Mail> box;
            if (!mail.boxes.TryGetValue(accountId, out box))
            {
                box = mail.boxes[accountId] = new List<Mail>();
            }
            return box;
        }

        public void OnCommand(Connection user, Command command)
        {
            if ((byte)MessageUserToServiceCommandType.ICALLCALL_COMMAND != command.type || user.account == null)
            {
                return;
            }
            Command request = command.ReadObject<Command>();
            List<Mail> box = Box(user.account.accountId);
            switch (request.type)
            {
                case (byte)MessageType.GetMailBaseREQ:
                    if ((int)IntDataType.FLASH_FOR_FLASH == request.ReadObject<IntData>().data)
                    {
                        bool unread = box.Exists(m => !m.isRead && m.type != (byte)GT_MAIL_TYPE.ICALL);
                        Reply(user, GtMessageServiceToUserCommandType.SEND_MAIL_COUNT, (int)(unread ? MailFilckerType.FILCKER_NORMAL_MAIL : MailFilckerType.FILCKER_OFF));
                    }
                    else
                    {
                        Reply(user, GtMessageServiceToUserCommandType.SEND_MAIL_COUNT, box.Count);
                    }
                    break;

                case (byte)MessageType.GetMailListREQ:
                    // -1 asks for the newest page, any other index for the page older than it.
                    int cursor = request.ReadObject<IntData>().data;
                    List<Mail> page = box.FindAll(m => cursor == -1 || m.mailIndex < cursor);
                    page.Sort((a, b) => b.mailIndex.CompareTo(a.mailIndex));
                    page = page.GetRange(0, Math.Min(PAGE_SIZE, page.Count));
                    Send(user, GtMessageServiceToUserCommandType.SEND_MAIL_LIST, new MailPage(NameOf(user.account), page.ConvertAll(m => Info(user.account, m, false))));
                    break;

                case (byte)MessageType.GetMailContentREQ:
                    int readIndex = request.ReadObject<IntData>().data;
                    Mail read = box.Find(m => m.mailIndex == readIndex);
                    if (read == null)
                    {
                        Result(user, GtMessageServiceToUserCommandType.MAIL_ERROR, MailSucessFailState.GETCONTENT_FAIL);
                        break;
                    }
                    Send(user, GtMessageServiceToUserCommandType.SEND_MAIL_CONTENT, new MailContentInfo { content = read.content });
                    break;

                case (byte)MessageType.UpdateMailREQ:
                    int updateIndex = request.ReadObject<IntData>().data;
                    Mail updated = box.Find(m => m.mailIndex == updateIndex);
                    if (updated != null)
                    {
                        updated.isRead = true;
                    }
                    break;

                case (byte)MessageType.InsertMailREQ:
                    Insert(user, request.ReadObject<GtMailInfo>());
                    break;

                case (byte)MessageType.DeleteMailREQ:
                    int deleteIndex = request.ReadObject<IntData>().data;
                    if (box.RemoveAll(m => m.mailIndex == deleteIndex) == 0)
                    {
                        Result(user, GtMessageServiceToUserCommandType.MAIL_ERROR, MailSucessFailState.DELETE_FAIL);
                        break;
                    }
                    Result(user, GtMessageServiceToUserCommandType.MAIL_SUCCESS, MailSucessFailState.DELETE_SUCCESS);
                    break;

                case (byte)GtMessageServiceToUserCommandType.SEND_WHISPER:
                    TalkData talk = request.ReadObject<TalkData>();
                    Connection to = m_host.baseServer.FindUser(talk.toUser.accountId.id);
                    if (to != null)
                    {
                        Send(to, GtMessageServiceToUserCommandType.SEND_WHISPER, new TalkData
                        {
                            fromUser = NameOf(user.account), toUser = NameOf(to.account),
                            state = talk.state, type = talk.type, color = talk.color, content = talk.content,
                        });
                    }
                    break;

                case (byte)GtMessageServiceToUserCommandType.ADD_FRIEND:
                    AddRelationRequest add = request.ReadObject<AddRelationRequest>();
                    Account added = m_host.accounts.Find(a => a.nickname == add.friendName);
                    if (added == null)
                    {
                        Send(user, GtMessageServiceToUserCommandType.ADD_FRIEND, new AddRelationPermit(NameOf(user.account), new FriendData_IG()));
                        break;
                    }
                    List<Friend> list = friends[user.account.accountId] = FriendsOf(user.account.accountId);
                    list.RemoveAll(f => f.accountId == added.accountId);
                    var friend = new Friend { accountId = added.accountId, relation = (byte)add.relation };
                    list.Add(friend);
                    Send(user, GtMessageServiceToUserCommandType.ADD_FRIEND, new AddRelationPermit(NameOf(user.account), DataOf(friend, added)));
                    break;

                case (byte)GtMessageServiceToUserCommandType.CHANGE_RELATION:
                    ChangeRelation change = request.ReadObject<ChangeRelation>();
                    List<Friend> mine = FriendsOf(user.account.accountId);
                    Friend changed = mine.Find(f => f.accountId == change.friend.accountId.id);
                    if (changed != null)
                    {
                        changed.relation = (byte)change.relation;
                        if (FriendRelation.FRIEND_NONE == change.relation)
                        {
                            mine.Remove(changed);
                        }
                        Send(user, GtMessageServiceToUserCommandType.CHANGE_RELATION, change);
                    }
                    break;
            }
        }

        /// <summary>
        /// A mail the user sends: the client puts itself in toUser and the recipient's nickname in
        /// senderName.
        /// </summary>
        private void Insert(Connection user, GtMailInfo sent)
        {
            Account recipient = m_host.accounts.Find(a => a.nickname == sent.senderName);
            if (recipient == null)
            {
                Result(user, GtMessageServiceToUserCommandType.MAIL_ERROR, MailSucessFailState.SELECT_NONE);
                return;
            }
            List<Mail> box = Box(recipient.accountId);
            if (box.Count >= mail.boxSize)
            {
                Result(user, GtMessageServiceToUserCommandType.MAIL_ERROR, MailSucessFailState.BOX_FULL);
                return;
            }
            var added = new Mail
            {
                mailIndex = m_nextMailIndex++, sender = user.account.nickname, title = sent.title, content = sent.content,
                type = sent.type, createTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            };
            box.Add(added);
            Result(user, GtMessageServiceToUserCommandType.MAIL_SUCCESS, MailSucessFailState.INSERT_SUCCESS);
            Connection online = m_host.baseServer.FindUser(recipient.accountId);
            if (online != null)
            {
                Send(online, GtMessageServiceToUserCommandType.SEND_MAIL_NEW, Info(recipient, added, true));
            }
        }

        /// <summary>
        /// A user who came on: its own login notice (which starts the client's mail), its friend
        /// list, and a login notice to each connected account that lists it as a friend.
        /// </summary>
        public void OnUserReady(Connection user)
        {
            UserName self = NameOf(user.account);
            Send(user, GtMessageServiceToUserCommandType.PLAYER_LOGIN, new GtUserActionNotify(self, self, 0));
            var list = new List<FriendData_IG>();
            foreach (Friend friend in FriendsOf(user.account.accountId))
            {
                Account account = m_host.FindAccount(new AccountId(friend.accountId));
                if (account != null)
                {
                    list.Add(DataOf(friend, account));
                }
            }
            Send(user, GtMessageServiceToUserCommandType.FRIEND_LIST, new FriendList(self, UserState.IG_ONLINE, list));
            NotifyFriends(user, GtMessageServiceToUserCommandType.PLAYER_LOGIN);
        }

        public void OnUserClosed(Connection user)
        {
            NotifyFriends(user, GtMessageServiceToUserCommandType.PLAYER_LOGOUT);
        }

        private void NotifyFriends(Connection user, GtMessageServiceToUserCommandType type)
        {
            foreach (KeyValuePair<uint, List<Friend>> pair in friends)
            {
                Connection friend = m_host.baseServer.FindUser(pair.Key);
                if (friend != null && friend != user && pair.Value.Exists(f => f.accountId == user.account.accountId))
                {
                    Send(friend, type, new GtUserActionNotify(NameOf(friend.account), NameOf(user.account), 0));
                }
            }
        }

        private List<Friend> FriendsOf(uint accountId)
        {
            List<Friend> list;
            return friends.TryGetValue(accountId, out list) ? list : new List<Friend>();
        }

        /// <summary>A friend as the user's list shows it, online if the friend is connected.</summary>
        private FriendData_IG DataOf(Friend friend, Account account)
        {
            UserState state = m_host.baseServer.FindUser(friend.accountId) != null ? UserState.IG_ONLINE : UserState.NONE;
            return new FriendData_IG(NameOf(account), friend.groupId, (FriendRelation)friend.relation, state);
        }

        private static UserName NameOf(Account account)
        {
            return new UserName(account.nickname, new AccountId(account.accountId));
        }

        private static GtMailInfo Info(Account owner, Mail mail, bool withContent)
        {
            var info = new GtMailInfo
            {
                toUser = NameOf(owner), mailIndex = mail.mailIndex, senderName = mail.sender, type = mail.type,
                isRead = mail.isRead, hasAttachment = mail.hasAttachment, title = mail.title,
                createTime = CStyleDatetimeConverter.ConvertCStyleTicksToCShapDatetime(mail.createTime),
            };
            if (withContent)
            {
                info.content = mail.content;
                info.size = Big5Converter.ToBig5(mail.content).Length;
            }
            return info;
        }

        private void Result(Connection user, GtMessageServiceToUserCommandType type, MailSucessFailState state)
        {
            Reply(user, type, (int)state);
        }

        /// <summary>An IntData for the user: a count, a flicker code or a result state.</summary>
        private void Reply(Connection user, GtMessageServiceToUserCommandType type, int data)
        {
            Send(user, type, new IntData { self = NameOf(user.account), data = data });
        }

        private void Send(Connection user, GtMessageServiceToUserCommandType type, object content)
        {
            var inner = new Command((byte)type, content);
            m_host.baseServer.SendFromService(user, ServiceType.MESSAGE, new Command((byte)MessageServiceToUserCommandType.ICALLCALL_COMMAND, inner));
        }
    }

    /// <summary>
    /// A GtMailList as the client reads it: ten records, each 4-aligned and ending after size + 1
    /// body bytes, as GtMailInfo.Serialize writes them.
    /// </summary>
    public class MailPage : CustomizeSerializable
    {
        private const int MAX_MAIL_DL = 10;
        private readonly UserName m_toUser;
        private readonly List<GtMailInfo> m_mails;

        public MailPage(UserName toUser, List<GtMailInfo> mails)
        {
            m_toUser = toUser;
            m_mails = mails;
        }

        public void Serialize(Stream stream)
        {
            Serializer.Serialize(stream, m_toUser);
            Serializer.Serialize(stream, 0);
            Serializer.Serialize(stream, m_mails.Count);
            for (int i = 0; i < MAX_MAIL_DL; ++i)
            {
                GtMailInfo info = i < m_mails.Count ? m_mails[i] : new GtMailInfo();
                var record = new MemoryStream();
                info.Serialize(record);
                Serializer.AdjustGtAlignment(stream, info);
                stream.Write(record.GetBuffer(), 0, (int)record.Length);
            }
        }

        public void Deserialize(Stream stream)
        {
            throw new NotSupportedException();
        }
    }
}
