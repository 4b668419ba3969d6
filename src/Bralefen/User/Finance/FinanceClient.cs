/*
 * Runs the client side of a prize-claiming service: it fetches unclaimed, claimed and expired
 * prize items, files them into FinanceModel pages, and claims them on the player's choice or
 * automatically for money or gold as AutoGetFlag sets. MainProcess is meant to be polled; its
 * first enabled call announces the listener, and later calls drive the first-data request, a
 * 30-second timeout and one-at-a-time automatic claims. Replies enter through OnCommand, which
 * clears the timeout and dispatches. Initial data follows a chain: open the view, query server
 * time, then QUERY_PRIZES, whose multi-part reply fills the model; vitem names may arrive later
 * via OnReceiveVitemData.
 */
using System;
using System.Collections.Generic;
using Solrotix;
using Bralefen.Common;
using Bralefen.Types;
using Bralefen.Protocols;
using Bralefen.User.Inventory;

namespace Bralefen.User.Finance
{
    public class FinanceClient
    {
        /// <summary>
        /// Gathers the parts of a USER_PRIZES reply; Receive returns true once the sequence is
        /// complete, after which the items are copied out and the receiver is reset for the next
        /// sequence.
        /// </summary>
        private SequenceCommandReceiver<PrizeItemContent, EmptyType> m_prizesReceiver = new SequenceCommandReceiver<PrizeItemContent, EmptyType>();

        /// <summary>
        /// Queue of item index numbers waiting for an automatic claim, filled in arrival order by
        /// SetExchangeItemData with money items in ICOIN modes and gold items in GOLD modes;
        /// GetHaveNotYetItem claims the head, and an item leaves on a successful claim or after
        /// ALIKE_REQUEST_MAX repeated picks.
        /// </summary>
        private List<uint> m_notYetIcoinItems = new List<uint>();
        /// <summary>
        /// MinValue means the server time has not been received; while it stays MinValue no item is
        /// judged overdue, because no deadline lies before it, and ShowUserInterface requests the
        /// time instead of checking expiry.
        /// </summary>
        private DateTime m_serverTime = DateTime.MinValue;
        /// <summary>
        /// Seven request slots holding the ids last sent with GET_ITEM or DELETE_ITEM, nonzero ids
        /// packed to the front; automatic claims use slot 0 alone, and ProcessRequestResult matches
        /// result slots against these positions.
        /// </summary>
        private uint[] m_selectedItemNumber = new uint[7];

        /// <summary>
        /// An automatic claim may pick the same head item this many times in a row; the next pick
        /// drops it from the queue (see GetHaveNotYetItem).
        /// </summary>
        private const byte ALIKE_REQUEST_MAX = 5;
        /// <summary>
        /// Seconds a sent request may wait for any accepted command before MainProcess treats it as
        /// lost.
        /// </summary>
        private const int SEND_REQUEST_TIMEOUT = 30;

        /// <summary>
        /// Cleared when a request times out, which halts automatic claims until OnCommand accepts
        /// the next command and sets it again.
        /// </summary>
        private bool m_canClientSendRequestInitiatively = true;

        private IServiceClientForUser m_serviceClient;
        private bool m_isReady;
        /// <summary>
        /// Decides which of the two not-yet events each MainProcess tick raises.
        /// </summary>
        private bool m_haveNotYetItem;
        private bool m_enableRecordServerTime;
        /// <summary>
        /// Becomes true once, on the first prize reply that is not dropped; automatic claims and
        /// sync receipts wait for it.
        /// </summary>
        private bool m_isReceiveDataFinish;
        /// <summary>
        /// True between sending an automatic claim and its result, a receipt, a timeout or a player
        /// click; it selects the single-item branch in ProcessRequestResult and is copied into each
        /// receipt.
        /// </summary>
        private bool m_isClientSendRequestInitiatively;
        /// <summary>
        /// Count of consecutive automatic picks of the same item id.
        /// </summary>
        private uint m_alikeRequestCount;
        /// <summary>
        /// Set by ClickRetrieveItems and cleared when its result is processed or on timeout; while
        /// set, automatic claims are held back and results take the multi-item branch.
        /// </summary>
        private bool m_isRequestSendByPlayer;
        /// <summary>
        /// Set by OnUserPrizes when money, gold or diamond arrives before the server time; the next
        /// MainProcess tick then sends FIRST_DATA instead of checking timeouts.
        /// </summary>
        private bool m_isFirstDataNeeded;
        /// <summary>
        /// Set when a money total arrives and cleared after OnNotifySyncMoney uses it, so a sync
        /// notice with no prior total does nothing.
        /// </summary>
        private bool m_isMoneyChangeNotified;
        private IUserClient m_userClient;
        /// <summary>
        /// The user's money read when GET_ITEM was sent; OnGetPrizeResult passes it to the receipt
        /// as playerIcoin, then resets it to zero.
        /// </summary>
        private int m_money;
        private InventoryModel inventoryModel;
        /// <summary>
        /// Last reported kind of unclaimed item; it is sent once with QUERY_PRIZES and then reset
        /// to NO_ITEM.
        /// </summary>
        private HasNotGottenPrizeItemType m_hasNotYetItemType;
        /// <summary>
        /// RECEIVE marks a money sync waiting to be shown; ShowReceiptResult acts only on RECEIVE
        /// and then sets NULL, so each sync gives at most one receipt.
        /// </summary>
        private ClientSendRequest m_clientSendReqType;
        /// <summary>
        /// Once true, FIRST_DATA is not sent again by this instance, since nothing in this class
        /// sets it back.
        /// </summary>
        private bool m_isDataRequested;
        /// <summary>
        /// Marks that a first-data start is under way, so OnUserPrizes does not schedule a second
        /// one.
        /// </summary>
        private bool m_isReqFirstDataStartNeeded;
        /// <summary>
        /// Counts and totals of money and gold from the ATTAIN_TOTAL commands, plus the derived
        /// playerIcoin, read when a sync receipt is built.
        /// </summary>
        private PlayerGetData m_playerGetData = new PlayerGetData();
        /// <summary>
        /// When the last tracked request was sent; MinValue means none is pending. Any accepted
        /// command and any skipped request reset it.
        /// </summary>
        private DateTime m_sendReqStartTime = DateTime.MinValue;
        /// <summary>
        /// Which prize kinds are claimed automatically; left at the enum's default if the
        /// constructor gets a value of 8 or more.
        /// </summary>
        private AutoGetFlag m_autoGetMode;
        /// <summary>
        /// Prize items whose vitem name was not known when filed; OnReceiveVitemData re-files them
        /// once the InventoryModel has their attributes.
        /// </summary>
        private List<PrizeItemContent> m_prizesItemList = new List<PrizeItemContent>();

        // ■EventHandlers
        public event FinanceClientEventHandler HaveNotYetItemEvent = () => { };
        /// <summary>
        /// Every event starts with a no-op handler, so it can be raised without a null check even
        /// when nothing subscribes.
        /// </summary>
        public event FinanceClientEventHandler NoNotYetItemEvent = () => { };
        public event FinanceClientEventHandler ListenerTimeOutEvent = () => { };
        public event FinanceClientEventHandler FirstDataReadyEvent = () => { };
        public event FinanceClientEventHandler VitemDataReadyEvent = () => { };
        public event FinanceClientEventHandler GetItemCompeleteEvent = () => { };
        public event FinanceClientEventHandler RemoveItemCompeleteEvent = () => { };
        public event FinanceClientEventHandler CloseViewEvent = () => { };
        public event FinanceClientEventHandler OpenViewEvent = () => { };
        public event ShowReceiptEventHandler ShowReceiptEvent = (receipt) => { };
        public event ShowReceiptIntuitivelyHandler ShowReceiptIntuitively = (isShow) => { };
        /// <summary>
        /// With no subscriber this answers false, which makes every GET_ITEM open the view; with
        /// several subscribers, C# returns the last handler's result.
        /// </summary>
        public event AskIfShowViewHandler AskIfShowViewEvent = () => false;
        public event UpdateEventHandler AddItemEvent = (pageType, pageNumber) => { };
        public event UpdateEventHandler RemoveItemEvent = (pageType, pageNumber) => { };

        // ■Properties
        internal FinanceModel financeModel { get; private set; }

        public FinanceClient(IUserClient userClient, InventoryModel model, AutoGetFlag autoGetMode)
        {
            // The model is optional: each use checks for null, and without it every vitem keeps
            // its placeholder name and stays pending.
            this.inventoryModel = model;
            if (inventoryModel != null)
            {
                // Fires when requested vitem attributes arrive, so pending items in
                // m_prizesItemList get their real names.
                inventoryModel.OnVitemAttributesReceived += new InventoryModel.EventVitemAttributesReceived(OnReceiveVitemData);
            }

            // Flags are accepted as byte values 0 to 7; larger values are logged and ignored.
            if ((byte)autoGetMode < 8)
            {
                this.m_autoGetMode = autoGetMode;
            }
            else
            {
                Tracer.WriteWarn("Invalid AutoGetFlag");
            }

            this.m_userClient = userClient;
            // userClient must not be null; OnCommand becomes the callback for every FINANCE
            // command.
            this.m_serviceClient = this.m_userClient.CreateServiceClient(ServiceType.FINANCE, OnCommand);

            this.financeModel = new FinanceModel();
            // Keys 0 to 6 must exist because the request, result and receipt code index DataMap by
            // slot number without checking.
            for (uint i = 0; i < 7; ++i)
            {
                if (!this.financeModel.DataMap.ContainsKey(i))
                {
                    this.financeModel.DataMap[i] = new GetData();
                }
            }
            // The model's page-change events are re-raised as this client's AddItemEvent and
            // RemoveItemEvent.
            this.financeModel.AddItemEvent += SendAddItemEvent;
            this.financeModel.RemoveItemEvent += SendRemoveItemEvent;
        }

        public void OnCommand(Command command)
        {
            FinanceServiceToUserCommandType commandType = (FinanceServiceToUserCommandType)command.type;

            // Commands in these four ranges are dropped before the timeout is reset, so they do
            // not count as a reply to a pending request.
            if (32 <= (byte)commandType && (byte)commandType <= 63)
            {
                return;
            }

            if (FinanceServiceToUserCommandType.SCC_MIN <= commandType && commandType <= FinanceServiceToUserCommandType.SCC_MAX)
            {
                return;
            }

            if (96 <= (byte)commandType && (byte)commandType <= 111)
            {
                return;
            }

            if (FinanceServiceToUserCommandType.TREASURE_CHEST_MIN <= commandType && commandType <= FinanceServiceToUserCommandType.TREASURE_CHEST_MAX)
            {
                return;
            }

            // Any command that passes the filters counts as a reply: it cancels the 30-second
            // timeout and allows automatic claims again after a timeout stop.
            m_sendReqStartTime = DateTime.MinValue;
            this.m_canClientSendRequestInitiatively = true;

            switch ((FinanceServiceToUserCommandType)command.type)
            {
                case FinanceServiceToUserCommandType.IS_HAVE_NOT_GOTTON_PRIZEITEM:
                    {
                        // 尚有未領取的項目
                        this.OnIsHasNotPrizeType(command);
                        break;
                    }
                case FinanceServiceToUserCommandType.USER_PRIZES:
                    {
                        // 收到未領取領品項目
                        if (this.m_prizesReceiver.Receive(command))
                        {
                            // Items are copied into a fresh list and the receiver reset before
                            // processing, so a following sequence starts empty.
                            List<PrizeItemContent> receiveDataList = new List<PrizeItemContent>();
                            this.m_prizesReceiver.AssignTo(receiveDataList);
                            this.m_prizesReceiver.Reset();

                            this.OnUserPrizes(receiveDataList);
                        }
                        break;
                    }
                case FinanceServiceToUserCommandType.ATTAIN_TOTAL_ICOIN:
                    {
                        // 取得ｉ幣總和
                        this.OnAttainTotalIcoin(command);
                        break;
                    }
                case FinanceServiceToUserCommandType.GET_PRIZEITEMS_RESULT:
                    {
                        // 領取結果
                        this.OnGetPrizeResult(command);
                        break;
                    }
                case FinanceServiceToUserCommandType.SERVER_TIME:
                    {
                        // 接收伺服器時間
                        if (!this.m_enableRecordServerTime)
                        {
                            return;
                        }
                        this.m_enableRecordServerTime = false;
                        this.m_serverTime = command.ReadObject<DateTime>();
                        // Deadline sorting needs the server time, so the prize query goes out only
                        // after the time is recorded.
                        SendReqPacket(SendRequestType.FIRST_DATA, null);
                        break;
                    }
                case FinanceServiceToUserCommandType.NOTIFY_SYNC_MONEY_OK:
                    {
                        // 金錢同步ＯＫ
                        this.OnNotifySyncMoney();
                        break;
                    }
                case FinanceServiceToUserCommandType.ATTAIN_TOTAL_MONEY:
                    {
                        // 取得金錢總和
                        this.OnAttainTotalMoney(command);
                        break;
                    }
                default:
                    {
                        Tracer.WriteWarn("OnCommand Get Invalid Command Type");
                        // Any type not listed reaches here after the timeout was already cleared,
                        // and the exception carries the type name.
                        throw new Exception(commandType.ToString());
                    }
                // Nothing to do: ClickDeleteItems already removed the items from the ALREADY page
                // and raised RemoveItemCompeleteEvent when sending.
                case FinanceServiceToUserCommandType.REMOVE_PRIZES_RESULT:
                    break;
            }
        }

        public List<RetrieveSection> GetRetrieveSectionList(PageType pageType, int pageNumber)
        {
            return this.financeModel.GetRetrieveSectionList(pageType, pageNumber);
        }

        public int GetItemAmount(PageType type)
        {
            return this.financeModel.GetItemAmount(type);
        }

        #region Process data after receiving

        private void OnIsHasNotPrizeType(Command command)
        {
            // The kind is stored for the next QUERY_PRIZES, which sends it once.
            this.m_hasNotYetItemType = command.ReadObject<HasNotGottenPrizeItemType>();

            switch (this.m_hasNotYetItemType)
            {
                // Other kinds leave every flag as it is.
                default:
                    break;

                // For money kinds the view is opened, which starts the chain of server-time and
                // prize queries.
                case HasNotGottenPrizeItemType.HAS_ICOIN:
                case HasNotGottenPrizeItemType.HAS_ICOIN_OR_GOLD:
                    {
                        this.m_isReqFirstDataStartNeeded = true;
                        SendReqPacket(SendRequestType.NEED_REQ_FIRST_DATA, null);
                        break;
                    }

                // For vitems only the flag is set; the next MainProcess tick raises
                // HaveNotYetItemEvent without opening anything.
                case HasNotGottenPrizeItemType.HAS_VITEM:
                    {
                        this.m_haveNotYetItem = true;
                        break;
                    }
            }
        }

        private void SendAddItemEvent(PageType pageType, int pageNumber)
        {
            this.AddItemEvent(pageType, pageNumber);
        }

        private void SendRemoveItemEvent(PageType pageType, int pageNumber)
        {
            this.RemoveItemEvent(pageType, pageNumber);
        }

        private void OnUserPrizes(List<PrizeItemContent> prizeItems)
        {
            // An empty reply still ends the first-data phase, so automatic claims and sync
            // receipts are not held back.
            if (0 == prizeItems.Count)
            {
                this.SetReceiveDataFinish();
                return;
            }

            // Prizes pushed before the server time was fetched: only the first item is inspected
            // to decide what follow-up is needed.
            if (DateTime.MinValue == this.m_serverTime)
            {
                PrizeItemContent item = prizeItems[0];

                // If that first item is already claimed, the whole batch is dropped: no item is
                // filed and first data stays unfinished.
                if (item.hasGotton)
                {
                    return;
                }

                PrizeCode prizeCode = new PrizeCode(item.prizeItemIndex);
                // Currency prizes need a full data request, so the next MainProcess tick sends
                // FIRST_DATA; other prizes just raise the not-yet flag.
                if (prizeCode.isMoney || prizeCode.isGold || prizeCode.isDiamond)
                {
                    if (this.m_isReqFirstDataStartNeeded == false)
                    {
                        this.m_isReqFirstDataStartNeeded = true;
                        this.m_isFirstDataNeeded = true;
                    }
                }
                else
                {
                    this.m_haveNotYetItem = true;
                }
            }

            List<uint> vitemIdList = new List<uint>();

            for (int i = 0; i < prizeItems.Count; i++)
            {
                var item = prizeItems[i];

                // Each item is filed under a display name chosen from its prize code; money,
                // diamond and gold get fixed names, and unknown codes carry their raw index.
                PrizeCode prizeCode = new PrizeCode(item.prizeItemIndex);
                if (prizeCode.isMoney)
                {
                    DoAssingUserPrizes(item, "ｉ幣");
                }
                else if (prizeCode.isDiamond)
                {
                    DoAssingUserPrizes(item, "鑽石");
                }
                else if (prizeCode.isGold)
                {
                    DoAssingUserPrizes(item, "金幣");
                }
                else if (prizeCode.isVitem)
                {
                    VitemAttribute attribute = null;
                    if (inventoryModel != null)
                    {
                        attribute = inventoryModel.FindVitemAttribute(prizeCode.vitemId);
                    }

                    // A vitem whose attribute is already cached gets its name now; otherwise it is
                    // filed with a placeholder and kept for OnReceiveVitemData to re-file.
                    if (attribute != null)
                    {
                        DoAssingUserPrizes(item, attribute.name);
                    }
                    else
                    {
                        vitemIdList.Add(prizeCode.vitemId);
                        this.m_prizesItemList.Add(item);
                        DoAssingUserPrizes(item, "虛寶名稱載入中...");
                    }
                }
                else
                {
                    DoAssingUserPrizes(item, "未知的獎項代碼(" + item.prizeItemIndex + ")");
                }
            }

            if (0 < this.m_prizesItemList.Count)
            {
                if (inventoryModel != null)
                {
                    inventoryModel.RequestVitemAttributes(vitemIdList);
                }
            }

            // Data counts as complete once filed, and a money sync that arrived earlier can now
            // show its receipt.
            SetReceiveDataFinish();
            ShowReceiptResult();
        }

        private void DoAssingUserPrizes(PrizeItemContent prizeItem, string prizeName)
        {
            ExchangeItemData itemData = new ExchangeItemData();
            itemData.indexNo = prizeItem.prizeId;
            itemData.createTime = prizeItem.createTime;
            itemData.itemName = prizeItem.prizeItemIndex;
            itemData.itemAmount = prizeItem.itemCount;
            itemData.gainSource = prizeItem.getFrom;
            itemData.prizeName = prizeName;

            // Claim time is kept only for claimed items; MinValue marks unclaimed, which
            // SetExchangeItemData relies on.
            if (prizeItem.hasGotton)
            {
                itemData.getTime = prizeItem.getTime;
            }
            else
            {
                itemData.getTime = DateTime.MinValue;
            }

            // Only deadline type 1 has a deadline; any other type gets MinValue, which the expiry
            // checks treat as no deadline.
            if (prizeItem.deadlineType == 1)
            {
                itemData.getDeadline = prizeItem.deadline;
            }
            else
            {
                itemData.getDeadline = DateTime.MinValue;
            }

            // Storing first also puts money or gold items on the automatic-claim queue when the
            // mode asks for it.
            this.SetExchangeItemData(itemData);

            // Exactly one page is chosen: claimed first, then overdue, then not-yet unless the
            // item is claimed automatically.
            if (prizeItem.hasGotton)
            {
                this.financeModel.SetAlreadyItemData(itemData.indexNo);
                int queueIdx = this.financeModel.GetItemQueueIndex(PageType.ALREADY, itemData.indexNo);
                if (-1 != queueIdx)
                {
                    // Pages are 1-based: with integer division, queue indices 0 to PAGE_ITEM_MAX-1
                    // fall on page 1.
                    this.AddItemEvent(PageType.ALREADY, 1 + queueIdx / FinanceProtocol.PAGE_ITEM_MAX);
                }
            }
            else if (this.m_serverTime > itemData.getDeadline && prizeItem.deadlineType == 1)
            {
                this.financeModel.SetOverdueItemData(itemData.indexNo);
                int queueIdx = this.financeModel.GetItemQueueIndex(PageType.OVERDUE, itemData.indexNo);
                if (-1 != queueIdx)
                {
                    // Here the page size is written as 7: queue index 9 gives 1 + 9/7, page 2.
                    this.AddItemEvent(PageType.OVERDUE, 1 + queueIdx / 7);
                }
            }
            else
            {
                PrizeCode itemDataPrize = new PrizeCode(itemData.itemName);
                bool needAutoGet = false;

                // Diamonds and vitems never qualify here, so when unclaimed and unexpired they
                // always land on the NOT_YET page.
                if (AutoGetFlag.ICOIN == this.m_autoGetMode || AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
                {
                    if (itemDataPrize.isMoney)
                    {
                        needAutoGet = true;
                    }
                }

                if (AutoGetFlag.GOLD == this.m_autoGetMode || AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
                {
                    if (itemDataPrize.isGold)
                    {
                        needAutoGet = true;
                    }
                }

                // Automatic items are kept off the NOT_YET page, which is why a successful
                // automatic claim only adds to ALREADY.
                if (!needAutoGet)
                {
                    this.financeModel.SetNotYetItemData(itemData.indexNo);
                    this.m_haveNotYetItem = true;
                    int queueIdx = this.financeModel.GetItemQueueIndex(PageType.NOT_YET, itemData.indexNo);

                    if (-1 != queueIdx)
                    {
                        this.AddItemEvent(PageType.NOT_YET, 1 + queueIdx / FinanceProtocol.PAGE_ITEM_MAX);
                    }
                }
            }
        }

        private void OnAttainTotalIcoin(Command command)
        {
            // Only the coin figures are replaced; the gold figures keep their earlier values.
            AttainIcoin attainIcoin = command.ReadObject<AttainIcoin>();
            this.m_playerGetData.countIcoin = attainIcoin.count;
            this.m_playerGetData.totalIcoin = attainIcoin.totalIcoin;
            // The totals wait here until NOTIFY_SYNC_MONEY_OK says the money has been applied.
            this.m_isMoneyChangeNotified = true;
        }

        private void OnAttainTotalMoney(Command command)
        {
            AttainMoney attainMoney = command.ReadObject<AttainMoney>();
            this.m_playerGetData.countIcoin = attainMoney.countIcoin;
            this.m_playerGetData.totalIcoin = attainMoney.totalIcoin;
            this.m_playerGetData.countGold = attainMoney.countGold;
            this.m_playerGetData.totalGold = attainMoney.totalGold;
            this.m_isMoneyChangeNotified = true;
        }

        private void OnGetPrizeResult(Command command)
        {
            var getPrizeItemResult = command.ReadObject<GetPrizeItemResult>();

            ExchangeRequestResult requestResult = new ExchangeRequestResult();

            // Result slots map one to one onto the seven request slots.
            for (uint i = 0; i < 7; ++i)
            {
                requestResult.index[i] = getPrizeItemResult.itemList[i].prizeId;
                requestResult.result[i] = getPrizeItemResult.itemList[i].getResult;
            }

            // m_money is the balance read when GET_ITEM was sent, shown on the receipt as the
            // player's coins.
            this.ProcessRequestResult(requestResult, this.m_money);

            this.m_money = 0;
        }

        private void OnNotifySyncMoney()
        {
            // A sync notice without a preceding ATTAIN_TOTAL command is ignored.
            if (!m_isMoneyChangeNotified)
            {
                return;
            }

            if (0 < this.m_playerGetData.countIcoin)
            {
                // Subtracting the credited total gives the balance before this credit: with money
                // 1500 and totalIcoin 300, playerIcoin becomes 1200.
                this.m_playerGetData.playerIcoin = m_userClient.money - this.m_playerGetData.totalIcoin;
                // The ack goes out only when coins were counted, and carries the total.
                Command command = new Command((byte)FinanceUserToServiceCommandType.GET_ICOIN_RESULT_ACK, this.m_playerGetData.totalIcoin);
                this.m_serviceClient.SendCommand(command);
            }

            // If first data is not finished, ShowReceiptResult returns early and the RECEIVE mark
            // waits for OnUserPrizes or OnReceiveVitemData to show it.
            m_clientSendReqType = ClientSendRequest.RECEIVE;
            ShowReceiptResult();
            m_isMoneyChangeNotified = false;
        }

        #endregion

        public void MainProcess()
        {
            // Nothing runs while the platform reports the service disabled; the listener
            // announcement waits too.
            if (!this.IsServiceEnabled())
            {
                return;
            }
            if (!this.m_isReady)
            {
                // The first enabled tick only announces readiness; item checks start on the next
                // tick.
                this.SendListenerReady();
                return;
            }
            else
            {
                // Each later tick raises either HaveNotYetItemEvent or NoNotYetItemEvent.
                this.CheckHaveNotYetItem();
            }
        }

        /// <summary> 手動或金幣自動領取模式（玩家看得到或取得答案後）透過此方法通知Service已準備好（告訴Service不要再發check had not yet item） </summary>
        private void SendListenerReady()
        {
            // Modes that include gold send the flag along; ICOIN and other modes send the plain
            // notice.
            if (AutoGetFlag.GOLD == this.m_autoGetMode || AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
            {
                Command command = new Command(
                    (byte)FinanceUserToServiceCommandType.LISTENER_READY_MODE,
                    this.m_autoGetMode
                );
                this.m_serviceClient.SendCommand(command);
            }
            else
            {
                Command command = new Command((byte)FinanceUserToServiceCommandType.LISTENER_READY);
                this.m_serviceClient.SendCommand(command);
            }
            // Set without waiting for a reply, so the announcement goes out once per instance.
            this.m_isReady = true;
        }

        private void CheckHaveNotYetItem()
        {
            // May send a request first; the event then reflects m_haveNotYetItem as it stands
            // afterwards.
            this.GetHaveNotYetItem();
            if (this.m_haveNotYetItem)
            {
                this.HaveNotYetItemEvent();
            }
            else
            {
                this.NoNotYetItemEvent();
            }
        }

        private bool IsServiceEnabled()
        {
            return this.m_userClient.IsServiceEnabled(Types.ServiceType.FINANCE);
        }

        /// <summary> 手動領取 </summary>
        /// <param name="items">	要領取的項目（index）	</param>
        public void ClickRetrieveItems(int[] items)
        {
            // Packs the player's choice into m_selectedItemNumber and resets DataMap slots to the
            // raw choice before sending.
            this.GetSelItemNumber(items);
            this.SendReqPacket(SendRequestType.GET_ITEM, this.m_selectedItemNumber);
            // Cleared after sending so the result takes the multi-item branch of
            // ProcessRequestResult, even if an automatic claim was pending.
            this.m_isClientSendRequestInitiatively = false;
            this.m_isRequestSendByPlayer = true;
        }

        /// <summary> 刪除 </summary>
        /// <param name="items">	要刪除的項目（index）	</param>
        public void ClickDeleteItems(int[] items)
        {
            this.GetSelItemNumber(items);
            // Deleting waits for no result: no timer starts and the local pages change at once.
            this.SendReqPacket(SendRequestType.DELETE_ITEM, this.m_selectedItemNumber);
        }

        /// <summary>
        /// The map entry is written before the early returns, so claimed and expired items are
        /// still stored. This expiry check uses the server time, as the page sorting does, so an
        /// item skipped there as automatic is the same one queued here.
        /// </summary>
        private void SetExchangeItemData(ExchangeItemData itemData)
        {
            this.financeModel.itemDataMap[itemData.indexNo] = itemData;
            if (DateTime.MinValue != itemData.getTime)
            {
                return;
            }
            if (itemData.getDeadline < this.m_serverTime && DateTime.MinValue != itemData.getDeadline)
            {
                return;
            }


            // Claimed and expired items returned above, so only open money or gold items reach the
            // queue.
            PrizeCode itemDataPrize = new PrizeCode(itemData.itemName);
            if (AutoGetFlag.ICOIN == this.m_autoGetMode || AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
            {
                if (itemDataPrize.isMoney)
                {
                    // Appended at the back, so items are claimed in the order they were filed.
                    this.SetNotYetICoinItemData(InsertType.BACK, itemData.indexNo);
                }
            }

            if (AutoGetFlag.GOLD == this.m_autoGetMode || AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
            {
                if (itemDataPrize.isGold)
                {
                    this.SetNotYetICoinItemData(InsertType.BACK, itemData.indexNo);
                }
            }
        }

        private void SetNotYetICoinItemData(InsertType insertType, uint indexNo)
        {
            // FRONT makes the id the next automatic claim.
            if (InsertType.FRONT == insertType)
            {
                this.m_notYetIcoinItems.Insert(0, indexNo);
            }
            else
            {
                this.m_notYetIcoinItems.Add(indexNo);
            }
        }

        private void GetSelItemNumber(int[] selItems)
        {
            uint gotItemIndex = 0;
            uint gotItemCount = 0;

            // selItems needs at least 7 entries. Example: {0,12,0,15,0,0,0} gives
            // m_selectedItemNumber {12,15,0,0,0,0,0}, while DataMap keeps 12 in slot 1 and 15 in
            // slot 3; writing at the count never overwrites an unread slot because the count never
            // exceeds the loop index.
            for (; gotItemIndex < 7; ++gotItemIndex)
            {
                this.m_selectedItemNumber[gotItemIndex] = 0;

                if (selItems[gotItemIndex] != 0)
                {
                    this.m_selectedItemNumber[gotItemCount] = (uint)selItems[gotItemIndex];
                    ++gotItemCount;
                }
                this.financeModel.DataMap[gotItemIndex] = new GetData();
                this.financeModel.DataMap[gotItemIndex].indexNo = (uint)selItems[gotItemIndex];
            }
        }

        private void DeleteNotYetICoinItemIndex(int number)
        {
            var len = this.m_notYetIcoinItems.Count;
            // Only the first match is removed; the int is compared with uint entries after both
            // widen to long, so a negative number never matches.
            for (int i = 0; i < len; ++i)
            {
                if (number == this.m_notYetIcoinItems[i])
                {
                    this.m_notYetIcoinItems.RemoveAt(i);
                    break;
                }
            }
        }

        private void ProcessRequestResult(ExchangeRequestResult requestResult, int icoin)
        {
            int vitemCount = 0;
            int goldCount = 0;
            int goldTotal = 0;
            int icoinCount = 0;
            int icoinTotal = 0;
            int errorCount = 0;
            int itemCount = 0;

            int icoinQuantity = icoin;
            ExchangeItemData itemData;

            // Automatic claims put one id in slot 0 and zeros elsewhere, so only slot 0 of the
            // result is read.
            if (this.m_isClientSendRequestInitiatively && false == m_isRequestSendByPlayer)
            {
                for (uint gotItemIndex = 0; gotItemIndex < 7; gotItemIndex++)
                {
                    // Slots are cleared so the receipt lists no per-item rows.
                    this.financeModel.DataMap[gotItemIndex] = new GetData();
                }

                // On failure the item stays at the head of the queue, and later ticks retry it
                // until ALIKE_REQUEST_MAX drops it.
                if ((byte)(RequestResultType.SUCCESS) != (byte)(requestResult.result[0]))
                {
                    this.ShowReceiptIntuitively(false);
                    this.m_isClientSendRequestInitiatively = false;
                    return;
                }

                itemData = this.financeModel.itemDataMap[this.m_selectedItemNumber[0]];
                // Claim time uses the local clock, not the server time.
                itemData.getTime = DateTime.Now;
                // The item moves to ALREADY only; automatic items were never on the NOT_YET page.
                this.financeModel.SetAlreadyItemData(this.m_selectedItemNumber[0]);
                this.DeleteNotYetICoinItemIndex((int)this.m_selectedItemNumber[0]);

                int queueIdx = this.financeModel.GetItemQueueIndex(PageType.ALREADY, this.m_selectedItemNumber[0]);
                if (-1 != queueIdx)
                {
                    this.AddItemEvent(PageType.ALREADY, 1 + queueIdx / FinanceProtocol.PAGE_ITEM_MAX);
                }

                icoinTotal = (int)itemData.itemAmount;
                PrizeCode itemPrize = new PrizeCode(itemData.itemName);

                // 金幣模式，就送金幣，不送ｉ幣
                if (AutoGetFlag.GOLD == this.m_autoGetMode)
                {
                    // In GOLD mode only gold is queued, so a gold receipt with the amount is the
                    // only outcome.
                    if (itemPrize.isGold)
                    {
                        this.SendShowReceiptEventToView(0, 1, (int)itemData.itemAmount, 0, 0, icoinQuantity, 0, this.financeModel.DataMap);
                    }
                }
                // ｉ幣 & 金幣模式，先送ｉ幣，再送金幣
                else if (AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
                {
                    if (itemPrize.isGold)
                    {
                        this.SendShowReceiptEventToView(0, 1, (int)itemData.itemAmount, 0, 0, icoinQuantity, 0, this.financeModel.DataMap);
                    }
                    // Coins get an ack with the amount to the service before the receipt.
                    if (itemPrize.isMoney)
                    {
                        Command command = new Command((byte)FinanceUserToServiceCommandType.GET_ICOIN_RESULT_ACK, itemData.itemAmount);
                        this.m_serviceClient.SendCommand(command);
                        this.SendShowReceiptEventToView(0, 0, 0, 1, (int)itemData.itemAmount, icoinQuantity, 0, this.financeModel.DataMap);
                    }
                }
                else
                {
                    // ICOIN mode and any other mode: only money items give an ack and a receipt.
                    if (itemPrize.isMoney)
                    {
                        Command command = new Command((byte)FinanceUserToServiceCommandType.GET_ICOIN_RESULT_ACK, itemData.itemAmount);
                        this.m_serviceClient.SendCommand(command);
                        this.SendShowReceiptEventToView(0, 0, 0, 1, (int)itemData.itemAmount, icoinQuantity, 0, this.financeModel.DataMap);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 7; ++i)
                {
                    // Only ids equal to what was sent in the same packed slot count; zero slots
                    // and mismatched ids add to no counter.
                    if (0 != requestResult.index[i] &&
                            requestResult.index[i] == this.m_selectedItemNumber[i])
                    {
                        // count Request Result
                        uint itemIndex = 0;
                        // DataMap keeps the unpacked positions, so the slot is found by value; if
                        // none matches, itemIndex stays 0.
                        for (uint dataIndex = 0; dataIndex < 7; dataIndex++)
                        {
                            if (this.financeModel.DataMap[dataIndex].indexNo == requestResult.index[i])
                            {
                                itemIndex = dataIndex;
                                break;
                            }
                        }

                        if ((byte)(RequestResultType.SUCCESS) != (byte)(requestResult.result[i]))
                        {
                            if (itemIndex < 7)
                            {
                                this.financeModel.DataMap[itemIndex].result = RequestResultType.ERROR;
                            }
                            ++errorCount;
                            continue;
                        }

                        // A success for an id not on the local NOT_YET page is reported as an
                        // error, and nothing moves.
                        int queueIdx = this.financeModel.GetItemQueueIndex(PageType.NOT_YET, requestResult.index[i]);
                        if (-1 == queueIdx)
                        {
                            if (itemIndex < 7)
                            {
                                this.financeModel.DataMap[itemIndex].result = RequestResultType.ERROR;
                            }
                            ++errorCount;
                            continue;
                        }
                        if (itemIndex < 7)
                        {
                            this.financeModel.DataMap[itemIndex].result = RequestResultType.SUCCESS;
                        }
                        ++itemCount;
                        itemData = this.financeModel.itemDataMap[requestResult.index[i]];
                        itemData.getTime = DateTime.Now;

                        // 是否為金錢類型
                        PrizeCode itemPrize = new PrizeCode(itemData.itemName);
                        // Example: two coin items of 100 and 50 plus one vitem give icoinCount 2,
                        // icoinTotal 150, vitemCount 1.
                        if (itemPrize.isMoney)
                        {
                            ++icoinCount;
                            icoinTotal += (int)itemData.itemAmount;
                        }
                        else if (itemPrize.isGold)
                        {
                            ++goldCount;
                            goldTotal += (int)itemData.itemAmount;
                        }
                        else
                        {
                            ++vitemCount;
                        }

                        this.financeModel.SetAlreadyItemData(requestResult.index[i]);
                        this.financeModel.DeleteQueueIndex(PageType.NOT_YET, queueIdx);

                        // When the page empties the flag clears, so the next tick raises
                        // NoNotYetItemEvent.
                        if (0 == this.financeModel.GetItemAmount(PageType.NOT_YET))
                        {
                            this.m_haveNotYetItem = false;
                        }
                    }
                }

                // 開啟介面或刪除項目， 更新畫面文字
                this.GetItemCompeleteEvent();

                // Releases the automatic claims held back during the player's request.
                this.m_isRequestSendByPlayer = false;

                Tracer.WriteVerbose("傳送領取結果資料給FLASH~開始");
                // A receipt is sent even when nothing succeeded, so the view always gets an answer
                // to the click.
                this.SendShowReceiptEventToView(vitemCount, goldCount, goldTotal, icoinCount, icoinTotal, icoinQuantity, errorCount, this.financeModel.DataMap);
            }
        }

        private void SendShowReceiptEventToView(int vitemCount, int goldCount, int goldTotal, int icoinCount, int icoinTotal,
            int playerIcoin, int errorCount, Dictionary<uint, GetData> showResult)
        {
            Bralefen.User.Finance.Receipt receipt = new Bralefen.User.Finance.Receipt();
            receipt.vitemCount = vitemCount;
            receipt.goldCount = goldCount;
            receipt.goldTotal = goldTotal;
            receipt.icoinCount = icoinCount;
            receipt.icoinTotal = icoinTotal;
            receipt.playerIcoin = playerIcoin;
            receipt.errorCount = errorCount;
            receipt.isClientSendRequestInitiatively = m_isClientSendRequestInitiatively;

            Dictionary<uint,GetData> newResult = new Dictionary<uint,GetData>();
            // Copies keys 0 up to Count-1 into new GetData objects, so keys must run contiguously
            // from 0, which the constructor and reset loops keep for 0 to 6.
            for (uint i = 0; i < showResult.Count; ++i)
            {
                GetData getItem = new GetData();
                getItem.indexNo = showResult[i].indexNo;
                getItem.result = showResult[i].result;
                newResult[i] = getItem;
            }
            receipt.dataMap = newResult;
            this.ShowReceiptEvent(receipt);

            // Every receipt ends an automatic cycle; ShowReceiptResult sets the flag just before
            // so its receipt carries true.
            m_isClientSendRequestInitiatively = false;
        }

        private void GetHaveNotYetItem()
        {
            // The first-data request takes the whole tick; timeouts and claims wait for the next
            // one.
            if (this.m_isFirstDataNeeded)
            {
                this.m_isFirstDataNeeded = false;
                SendReqPacket(SendRequestType.FIRST_DATA, null);
            }
            else
            {
                // Example: a request sent 31 seconds ago with no accepted command since reaches
                // this branch.
                if (!this.IsRequestWithinTimeout())
                {
                    Tracer.WriteWarn("Client 送出命令要求超過30秒沒收到。");
                    Tracer.WriteInfo(" m_isClientSendRequestInitiatively = " + this.m_isClientSendRequestInitiatively);
                    Tracer.WriteInfo("m_isRequestSendByPlayer = " + this.m_isRequestSendByPlayer +
                        " m_isReceiveDataFinish = " + this.m_isReceiveDataFinish);

                    this.m_isClientSendRequestInitiatively = false;
                    this.m_isRequestSendByPlayer = false;
                    this.ShowReceiptIntuitively(false);
                    // Closes the view if shown and clears the start time, so the timeout fires
                    // once per lost request.
                    SendReqPacket(SendRequestType.SEND_REQ_LOSS_REQ, null);
                    // Automatic claims stop until any accepted command sets this again in
                    // OnCommand.
                    this.m_canClientSendRequestInitiatively = false;
                }
                // 1.Client 主動送出領取要求後到領取結果送出期間，不執行主動領取
                // 2.每次要求領取完成後都判斷是否需要送出領取要求
                // 3.主動送出領取要求後，伺服器來電卻未收到回應狀況時， client重送出領取要求
                // 4.當找不到NotYet Item樹則不執行自動領取
                else if (this.m_canClientSendRequestInitiatively)
                {
                    // One automatic claim at a time, only after first data, and never while a
                    // player request waits.
                    if ((!m_isClientSendRequestInitiatively) && m_isReceiveDataFinish && (false == m_isRequestSendByPlayer))
                    {
                        if (0 != this.m_notYetIcoinItems.Count)
                        {
                            // 主動送出要求後，又收到直接領取請求時
                            uint oldSelectedItemIndex = this.m_selectedItemNumber[0];

                            // Earlier slots and DataMap rows are cleared so the request carries a
                            // single id.
                            for (uint i = 0; i < 7; i++)
                            {
                                this.m_selectedItemNumber[i] = 0;
                                this.financeModel.DataMap[i] = new GetData();
                            }

                            this.m_selectedItemNumber[0] = this.m_notYetIcoinItems[0];

                            // Repeats are counted against the id of the previous request, which
                            // may have been a player's id.
                            if (this.m_selectedItemNumber[0] == oldSelectedItemIndex)
                            {
                                ++this.m_alikeRequestCount;
                            }
                            else
                            {
                                this.m_alikeRequestCount = 1;
                            }

                            // Example: item 42 picked five times in a row reaches count 5; the
                            // sixth pick makes 6, over the limit of 5, so 42 is dropped and the
                            // next head is sent with count 1.
                            if (ALIKE_REQUEST_MAX < this.m_alikeRequestCount)
                            {
                                this.DeleteNotYetICoinItemIndex((int)this.m_selectedItemNumber[0]);
                                if (0 == this.m_notYetIcoinItems.Count)
                                {
                                    return;
                                }
                                this.m_selectedItemNumber[0] = this.m_notYetIcoinItems[0];
                                this.m_alikeRequestCount = 1;
                            }

                            // DataMap slot 0 gets the id so the receipt row lines up with the
                            // request.
                            this.financeModel.DataMap[0].indexNo = this.m_selectedItemNumber[0];
                            Tracer.WriteVerbose("Client 主動送出領取要求 項目：" + this.m_selectedItemNumber[0]);
                            SendReqPacket(SendRequestType.GET_ITEM, this.m_selectedItemNumber);
                            // Marked pending; no new automatic claim is sent until the result, a
                            // receipt or a timeout clears it.
                            this.m_isClientSendRequestInitiatively = true;
                            this.ShowReceiptIntuitively(true);
                        }
                    }
                }
            }
        }

        private void SetReceiveDataFinish()
        {
            // Runs once per instance; later calls change nothing.
            if (false == this.m_isReceiveDataFinish)
            {
                this.m_isReceiveDataFinish = true;
                this.FirstDataReadyEvent();
                this.financeModel.isFirstDataReady = true;
                Tracer.WriteVerbose("領取專區最初資料傳送結束");
            }
        }

        private void SendReqPacket(SendRequestType type, uint[] selectItems)
        {
            switch (type)
            {
                case SendRequestType.SERVER_TIME:
                    {
                        // 伺服器時間只需要取得一次
                        if (DateTime.MinValue != this.m_serverTime)
                        {
                            m_sendReqStartTime = DateTime.MinValue;
                            return;
                        }

                        m_sendReqStartTime = DateTime.Now;
                        // Lets exactly one SERVER_TIME reply be recorded.
                        this.m_enableRecordServerTime = true;
                        Command command = new Command((byte)FinanceUserToServiceCommandType.QUERY_TIME);
                        this.m_serviceClient.SendCommand(command);
                        break;
                    }
                case SendRequestType.FIRST_DATA:
                    {
                        // First data is sent once per instance; later calls only clear the timer.
                        if (this.m_isDataRequested)
                        {
                            m_sendReqStartTime = DateTime.MinValue;
                            return;
                        }

                        m_sendReqStartTime = DateTime.Now;
                        this.m_isDataRequested = true;

                        // The stored kind goes out with this request and is replaced by NO_ITEM.
                        HasNotGottenPrizeItemType hasType = m_hasNotYetItemType;
                        m_hasNotYetItemType = HasNotGottenPrizeItemType.NO_ITEM; /* sending request until once, and then resetting hasType value */

                        Command command = new Command((byte)FinanceUserToServiceCommandType.QUERY_PRIZES, (byte)hasType);
                        this.m_serviceClient.SendCommand(command);
                        break;
                    }
                case SendRequestType.GET_ITEM:
                    {
                        // A null selection sends nothing and clears the timer.
                        if (null == selectItems)
                        {
                            m_sendReqStartTime = DateTime.MinValue;
                            return;
                        }

                        m_sendReqStartTime = DateTime.Now;

                        // Opening the view may also start the server-time query if the time is
                        // still unknown.
                        if (false == isShowUserInterface)
                        {
                            ShowUserInterface();
                            this.OpenViewEvent();
                        }

                        // Kept for the receipt built when GET_PRIZEITEMS_RESULT arrives.
                        this.m_money = this.m_userClient.money;

                        ReqPrizeIds request = new ReqPrizeIds();
                        // selectItems must hold at least 7 ids; each is copied into the request.
                        for (uint i = 0; i < 7; ++i)
                        {
                            request.prizeIdList[i] = selectItems[i];
                        }

                        Command command = new Command((byte)FinanceUserToServiceCommandType.REQUEST_GET_PRIZEITEMS, request);
                        this.m_serviceClient.SendCommand(command);
                        break;
                    }
                case SendRequestType.DELETE_ITEM:
                    {
                        if (null == selectItems)
                        {
                            m_sendReqStartTime = DateTime.MinValue;
                            return;
                        }
                        ReqPrizeIds request = new ReqPrizeIds();

                        // Matching ids are removed from the ALREADY page before the server is
                        // told; ids not on that page are still sent.
                        for (uint i = 0; i < 7; ++i)
                        {
                            request.prizeIdList[i] = selectItems[i];
                            int queueIdx = this.financeModel.GetItemQueueIndex(PageType.ALREADY, selectItems[i]);
                            if (-1 != queueIdx)
                            {
                                this.financeModel.DeleteQueueIndex(PageType.ALREADY, queueIdx);
                            }
                        }

                        this.RemoveItemCompeleteEvent();

                        Command command = new Command((byte)FinanceUserToServiceCommandType.REMOVE_PRIZES, request);
                        this.m_serviceClient.SendCommand(command);
                        break;
                    }
                case SendRequestType.SEND_REQ_LOSS_REQ:
                    {
                        // The timeout events go only to a shown view; the timer is cleared either
                        // way.
                        if (this.isShowUserInterface)
                        {
                            this.ListenerTimeOutEvent();
                            this.CloseViewEvent();
                        }
                        m_sendReqStartTime = DateTime.MinValue;
                        break;
                    }
                case SendRequestType.NEED_REQ_FIRST_DATA:
                    {
                        // Opening the view fetches the server time if needed, which continues into
                        // the prize query.
                        this.ShowUserInterface();
                        this.OpenViewEvent();
                        this.m_clientSendReqType = ClientSendRequest.GET;
                        break;
                    }
                // These types do nothing here.
                case SendRequestType.LOCK:
                case SendRequestType.REMOVE_LOCK:
                case SendRequestType.WAIT_RESULT:
                default:
                    {
                        break;
                    }
            }
        }

        private void ShowReceiptResult()
        {
            // Needs both a pending money sync and finished first data; whichever comes second
            // shows the receipt.
            if (ClientSendRequest.RECEIVE != m_clientSendReqType || !m_isReceiveDataFinish)
            {
                return;
            }
            // Cleared first so the receipt shows once; DataMap rows are emptied because sync
            // receipts list no items.
            this.m_clientSendReqType = ClientSendRequest.NULL;
            for (uint i = 0; i < 7; ++i)
            {
                this.financeModel.DataMap[i] = new GetData();
            }
            // Each mode reports only its own kinds; when none was counted the automatic flag
            // clears and no receipt is sent, and a mode with no branch here shows nothing.
            if (AutoGetFlag.ICOIN_AND_GOLD == this.m_autoGetMode)
            {
                if (0 < this.m_playerGetData.countGold || 0 < this.m_playerGetData.countIcoin)
                {
                    this.m_isClientSendRequestInitiatively = true;
                    this.SendShowReceiptEventToView(0, this.m_playerGetData.countGold, this.m_playerGetData.totalGold, this.m_playerGetData.countIcoin, this.m_playerGetData.totalIcoin, this.m_playerGetData.playerIcoin, 0, this.financeModel.DataMap);
                }
                else
                {
                    this.m_isClientSendRequestInitiatively = false;
                }
            }
            else if (AutoGetFlag.GOLD == this.m_autoGetMode)
            {
                if (0 < this.m_playerGetData.countGold)
                {
                    this.m_isClientSendRequestInitiatively = true;
                    this.SendShowReceiptEventToView(0, this.m_playerGetData.countGold, this.m_playerGetData.totalGold, 0, 0, this.m_playerGetData.playerIcoin, 0, this.financeModel.DataMap);
                }
                else
                {
                    this.m_isClientSendRequestInitiatively = false;
                }
            }
            else if (AutoGetFlag.ICOIN == this.m_autoGetMode)
            {
                if (0 < this.m_playerGetData.countIcoin)
                {
                    this.m_isClientSendRequestInitiatively = true;
                    this.SendShowReceiptEventToView(0, 0, 0, this.m_playerGetData.countIcoin, this.m_playerGetData.totalIcoin, this.m_playerGetData.playerIcoin, 0, this.financeModel.DataMap);
                }
                else
                {
                    this.m_isClientSendRequestInitiatively = false;
                }
            }
        }

        /// <summary>
        /// 判斷送出要求至伺服器後時間差有沒有超過30秒
        /// </summary>
        /// <returns></returns>
        private bool IsRequestWithinTimeout()
        {
            if (DateTime.MinValue != this.m_sendReqStartTime)  // 請求時間非預設值表示請求開始了
            {
                long ticksSub = DateTime.Now.Ticks - this.m_sendReqStartTime.Ticks;  //取當前時間，減去開始時間
                // Example: a start 31.5 seconds ago gives TotalSeconds 31.5, at least 30, so the
                // method returns false; DateTime.Now is the local clock, so changing it shifts
                // this check.
                TimeSpan reqTime = new TimeSpan(ticksSub);
                if (SEND_REQUEST_TIMEOUT <= reqTime.TotalSeconds)  //如果超過30秒，就認定沒收到來自Server的回應
                {
                    return false;
                }
            }
            return true;
        }

        private bool isShowUserInterface
        {
            // Asks the view through the event on every read; see AskIfShowViewEvent for the
            // default answer.
            get { return this.AskIfShowViewEvent(); }
        }

        private void OnReceiveVitemData()
        {
            // With nothing pending the ready event is still raised.
            if (this.m_prizesItemList.Count == 0)
            {
                this.VitemDataReadyEvent();
                return;
            }

            bool scanDone = false;
            int lastIndex = 0;

            // Each resolved item is removed and the scan resumes at the same index. Example: [A
            // unresolved, B, C resolved] skips A, re-files B, restarts at index 1 where C now
            // sits, re-files it, and ends with [A] left for a later event.
            do
            {
                scanDone = true;
                for (int i = lastIndex; i < this.m_prizesItemList.Count; i++)
                {
                    var item = this.m_prizesItemList[i];
                    PrizeCode prize = new PrizeCode(item.prizeItemIndex);
                    VitemAttribute attribute = null;
                    if (inventoryModel != null)
                    {
                        attribute = inventoryModel.FindVitemAttribute(prize.vitemId);
                    }

                    if (attribute != null)
                    {
                        DoAssingUserPrizes(item, attribute.name);
                        this.m_prizesItemList.RemoveAt(i);
                        scanDone = false;
                        break;
                    }
                    ++lastIndex;
                }
            } while (scanDone == false);

            this.VitemDataReadyEvent();
            // Re-filing may complete the data a money sync was waiting for, so the receipt check
            // runs again.
            ShowReceiptResult();
        }

        public void ShowUserInterface()
        {
            // Overdue checks need the server time, so without it the time is requested instead.
            if (DateTime.MinValue != this.m_serverTime)
            {
                // Runs only after first data is complete; if the NOT_YET page is then empty, the
                // flag clears and nothing more happens.
                if (this.m_isReceiveDataFinish)
                {
                    this.financeModel.CheckNotyetIsOverdue();

                    if (0 == this.financeModel.GetItemAmount(PageType.NOT_YET))
                    {
                        this.m_haveNotYetItem = false;
                        return;
                    }
                }
            }
            else
            {
                // The server-time reply triggers FIRST_DATA, so this call also starts the prize
                // query.
                SendReqPacket(SendRequestType.SERVER_TIME, null);
            }
        }

        public delegate void FinanceClientEventHandler();
        /// <summary> 顯示領取結果視窗的Handler </summary>
        public delegate void ShowReceiptEventHandler(Receipt receipt);
        /// <summary> 顯示自動領取動畫的Handler（鋼蛋解答中動畫） </summary>
        public delegate void ShowReceiptIntuitivelyHandler(bool isShow);
        /// <summary>
        /// Answers whether the view is on screen; used to decide opening on GET_ITEM and closing on
        /// timeout.
        /// </summary>
        public delegate bool AskIfShowViewHandler();
        public delegate void UpdateEventHandler(PageType pageType, int pageNumber);
    }
}
