/*
 * Drives several logged-in clients at once and checks the host's message and admin services under
 * host.sync. Connect logs in a named account with its name plus pw as password and records the
 * client. Dispose closes each recorded client and waits until the host has dropped the account, so
 * a later test can log the same account in again. Poll runs MainProcess on every client passed,
 * since pushes such as sent mail or a friend's login arrive during the receiving client's frames.
 */
using System;
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Message;
using LanvaNix.Protocols;
using StandIn;
using Xunit;

namespace Bralefen.Tests
{
    /// <summary>
    /// Mail, friends, whispers and the game master through IUserClient.messageClient, with the
    /// stand-in's message and admin services (accounts mira 1071, nico 1072 and olga 1073).
    /// </summary>
    public class MessageTests : IDisposable
    {
        private static Host host { get { return UserClientSupport.host; } }
        /// <summary>
        /// Looked up by type among the base server's services on each use.
        /// </summary>
        private static MessageService service { get { return (MessageService)host.baseServer.services.Find(s => s is MessageService); } }
        private static AdminService admin { get { return (AdminService)host.baseServer.services.Find(s => s is AdminService); } }

        private static bool OnServer(Func<bool> done)
        {
            // Predicates that read host data run under host.sync.
            lock (host.sync)
            {
                return done();
            }
        }

        private static bool Poll(Func<bool> done, params IUserClient[] clients)
        {
            // 8000 is passed as the poll limit; the paging test waits on a 5 s list timer.
            return StandInFixture.Poll(done, () => Array.ForEach(clients, c => c.MainProcess()), 8000);
        }

        private readonly List<IUserClient> m_clients = new List<IUserClient>();

        private IUserClient Connect(string name)
        {
            IUserClient client = UserClientSupport.Connect(name, name + "pw");
            m_clients.Add(client);
            return client;
        }

        /// <summary>Disconnects a client and waits until the stand-in has let the account go.</summary>
        private static void Close(IUserClient client)
        {
            // The id is read before Disconnect.
            uint id = client.accountId.id;
            client.Disconnect();
            // Waits until the base server no longer finds the user, so the next login of this
            // account starts clean.
            Poll(() => OnServer(() => host.baseServer.FindUser(id) == null), client);
        }

        public void Dispose()
        {
            m_clients.ForEach(Close);
        }

        [Fact]
        public void MailCountAndPagesArriveAfterLogin()
        {
            IUserClient mira = Connect("mira");
            MailListModel mail = mira.messageClient.mailListModel;
            var box = new List<int>();
            // Copies the server's mail indices for 1071 and sorts them high to low, the order the
            // client lists them in.
            OnServer(() => { service.Box(1071).ForEach(m => box.Add(m.mailIndex)); return true; });
            box.Sort((a, b) => b.CompareTo(a));

            // The first page holds 10 mails, and the full count arrives with it.
            Assert.True(Poll(() => mail.mailList.Count == 10, mira));
            Assert.Equal(box.Count, (int)mail.mailCount);
            Assert.True(mail.hasFlickerMail);
            // The next page is asked for by the list timer (5 s).
            Assert.True(Poll(() => mail.mailList.Count == box.Count, mira));
            // The full list matches the server's box, highest index first.
            Assert.Equal(box, mail.mailList.ConvertAll(m => m.mailIndex));
        }

        [Fact]
        public void SentMailIsPushedToTheRecipientAndAnUnknownOneIsRefused()
        {
            IUserClient mira = Connect("mira");
            IUserClient nico = Connect("nico");
            MailListModel outbox = nico.messageClient.mailListModel;
            bool sent = false, unknown = false;
            outbox.OnSendMailSucessEvent += () => sent = true;
            outbox.OnIccSelectNoneFailEvent += () => unknown = true;

            // The recipient is given by nickname; the mail is pushed to mira without a request on
            // that side.
            outbox.RequestSendMail("Mira", "晚餐", "今晚七點，老地方見");
            Assert.True(Poll(() => sent && mira.messageClient.mailListModel.mailList.Exists(m => m.title == "晚餐"), mira, nico));
            GtMailInfo pushed = mira.messageClient.mailListModel.mailList.Find(m => m.title == "晚餐");
            Assert.Equal("今晚七點，老地方見", pushed.content);
            Assert.Equal("Nico", pushed.senderName);

            // An unknown name raises the select-none failure instead of the sent event.
            outbox.RequestSendMail("Nobody", "Hi", "Anyone?");
            Assert.True(Poll(() => unknown, nico));
        }

        [Fact]
        public void ReadMailAfterAFailedRead()
        {
            IUserClient mira = Connect("mira");
            MailListModel mail = mira.messageClient.mailListModel;
            var bodies = new Dictionary<int, string>();
            bool failed = false;
            mail.OnUpdateMailContentEvent += (index, info) => bodies[index] = info.content;
            mail.OnGetContentFailEvent += () => failed = true;
            // Waits until mail 12 is listed before reading it.
            Assert.True(Poll(() => mail.mailList.Exists(m => m.mailIndex == 12), mira));

            // Index 99 is not in the box, so the read fails.
            mira.messageClient.GetMailContent(99);
            Assert.True(Poll(() => failed, mira));
            mira.messageClient.GetMailContent(12);
            Assert.True(Poll(() => bodies.ContainsKey(12), mira));
            Assert.Equal("你好，Mira：今晚見", bodies[12]);
            // The server's copy is marked read in a later frame.
            Assert.True(Poll(() => OnServer(() => service.Box(1071).Find(m => m.mailIndex == 12).isRead), mira));
        }

        [Fact]
        public void PrizeMailTakesTheTemplateOfItsNumberAndAnAttachmentMailLeavesNoFlicker()
        {
            IUserClient olga = Connect("olga");
            MailListModel mail = olga.messageClient.mailListModel;
            var bodies = new Dictionary<int, string>();
            mail.OnUpdateMailContentEvent += (index, info) => bodies[index] = info.content;
            // olga's single mail and the flicker flag are awaited together.
            Assert.True(Poll(() => mail.mailList.Count == 1 && mail.hasFlickerMail, olga));

            olga.messageClient.GetMailContent(31);
            Assert.True(Poll(() => bodies.ContainsKey(31), olga));
            Assert.Equal("恭喜您參加春節活動，並獲得獎項：金幣 100 枚，欲領取該獎品請點右側'領取鈕'。", bodies[31]);
            // The unread attachment mail was never counted, so reading it leaves the count at 0.
            olga.messageClient.GetMailContent(30);
            Assert.True(Poll(() => bodies.ContainsKey(30), olga));
            Assert.False(mail.hasFlickerMail);
        }

        [Fact]
        public void DeleteMailAfterAFailedDelete()
        {
            IUserClient nico = Connect("nico");
            MailListModel mail = nico.messageClient.mailListModel;
            int deleted = 0;
            bool failed = false;
            mail.OnDeleteMailSucessEvent += () => deleted++;
            mail.OnDeleteMailFailEvent += () => failed = true;
            // Three mails are listed: 22, 21 and 20.
            Assert.True(Poll(() => mail.mailList.Count == 3, nico));

            // Gone on the server (deleted elsewhere) while the game still lists it.
            OnServer(() => service.Box(1072).RemoveAll(m => m.mailIndex == 21) == 1);
            mail.RequestDeleteMail(21);
            // The failed delete of 21 leaves it in the list.
            Assert.True(Poll(() => failed, nico));
            mail.RequestDeleteMail(22);
            Assert.True(Poll(() => deleted == 1, nico));
            Assert.Equal(new[] { 21, 20 }, mail.mailList.ConvertAll(m => m.mailIndex));
            // Mail 22 is gone from the server's box as well.
            Assert.True(OnServer(() => !service.Box(1072).Exists(m => m.mailIndex == 22)));
        }

        [Fact]
        public void MailSentWhileOffArrivesAfterAReconnect()
        {
            IUserClient mira = Connect("mira");
            int count = 0;
            // Reads the server's count for 1071; the predicate holds whenever the box is not
            // empty.
            OnServer(() => (count = service.Box(1071).Count) > 0);
            Assert.True(Poll(() => mira.messageClient.mailListModel.mailCount == count, mira));
            // Close waits until the host has dropped the account, so the mail added next arrives
            // while the account is off.
            Close(mira);
            Assert.True(Poll(mira.IsDisconnected, mira));

            OnServer(() => { service.Box(1071).Add(new Mail { mailIndex = 13, title = "Back" }); return true; });
            mira.Connect(UserClientSupport.Parameters("mira", "mirapw"));
            Assert.True(Poll(() => mira.messageClient.mailListModel.mailList.Exists(m => m.title == "Back"), mira));
            // The count after reconnecting includes the new mail: one more than before.
            Assert.Equal(count + 1, (int)mira.messageClient.mailListModel.mailCount);
        }

        [Fact]
        public void FriendListShowsAFriendsLoginAndLogout()
        {
            IUserClient mira = Connect("mira");
            FriendListModel friends = mira.messageClient.friendListModel;
            Func<FriendData_IG> nicoOf = () => friends.FindFriend(new AccountId(1072));
            // Nico is on mira's list before logging in, shown offline with nickname Nico.
            Assert.True(Poll(() => nicoOf() != null, mira));
            Assert.False(nicoOf().isOnline);
            Assert.Equal("Nico", nicoOf().bio.nickname);

            IUserClient nico = Connect("nico");
            // Nico's login is pushed into mira's list.
            Assert.True(Poll(() => nicoOf().isOnline, mira));
            Assert.True(Poll(() => nico.messageClient.friendListModel.FindFriend(new AccountId(1071)) != null, nico));
            Assert.True(nico.messageClient.friendListModel.FindFriend(new AccountId(1071)).isOnline);
            Close(nico);
            // Closing nico turns the entry back to offline.
            Assert.True(Poll(() => !nicoOf().isOnline, mira));
        }

        [Fact]
        public void FriendIsAddedChangedAndEnded()
        {
            IUserClient olga = Connect("olga");
            Connect("nico");
            MessageClient messages = olga.messageClient;
            var self = new UserName(olga.nickname, olga.accountId);
            var nico = new UserName("Nico", new AccountId(1072));
            Func<FriendData_IG> nicoOf = () => messages.friendListModel.FindFriend(nico.accountId);
            // The unknown name's error permit comes first and adds no one.
            messages.SendCommand(new Command((byte)GtMessageServiceToUserCommandType.ADD_FRIEND, new AddRelationRequest(self, "Nobody", (FriendRelation)1)));
            messages.SendCommand(new Command((byte)GtMessageServiceToUserCommandType.ADD_FRIEND, new AddRelationRequest(self, "Nico", (FriendRelation)1)));
            Assert.True(Poll(() => nicoOf() != null, olga));
            Assert.True(nicoOf().isOnline);
            // Only Nico is on the list, so the request for Nobody added no one.
            Assert.Single(messages.friendListModel.friends);

            // Relation 2 replaces relation 1 on the same entry.
            messages.SendCommand(new Command((byte)GtMessageServiceToUserCommandType.CHANGE_RELATION, new ChangeRelation(self, nico, (FriendRelation)2)));
            Assert.True(Poll(() => (FriendRelation)2 == nicoOf().relation, olga));
            // FRIEND_NONE removes the friend from the list.
            messages.SendCommand(new Command((byte)GtMessageServiceToUserCommandType.CHANGE_RELATION, new ChangeRelation(self, nico, FriendRelation.FRIEND_NONE)));
            Assert.True(Poll(() => nicoOf() == null, olga));
        }

        [Fact]
        public void WhisperWithChineseTextIsRelayedWhole()
        {
            IUserClient mira = Connect("mira");
            IUserClient nico = Connect("nico");
            // Addressed to mira by nickname and account id; the mixed Chinese and full-width text
            // must arrive unchanged.
            var talk = new TalkData { toUser = new UserName(mira.nickname, mira.accountId), content = "你好 Mira，來一局？" };
            nico.messageClient.SendCommand(new Command((byte)GtMessageServiceToUserCommandType.SEND_WHISPER, talk));

            Assert.True(Poll(() => mira.messageClient.whisperData.Count == 1, mira, nico));
            Assert.Equal("你好 Mira，來一局？", mira.messageClient.whisperData[0].content);
            Assert.Equal("Nico", mira.messageClient.whisperData[0].fromUser.nickname);
        }

        [Fact]
        public void GameMasterConnectsIsBusyWhispersMarksLoudMutesAndUnmutes()
        {
            IUserClient mira = Connect("mira");
            MessageClient messages = mira.messageClient;
            // ConnectUser returns true for 1071; the ready flag and master name then reach mira's
            // client.
            Assert.True(admin.ConnectUser(1071));
            Assert.True(Poll(() => messages.serviceMasterInfo.isReady, mira));
            Assert.Equal("客服小美", messages.serviceMasterInfo.name);
            admin.Busy(1071, "請稍候");
            Assert.True(Poll(() => messages.serviceMasterInfo.isBusy, mira));
            Assert.Equal("請稍候", messages.serviceMasterInfo.busyMessage);
            admin.Free(1071);
            Assert.True(Poll(() => !messages.serviceMasterInfo.isBusy, mira));

            // Whisper returns an id that the admin service lists in whisperResults once the
            // whisper has been handled.
            uint id = admin.Whisper(1071, "請問有什麼問題？");
            Assert.True(Poll(() => OnServer(() => admin.whisperResults.Contains(id)), mira));
            Assert.Equal("請問有什麼問題？", messages.whisperData.Find(t => t.fromUser.nickname == "客服小美").content);
            // Loud is confirmed on the server first; the client's muteInfo.isLoud is expected to
            // be set by then.
            admin.Loud(1071);
            Assert.True(Poll(() => OnServer(() => admin.loudUsers.Contains(1071)), mira));
            Assert.True(messages.muteInfo.isLoud);
            admin.Mute(1071, 60000);
            Assert.True(Poll(() => messages.muteInfo.isMute && messages.muteInfo.muteByMaster == "客服小美", mira));
            // Unmuting clears the flag and leaves an empty master name.
            admin.Unmute(1071);
            Assert.True(Poll(() => !messages.muteInfo.isMute && messages.muteInfo.muteByMaster.Length == 0, mira));
            // Disconnecting the master turns the ready flag off.
            admin.DisconnectUser(1071);
            Assert.True(Poll(() => !messages.serviceMasterInfo.isReady, mira));
        }
    }
}
