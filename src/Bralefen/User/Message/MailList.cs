/*
 * Keeps the client's mailbox in step with the server through MessageClient commands. After login
 * it asks for the flash count, and a positive count starts a list request. Each list reply
 * restarts a one-shot timer that pages onward until the received count reaches the server count.
 * Content reads and deletions each allow one request in flight; later indices are queued and
 * drained either by the reply handler or by a repeating timer. m_mailMap holds every known mail by
 * index, m_mailList holds the displayable ones, and m_flashNum backs hasFlickerMail.
 */
using Bralefen.Common;
using Bralefen.Serialization;
using LanvaNix.Protocols;
using Solrotix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

namespace Bralefen.User.Message
{
    public class MailListModel
    {
        public delegate void BaseMailDelegate();
        public delegate void UpdateMailContentDelegate(int mailIndex,MailContentInfo extraMailInfo);
        
        //update Mail からの Event
        public event BaseMailDelegate OnUpdateMailEvent;
        public event BaseMailDelegate OnHaveNewMailEvent;
        public event BaseMailDelegate OnSendMailSucessEvent;
        public event BaseMailDelegate OnSendMailFailEvent;
        public event BaseMailDelegate OnDeleteMailSucessEvent;
        public event BaseMailDelegate OnDeleteMailFailEvent;
        public event UpdateMailContentDelegate OnUpdateMailContentEvent;
        public event BaseMailDelegate OnGetContentFailEvent;
        public event BaseMailDelegate OnIccSelectNoneFailEvent;
        public event BaseMailDelegate OnIccSendTooFastEvent;
        public event BaseMailDelegate OnIccMsgBoxFullEvent;
        
        private MessageClient m_messageClient;
        private UserName m_userName = new UserName();
        
        /// <summary>
        /// Raised for non-ICALL mails without attachment when a list reply brings them unread or
        /// the server pushes them as new. Lowered when such a mail is first read or is deleted
        /// unread. Any nonzero value makes hasFlickerMail true.
        /// </summary>
        private uint m_flashNum;


        /// <summary>
        /// Content cache by mail index; once an entry exists, RequestMailContent answers from it
        /// without asking the server again.
        /// </summary>
        private Dictionary<int, MailContentInfo> m_mailContentMap;
        //Get MailList用 ----
        private List<GtMailInfo> m_mailList; //現在持有得Mail List
        private uint m_mailCount; //server 上的mail數量
        /// <summary>
        /// Counts every newly stored entry, attachment mails included, and is compared with
        /// m_mailCount to decide whether another page is needed.
        /// </summary>
        private uint m_mailRecvCount; //目前接收到得Mail數量

        /// <summary>
        /// Every mail seen, by index. A deleted mail keeps its key with a null value, so lookups
        /// test for null as well as presence, and a deleted index can be stored again by a later
        /// reply.
        /// </summary>
        private Dictionary<int, GtMailInfo> m_mailMap;
        /// <summary>
        /// Index of the last mail stored from a list reply, -1 until the first one; sent back as
        /// the paging cursor.
        /// </summary>
        private int m_mailIndex;

        //取得 内容的 queue
        private Queue<int> m_nextContentIndexQueue;
        /// <summary>
        /// Mail whose content request is outstanding, -1 when none. The reply handler uses this
        /// value, not anything in the reply, to decide which mail the content belongs to.
        /// </summary>
        private int m_nowRequestContentIndex;
        //取得 內容的 Queue

        //取得 Mail List
        private Timer m_requestNextListTimer = new Timer(5000);
        //取得 Mail List

        // 刪除Mail 的 Queu
        private List<int> m_nextDeleteIndexQueue; 
        /// <summary>
        /// Mail whose delete is awaiting a result, -1 when none; the result handler uses it to know
        /// which mail was removed.
        /// </summary>
        private int m_nowDeleteIndex;

        /// <summary>
        /// AutoReset keeps its default of true, so this fires every 5 seconds until its handler
        /// finds the queue empty and stops it; the delete timer below works the same way.
        /// </summary>
        private Timer m_requestNextContentTimer = new Timer(5000);
        private Timer m_deleteNextMailTimer = new Timer(5000);


        /// <summary>
        /// All three timers get their handlers here, but none is started until a reply or a queued
        /// request needs it.
        /// </summary>
        public MailListModel(MessageClient messageClient)
        {
            m_messageClient = messageClient; 
            
            m_mailList = new List<GtMailInfo>();
            m_mailContentMap = new Dictionary<int, MailContentInfo>();
            m_flashNum = 0;
            m_mailCount = 0;
            m_mailRecvCount = 0;
            m_mailMap = new Dictionary<int, GtMailInfo>();
            m_mailIndex = -1;

            m_requestNextListTimer.Elapsed += new ElapsedEventHandler(OnRequestNextList);
            m_requestNextListTimer.AutoReset = false;

            m_nextContentIndexQueue = new Queue<int>();
            m_nowRequestContentIndex = -1;
            m_requestNextContentTimer.Elapsed += new ElapsedEventHandler(OnRequestNextContent);

            m_nextDeleteIndexQueue = new List<int>();
            m_nowDeleteIndex = -1;
            m_deleteNextMailTimer.Elapsed += new ElapsedEventHandler(OnDeleteNextMail);

        }
        /// <summary>
        /// Returns a new list each call, so callers cannot add or remove entries in the model's
        /// list, though the mail objects inside are the same instances.
        /// </summary>
        public List<GtMailInfo> mailList { get { return new List<GtMailInfo>(m_mailList); } }
        public bool hasFlickerMail { get { return (m_flashNum != 0); } }
        public uint mailCount { get { return m_mailCount; } }

        //--------取得郵件--------------------
        public void PlayerLogin()
        {
            // The name captured here is stamped into every later request; requests sent before
            // login carry the default UserName from the field initializer.
            m_userName = new UserName(m_messageClient.userClient.nickname, m_messageClient.userClient.accountId);
            GetMailBaseREQ(IntDataType.FLASH_FOR_FLASH); //向Server請求flash
        }
        public void GetMailBaseREQ(IntDataType type)
        {
            IntData intData = new IntData();
            intData.data = (int)type;
            intData.self = m_userName;

            Command command = new Command((byte)Bralefen.Common.MessageType.GetMailBaseREQ, intData);
            m_messageClient.SendCommand(command);
        }

        /// <summary>
        /// 收到 收件夾 flash 數量
        /// </summary>
        internal void OnReceiveMailBase(Command cmd)
        {
            IntData data_ = cmd.ReadObject<IntData>();
            // Negative values are MailFilckerType status codes; zero or more is the number of
            // mails on the server.
            if (data_.data < 0)
            {
                switch ((MailFilckerType)data_.data)
                {
                    case MailFilckerType.FILCKER_OFF:
                        // 沒有服務 flash 的功能 
                        break;
                    case MailFilckerType.FLICKER_ON:
                        // 請通知管理員
                        Tracer.WriteInfo("Flash 沒有此編號");

                        break;
                    case MailFilckerType.FILCKER_NORMAL_MAIL:
                        // 客服普通 mail
                        if (OnHaveNewMailEvent != null) OnHaveNewMailEvent();
                        break;
                    default:
                        Tracer.WriteError("GetMailBaseACK() data_.data(" + data_.data + ")");
                        break;
                }
                return;
            }

            if (data_.data >= 0)
            {
                // For example, 25 stores the count and requests the first page, while 0 sends
                // nothing and so never starts paging.
                m_mailCount = (uint)data_.data;
                if (m_mailCount > 0) { GetMailListREQ(); }//向Server請求Mail清單
            }
        }

        /// <summary>
        /// 要要什麼Server請求收件夾資料
        /// </summary>
        public void GetMailListREQ()
        {
            GetMailListREQ(-1);
        }

        /// <summary>
        /// 以filter方式 要要什麼Server請求收件夾資料
        /// </summary>
        /// <param name="index">-1 : 取得最新 10 個MailInfo</param>
        public void GetMailListREQ(int index)
        {
            IntData intData = new IntData();
            intData.data = index;
            intData.self = m_userName;

            Command command = new Command((byte)Bralefen.Common.MessageType.GetMailListREQ, intData);
            m_messageClient.SendCommand(command);
        }

        internal void OnReceiveMailList(Command cmd)
        {
            GtMailList data_ = cmd.ReadObject<GtMailList>();

            bool isNewMail = false;
            // An empty reply stores nothing and does not restart the paging timer, so paging ends
            // here.
            if (data_.capacity == 0) return;

            GtMailInfo mailInfo = null;
            // Only the first capacity slots of the fixed-size array hold mails; with capacity 3,
            // slots 3 to 9 are never read.
            int count = Math.Min(data_.capacity, data_.mailList.Length);
            for (int i = 0; i < count; i++)
            {
                mailInfo = data_.mailList[i];
                // Skips mails already held; a null slot left by a delete counts as free.
                if (!m_mailMap.ContainsKey(mailInfo.mailIndex) || m_mailMap[mailInfo.mailIndex] == null)
                {
                    m_mailMap[mailInfo.mailIndex] = mailInfo;
                    m_mailRecvCount++;

                    // Attachment mails are stored in the map and counted as received, but they are
                    // never shown in m_mailList or added to the flash count.
                    if (!mailInfo.hasAttachment) //不等待粒取得的郵件
                    {
                        m_mailList.Add(mailInfo);
                        isNewMail = true;

                        if (mailInfo.type != (int)GT_MAIL_TYPE.ICALL && !mailInfo.isRead)
                        {
                            m_flashNum++;
                        }
                    }
                    // The last stored entry becomes the cursor that OnRequestNextList sends for
                    // the next page.
                    m_mailIndex = mailInfo.mailIndex;
                }
            }

            if (isNewMail && OnUpdateMailEvent != null)
            {
                OnUpdateMailEvent();
            }

            // Restarted after every non-empty reply, so the next page is asked for 5 seconds later
            // if mails are still missing.
            m_requestNextListTimer.Start();
        }


        /// <summary>
        /// 取的 Mail的內容
        /// </summary>
        public void RequestMailContent(int mailIndex)
        {
            MailContentInfo contentTmp = GetMailContentInfo(mailIndex);
            if (contentTmp != null) //已向server 要求過contentInfo就不再發request
            {
                if (OnUpdateMailContentEvent != null) OnUpdateMailContentEvent(mailIndex, contentTmp);
                return;
            }

            if (m_nowRequestContentIndex != -1) //server還沒回應時，累積需要取得content的$mail_index 到Queue的最後面
            {
                m_nextContentIndexQueue.Enqueue(mailIndex);
                // Started so the queue still drains when no reply arrives to chain the next
                // request, for example after GETCONTENT_FAIL clears the outstanding index.
                m_requestNextContentTimer.Start();
                return;
            }

            m_nowRequestContentIndex = mailIndex;

            IntData reqData = new IntData();
            reqData.data = mailIndex;
            reqData.self = m_userName;

            Command command = new Command((byte)Bralefen.Common.MessageType.GetMailContentREQ, reqData);
            m_messageClient.SendCommand(command);
        }

        internal void OnReceiveMailContent(Command cmd)
        {
            MailContentInfo contentInfo = cmd.ReadObject<MailContentInfo>();
            // Cached under the outstanding index before any other step, so later calls for this
            // mail are answered locally.
            m_mailContentMap[m_nowRequestContentIndex] = contentInfo;
            GtMailInfo mailInfo = m_mailMap[m_nowRequestContentIndex];
            if (mailInfo != null)
            {
                // For system mail types 1 to 5, the server text is replaced by the formatted
                // template whenever SetSystemMailContent can build one.
                if (mailInfo.type >=1 && mailInfo.type <= 5) //系統郵件的訊息對應
                {
                    string content = SetSystemMailContent(contentInfo.content);
                    if (content != string.Empty) // 有系統郵件對應內容取代
                    {
                        contentInfo.content = content;
                    }

                    if (mailInfo.type == 1 || mailInfo.type == 3) //實體獎品領取期限
                    {
                        // The deadline is the creation time plus 30 days, date part only, appended
                        // on a new line after the content.
                        var limitTime = mailInfo.createTime.AddDays(30);
                        contentInfo.content += "\n領獎期限：" + limitTime.Date;
                    }
                }

                // The first read marks the mail read locally, stores its text, and sends
                // UpdateMailREQ for the index.
                if (!mailInfo.isRead)
                {
                    // Attachment mails were never counted, as in the list and delete paths.
                    if (mailInfo.type != (int)GT_MAIL_TYPE.ICALL && !mailInfo.hasAttachment)
                    {
                        m_flashNum--;
                    }
                    mailInfo.isRead = true;
                    mailInfo.content = contentInfo.content;

                    IntData reqData = new IntData();
                    reqData.data = mailInfo.mailIndex;
                    reqData.self = m_userName;

                    Command command = new Command((byte)Bralefen.Common.MessageType.UpdateMailREQ, reqData);
                    m_messageClient.SendCommand(command);

                }
            }
            // Raised with the cached entry, which for system mails already holds the replaced text
            // and deadline.
            if (OnUpdateMailContentEvent != null) OnUpdateMailContentEvent(m_nowRequestContentIndex, m_mailContentMap[m_nowRequestContentIndex]);

            // Cleared before dequeuing, so the following RequestMailContent sends its request
            // instead of queuing itself again.
            m_nowRequestContentIndex = -1;
            //下一個
            if (m_nextContentIndexQueue.Count > 0)
            {
                RequestMailContent(m_nextContentIndexQueue.Dequeue());
            }

        }

        /// <summary>
        /// Splits the server text on commas and fills the template chosen by the first field with
        /// the second and third fields. For example, "4,X,Y" formats correctContent[3] with X and
        /// Y. An empty result tells the caller to keep the original text.
        /// </summary>
        private string SetSystemMailContent(string content)
        {
            /*
            1： [0]筆數,[1]活動名稱,[2]獎項名稱
            2： [0]筆數,[1]活動名稱,[2]獎項名稱
            3： 僅[0]筆數與[1]活動名稱，因獎項為隨機產生，故不特別說明獎項
            4： [0]筆數,[1]活動名稱
            5： [0]活動名稱,[1]獎項內容,[2].
            */
            string[] correctContent = { "恭喜您參加{0}活動，並獲得獎項：{1}，該獎項已匯入您的遊戲帳號中。", "恭喜您參加{0}活動，並獲得獎項：{1}，欲領取該獎品請點右側'領取鈕'。", "恭喜您參加{0}活動，並獲得虛擬寶物{1}，欲領取該獎品請點右側'領取鈕'。", "恭喜您參加{0}活動，並獲得獎項：{1}，請速至官網「領獎中心」領取，領獎中心網址為 https://prize.example/Prize/index.aspx", "{0}，獲得{1}，欲領取該獎品請點右側'領取鈕'。", "{0}，獲得{1}，請速至官網「領獎中心」領取，領獎中心網址為 https://prize.example/Prize/index.aspx" };
            string[] message = content.Split(',');
            // The template is picked by the value of the first field: 3 selects correctContent[2].
            // Values 1 to 6 are valid; a field that is not a number counts as 0.
            int index;
            int.TryParse(message[0], out index);
            if (index < 1 || index > 6) return string.Empty;
            // Both placeholders take message[1] and message[2], so at least three fields are
            // needed; any fields beyond the third are ignored.
            if (message.Length < 3 || message[1] == null || message[2] == null) return string.Empty;

            return string.Format(correctContent[index - 1], message[1], message[2]);
        }

        /// <summary>
        /// Handles a mail pushed by the server; one whose index is already held with a non-null
        /// entry is logged and dropped.
        /// </summary>
        internal void OnReceiveNewMail(Command cmd)
        {
            GtMailInfo mailInfo = cmd.ReadObject<GtMailInfo>();
            if (m_mailMap.ContainsKey(mailInfo.mailIndex) && m_mailMap[mailInfo.mailIndex] != null)
            {
                Tracer.WriteInfo("有重複的信!!");
                return;
            }

            m_mailMap[mailInfo.mailIndex] = mailInfo;
            // Both counts rise together, so the paging check in OnRequestNextList stays balanced.
            m_mailCount++;
            m_mailRecvCount++;
            if (!mailInfo.hasAttachment)
            {
                // Inserted at the front, ahead of the listed mails.
                m_mailList.Insert(0, mailInfo);

                // ICALL mails still raise the update event below but neither raise the flash count
                // nor signal new mail.
                if (mailInfo.type != (int)GT_MAIL_TYPE.ICALL)
                {
                    m_flashNum++;
                    if (OnHaveNewMailEvent != null) OnHaveNewMailEvent();
                }
                if (OnUpdateMailEvent != null) OnUpdateMailEvent();
            }
        }

        #region ----------寄Mail
        public void RequestSendMail(string receiver, string title, string content)
        {
            // Any empty field is rejected locally: the fail event fires and nothing is sent.
            if (string.IsNullOrEmpty(receiver) || string.IsNullOrEmpty(title) || string.IsNullOrEmpty(content))
            {
                if (OnSendMailFailEvent != null) OnSendMailFailEvent();
                return;
            }

            GtMailInfo mailInfo = new GtMailInfo();
            mailInfo.toUser = m_userName;
            mailInfo.senderName = receiver;
            mailInfo.title = title;
            mailInfo.content = content;
            // Size is the byte length of the content after Big5 conversion, not its character
            // count.
            mailInfo.size = Big5Converter.ToBig5(content).Length;
            mailInfo.type = (int)GT_MAIL_TYPE.NORMAL;
            mailInfo.isRead = true;
            mailInfo.hasAttachment = true;

            // The outcome comes back through OnReceiveMailResult as INSERT_SUCCESS or INSERT_FAIL.
            Command command = new Command((byte)Bralefen.Common.MessageType.InsertMailREQ, mailInfo);
            m_messageClient.SendCommand(command);
        }
        internal void OnReceiveSendMail(bool isSuccess)
        {
            if (isSuccess)
            {
                if (OnSendMailSucessEvent != null) OnSendMailSucessEvent();
            }
            else
            {
                if (OnSendMailFailEvent != null) OnSendMailFailEvent();
            }
        }
        #endregion 
        #region ----------刪除Mail

        public void RequestDeleteMail(int mailIndex)
        {
            if (m_nowDeleteIndex != -1) //server還沒回應時，累積需要刪除的$mail_index到Queue的最後面
            {
                m_nextDeleteIndexQueue.Add(mailIndex);
                // The timer takes queued deletes once the outstanding one clears, including after
                // a failure.
                m_deleteNextMailTimer.Start();
                return;
            }

            GtMailInfo mailData = m_mailMap[mailIndex];
            if (mailData != null)
            {
                // Refusing an attachment mail also clears the pending queue, so the rest of the
                // batch is dropped and only the fail event is raised.
                if (mailData.hasAttachment)
                {
                    Tracer.WriteError("DeleteMailREQ, 不能刪除有附件的信件, Mail index : " + mailData.mailIndex);
                    if (OnDeleteMailFailEvent != null) OnDeleteMailFailEvent();
                    m_nextDeleteIndexQueue.Clear();
                    return;
                }

                IntData reqData = new IntData();
                reqData.data = mailIndex;
                reqData.self = m_userName;

                Command command = new Command((byte)Bralefen.Common.MessageType.DeleteMailREQ, reqData);
                m_messageClient.SendCommand(command);

                // Set after sending so that any later call queues behind this delete.
                m_nowDeleteIndex = mailIndex;
            }
            else
            {
                Tracer.WriteError("DeleteMail -> 遺失的 $mail_index" + mailIndex);
            }
        }

        /// <summary>
        /// On success the map slot is nulled and the mail is removed from m_mailList, lowering the
        /// flash count if it was unread. The next queued delete is sent directly, so a batch of
        /// three raises the success event only once, after the last delete. On failure the
        /// outstanding index is reset, but queued deletes stay for the timer.
        /// </summary>
        internal void OnReceiveDeleteMail(bool isSuccess)
        {
            if (isSuccess)
            {
                GtMailInfo mailData = DeleteMailDataFromMap(m_nowDeleteIndex);

                if (mailData != null && !mailData.hasAttachment) 
                {
                    // 沒有收到郵件的附件處理
                    if (mailData.type != (int)GT_MAIL_TYPE.ICALL && !mailData.isRead)
                    {
                        m_flashNum--;
                    }

                    int index = m_mailList.FindIndex(delegate(GtMailInfo item)
                    {
                        // The cast to object forces a reference comparison, matching the exact
                        // instance that was stored in the map.
                        return ((object)item == mailData);
                    });

                    if (index > -1)
                    {
                        m_mailList.RemoveAt(index);
                        if (OnUpdateMailEvent != null) OnUpdateMailEvent();
                    }
                }
              
                m_nowDeleteIndex = -1;
                //刪除下一封
                if (m_nextDeleteIndexQueue.Count > 0)
                {
                    int nextDeleteIndex = m_nextDeleteIndexQueue[0];
                    m_nextDeleteIndexQueue.RemoveAt(0);
                    RequestDeleteMail(nextDeleteIndex);
                }
                else
                {
                    if (OnDeleteMailSucessEvent != null) OnDeleteMailSucessEvent();
                }
            }
            else
            {
                m_nowDeleteIndex = -1;
                if (OnDeleteMailFailEvent != null) OnDeleteMailFailEvent();   
            }
        }
        #endregion
        /// <summary>
        /// Each reply carries one result code, which is routed to the send, delete or content
        /// handlers or raised as an event.
        /// </summary>
        internal void OnReceiveMailResult(Command cmd)
        {
            IntData data_ = cmd.ReadObject<IntData>();
            switch ((MailSucessFailState)data_.data)
            {
                case MailSucessFailState.INSERT_SUCCESS: OnReceiveSendMail(true); break;
                case MailSucessFailState.DELETE_SUCCESS:OnReceiveDeleteMail(true); break;

                case MailSucessFailState.INSERT_FAIL: OnReceiveSendMail(false); break;
                case MailSucessFailState.DELETE_FAIL:OnReceiveDeleteMail(false); break;

                // Clearing the index lets the content timer send the next queued request.
                case MailSucessFailState.GETCONTENT_FAIL: m_nowRequestContentIndex = -1; if (OnGetContentFailEvent != null) OnGetContentFailEvent(); break;
                case MailSucessFailState.SELECT_NONE: if (OnIccSelectNoneFailEvent != null) OnIccSelectNoneFailEvent(); break;
                case MailSucessFailState.SEND_TOOFAST: if (OnIccSendTooFastEvent != null) OnIccSendTooFastEvent(); break;
                case MailSucessFailState.BOX_FULL: if (OnIccMsgBoxFullEvent != null) OnIccMsgBoxFullEvent(); break;

                // These codes are accepted and ignored; only codes outside the enum's handled set
                // are logged.
                case MailSucessFailState.UPDATE_FAIL:
                case MailSucessFailState.GETCOUNT_FAIL:
                case MailSucessFailState.GETLIST_FAIL:
                case MailSucessFailState.TALK_FAIL:
                case MailSucessFailState.INDEX_FAIL:
                case MailSucessFailState.GETFLASH_FAIL:
                case MailSucessFailState.SELECT_SUCCESS:
                case MailSucessFailState.UPDATE_SUCCESS:
                    break;

                default:
                    Tracer.WriteError("AckCodePROC, 未知的編號：" + data_.data);
                    break;
            }


        }

        /// <summary>
        /// Stays idle until a list reply has stored a mail. After that it restarts itself before
        /// checking, so it keeps polling every 5 seconds even once the counts match. For example,
        /// with 25 on the server and 10 received, it asks for the page after m_mailIndex.
        /// </summary>
        private void OnRequestNextList(object source, ElapsedEventArgs e)
        {
            if (m_mailIndex == -1) { return; }
            m_requestNextListTimer.Start();
            //Recv 到的 mail 數量小於 server 上的數量時，就向server 要求取得更多的mail 
            if (m_mailRecvCount < m_mailCount) { GetMailListREQ(m_mailIndex); }
        }
        /// <summary>
        /// Does nothing while a content request is outstanding, and stops the timer once the queue
        /// is empty.
        /// </summary>
        private void OnRequestNextContent(object source, ElapsedEventArgs e)
        {
            if (m_nowRequestContentIndex != -1) { return; }

            if (m_nextContentIndexQueue.Count > 0)
            {
                RequestMailContent(m_nextContentIndexQueue.Dequeue());
            }
            else
            {
                m_requestNextContentTimer.Stop();
            }
        }

        private void OnDeleteNextMail(object source, ElapsedEventArgs e)
        {
            // Waits while a delete is outstanding; otherwise it sends the oldest queued index or
            // stops the timer when none remain.
            if (m_nowDeleteIndex != -1) { return; }

            if (m_nextDeleteIndexQueue.Count > 0)
            {
                int index = m_nextDeleteIndexQueue[0];
                m_nextDeleteIndexQueue.RemoveAt(0);
                RequestDeleteMail(index);
            }
            else
            {
                m_deleteNextMailTimer.Stop();
            }
        }

        /// <summary>
        /// Leaves the key in place with a null value rather than removing it, and returns what was
        /// stored there.
        /// </summary>
        private GtMailInfo DeleteMailDataFromMap(int mailIndex)
        {
            GtMailInfo mailData = m_mailMap[mailIndex];
            m_mailMap[mailIndex] = null;

            return mailData;
        }

        /// <summary>
        /// Returns null when no content has been received for the index.
        /// </summary>
        MailContentInfo GetMailContentInfo(int mailIndex)
        {
            if (m_mailContentMap.ContainsKey(mailIndex))
            {
                return m_mailContentMap[mailIndex];
            }
            return null;
        }

    }

    internal class MailBasicTypes
    {
        public const short ICALL_MAILCONTENT_LENGTH = 201;

        /// <summary>
        /// 固定長度bytes的Serialize
        /// </summary>
        public static void SerializeString(System.IO.Stream stream, string str, int length)
        {
            // Aligns the stream as it would before a byte array of this length, then writes the
            // string's narrow characters.
            Serializer.AdjustGtAlignment(stream, new byte[length]);
            long startPos = stream.Position;
            Serializer.Serialize(stream, str.ToCharArray(), StringType.NARROW);
            long nowPos = stream.Position;
            int charLen = (int)(nowPos - startPos);
            // Pads with zero bytes up to the fixed width; for example, a width of 20 with 5 bytes
            // written adds 15 zero bytes. If the string writes more bytes than the width, no
            // padding is added.
            int left = length - charLen;
            if (left > 0)
            {
                byte[] b = new byte[left];
                Serializer.Serialize(stream, b);
            }
        }
        /// <summary>
        /// 轉換c char array to c# string format
        /// </summary>
        public static string changeToString(char[] charArray)
        {
            // Cuts at the first NUL; for example, {'a','b','\0','x'} becomes "ab", and an array
            // with no NUL is kept whole.
            string result = new string(charArray);
            int nTerminated = result.IndexOf('\0');
            if (nTerminated >= 0)
            {
                result = result.Substring(0, nTerminated);
            }

            return result;
        }
    }
}
