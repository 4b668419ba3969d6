/*
 * Keeps a client-side copy of a user's treasure chests, chest keys, storage grid size and market
 * trading list, and keeps it in step with the finance service through commands. The public Request
 * methods send commands through the service client created in the constructor. Every reply arrives
 * at OnCommand, which routes treasure-chest replies through a switch to one handler per reply
 * type. Those handlers update the three chest areas (main, temporary, expired), the per-kind key
 * counts and the trading map, then raise the events that Initial wires to an
 * ITreasureChestHandler. A server-time reply stores the clock offset that CheckIfChestsExpired
 * uses to move chests past their end time into the expired area.
 */
using System;
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Finance;
using Solrotix;

namespace Bralefen.User.TreasureChest {
    public class TreasureChestModel
    {
        public delegate void ResponseEvent(TreasureChestResponse chestResponse);
        public delegate void UpdateEvent(TreasureChestUpdate chestUpdate);
        /// <summary>
        /// Created by the constructor with OnCommand as its callback. Every outgoing command goes
        /// through it, and OnReceiveTreasureChestSellAck reads the seller nickname from its user
        /// profile.
        /// </summary>
        private IServiceClientForUser m_serviceClient;

        // Response Event
        public event ResponseEvent OnChestDeleted;
        public event ResponseEvent OnChestMoved;
        public event ResponseEvent OnChestBought;
        public event ResponseEvent OnChestOpened;
        public event ResponseEvent OnChestSold;
        public event ResponseEvent OnChestSoldCancel;

        // Update Event
        public event UpdateEvent OnChestNewed;
        public event UpdateEvent OnChestExpired;
        public event UpdateEvent OnChestBeBought;
        public event UpdateEvent OnKeyNewed;
        public event UpdateEvent OnGridUpdated;
        public event UpdateEvent OnChestUpdated;
        public event UpdateEvent OnKeyUpdated;
        public event UpdateEvent OnTradingUpdated;

        // Model
        private MaxGrid m_maxGrid = new MaxGrid();
        /// <summary>
        /// The main area holds unexpired chests marked isUsed. The temporary area holds unexpired
        /// chests that are not used. The expired area holds chests the server reports as expired,
        /// plus those CheckIfChestsExpired moves there.
        /// </summary>
        private Chests m_chests = new Chests();
        private Chests m_chestsTemporary = new Chests();
        private Chests m_chestsExpired = new Chests();
        /// <summary>
        /// One count per TreasureChestKind from NONE up to but excluding MAX, filled with zeros by
        /// the constructor. It is indexed by casting a key kind or chest kind to int.
        /// </summary>
        private List<uint> m_keys = new List<uint>();
        private Dictionary<uint, Trading> m_tradingMap = new Dictionary<uint, Trading>();    // hash map for performance
        private List<Trading> m_tradingList = new List<Trading>();                           // normal list for return
        /// <summary>
        /// Dirty flag for m_tradingMap. It is set whenever the map changes, so the tradingList
        /// getter rebuilds m_tradingList on its next read.
        /// </summary>
        private bool m_updateTradingList = false;
        /// <summary>
        /// Kind of the most recent trading-list request. It stays MAX until the first request, so
        /// before then sell acks add no local trading entry. List replies for any other kind are
        /// dropped.
        /// </summary>
        private TreasureChestKind m_requestTradingListChestKind = TreasureChestKind.MAX;

        // Flags
        private uint m_requestingFlag = 0;
        /// <summary>
        /// TreasureModelFlag bits set once a reply of that kind has been fully processed.
        /// CheckIfChestsExpired needs the SERVER_TIME bit, and the CHESTS and KEYS bits decide
        /// whether per-item "new" events fire.
        /// </summary>
        private uint m_receivingOverFlag = 0;

        // Receiver
        private SequenceCommandReceiver<TreasureChest, EmptyType> m_chestsReceiver = new SequenceCommandReceiver<TreasureChest, EmptyType>();
        private SequenceCommandReceiver<Trading, TreasureChestKind> m_tradingListReceiver = new SequenceCommandReceiver<Trading, TreasureChestKind>();
        private SequenceCommandReceiver<ExpiredTradingInfo, EmptyType> m_expiredTradingReceiver = new SequenceCommandReceiver<ExpiredTradingInfo, EmptyType>();

        // Time
        private bool m_requestServerTime = false;
        private DateTime m_serverTime = DateTime.MinValue;
        /// <summary>
        /// Local clock minus server clock, taken when the time reply is handled. Subtracting it
        /// from DateTime.Now estimates the current server time.
        /// </summary>
        private TimeSpan m_diffTime = new TimeSpan(0);

        public TreasureChestModel (IUserClient userClient) {
            // Replies from the finance service come back through OnCommand, which is registered
            // here.
            m_serviceClient = userClient.CreateServiceClient (ServiceType.FINANCE, OnCommand);
            // 初始化key map
            for (TreasureChestKind kind = TreasureChestKind.NONE; kind < TreasureChestKind.MAX; kind++) {
                m_keys.Add (0);
            }
        }

        /// <summary>
        /// Subscribes each of the handler's methods to the matching event. Calling this twice with
        /// the same handler subscribes it twice, so every event then reaches it twice.
        /// </summary>
        public void Initial(ITreasureChestHandler handle) {
            OnChestDeleted += handle.OnChestDeleted;
            OnChestMoved += handle.OnChestMoved;
            OnChestBought += handle.OnChestBought;
            OnChestOpened += handle.OnChestOpened;
            OnChestSold += handle.OnChestSold;
            OnChestSoldCancel += handle.OnChestSoldCancel;
            OnChestNewed += handle.OnChestNewed;
            OnChestExpired += handle.OnChestExpired;
            OnChestBeBought += handle.OnChestBeBought;
            OnKeyNewed += handle.OnKeyNewed;
            OnGridUpdated += handle.OnGridUpdated;
            OnChestUpdated += handle.OnChestUpdated;
            OnKeyUpdated += handle.OnKeyUpdated;
            OnTradingUpdated += handle.OnTradingUpdated;
        }

        public void RequestServerTime () {
            // Sends only when Forbid returns true for the SERVER_TIME bit. It then sets that bit
            // and marks a time reply as expected.
            if (!MatchFlagsHelper.Forbid (m_requestingFlag, TreasureModelFlag.SERVER_TIME)) {
                return;
            }
            m_requestingFlag |= (uint)TreasureModelFlag.SERVER_TIME;
            m_requestServerTime = true;
            SendCommand (FinanceUserToServiceCommandType.QUERY_TIME);
        }

        /// <summary>
        /// Same guard pattern as RequestServerTime, on the MAX_GRID bit. The reply overwrites the
        /// grid size in OnReceiveMaxGrid.
        /// </summary>
        public void RequestMaxGrid () {
            if (!MatchFlagsHelper.Forbid (m_requestingFlag, TreasureModelFlag.MAX_GRID)) {
                return;
            }
            m_requestingFlag |= (uint)TreasureModelFlag.MAX_GRID;
            SendCommand (FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_MAX_GRID);
        }

        /// <summary>
        /// Guarded by the CHESTS bit. The reply may arrive over several commands, which
        /// m_chestsReceiver collects.
        /// </summary>
        public void RequestChests () {
            if (!MatchFlagsHelper.Forbid (m_requestingFlag, TreasureModelFlag.CHESTS)) {
                return;
            }
            m_requestingFlag |= (uint)TreasureModelFlag.CHESTS;

            SendCommand (FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_CHESTES);
        }

        /// <summary>
        /// Guarded by the KEYS bit. The reply is handled by OnReceiveKeys, which adds the amounts
        /// to the stored counts.
        /// </summary>
        public void RequestKeys () {
            if (!MatchFlagsHelper.Forbid (m_requestingFlag, TreasureModelFlag.KEYS)) {
                return;
            }
            m_requestingFlag |= (uint)TreasureModelFlag.KEYS;

            SendCommand (FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_KEYS);
        }

        /// <summary>
        /// The kind is remembered for two reasons: OnReceiveTradingList drops replies for a
        /// different kind, and sell acks use it to decide whether a locally sold chest belongs in
        /// the list. The kind also travels in the command as a byte.
        /// </summary>
        public void RequestTradingList (TreasureChestKind kind) {
            if (!MatchFlagsHelper.Forbid (m_requestingFlag, TreasureModelFlag.TRADING_LIST)) {
                return;
            }
            m_requestingFlag |= (uint)TreasureModelFlag.TRADING_LIST;
            m_requestTradingListChestKind = kind;

            SendCommandWithChestKind (FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_TRADING_LIST, kind);
        }

        /// <summary>
        /// The chest operation requests have no guard flag, so each call sends a command. Their
        /// results arrive as the matching acknowledgement replies handled below.
        /// </summary>
        public void RequestOpenChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_OPEN_CHEST, chestIndex);
        }

        public void RequestMoveChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_MOVE_CHEST, chestIndex);
        }

        public void RequestDeleteChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_DELETE_CHEST, chestIndex);
        }

        public void RequestBuyChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_BUY_CHEST, chestIndex);
        }

        public void RequestSellChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_SELL_CHEST, chestIndex);
        }

        public void RequestCancelSellChest(uint chestIndex) {
            SendCommandWithChestIndex (FinanceUserToServiceCommandType.TREASURE_CHEST_CANCEL_SELL_CHEST, chestIndex);
        }

        /// <summary>
        /// Each area getter returns whatever Chests.Get returns for that area.
        /// </summary>
        public List<TreasureChest> chests {
            get {
                return m_chests.Get();
            }
        }

        public List<TreasureChest> chestsTemporary {
            get {
                return m_chestsTemporary.Get();
            }
        }

        public List<TreasureChest> chestsExpired {
            get {
                return m_chestsExpired.Get();
            }
        }

        /// <summary>
        /// Grid size from the last MAX_GRID reply, plus any grid-added notices received since.
        /// </summary>
        public uint maxGrid
        {
            get {
                return m_maxGrid.amount;
            }
        }

        /// <summary>
        /// Returns the model's own list, so callers see later key changes, and any change a caller
        /// makes alters the model's counts.
        /// </summary>
        public List<uint> keys {
            get {
                return m_keys;
            }
        }

        /// <summary>
        /// Rebuilds from m_tradingMap only when the dirty flag is set, in dictionary enumeration
        /// order. Between changes, repeated reads return the same list instance.
        /// </summary>
        public List<Trading> tradingList {
            get {
                if (m_updateTradingList) {
                    m_tradingList = new List<Trading>();
                    foreach (KeyValuePair<uint, Trading> kvp in m_tradingMap) {
                        m_tradingList.Add(kvp.Value);
                    }
                    m_updateTradingList = false;
                }
                return m_tradingList;
            }
        }

        /// <summary>
        /// Does nothing until a server-time reply has been handled. Example: if the local clock
        /// read 10:05 when the server reported 10:00, m_diffTime is five minutes. At local 11:05,
        /// now is 11:00, and any chest whose endTime is before 11:00 moves to the expired area.
        /// </summary>
        public void CheckIfChestsExpired() {
            if(!MatchFlagsHelper.Match(m_receivingOverFlag, TreasureModelFlag.SERVER_TIME)) {
                return;
            }
            DateTime now = DateTime.Now - m_diffTime;

            // 檢查Chest區
            List<TreasureChest> removedChests = new List<TreasureChest>();
            // Matches are collected first and removed only after the loop, so nothing is removed
            // while Get() is being enumerated. The same list is cleared and reused for the
            // temporary area.
            foreach(TreasureChest chest in m_chests.Get()) {
                if (now > chest.endTime) {
                    m_chestsExpired.UnshiftChest(chest);
                    removedChests.Add(chest);
                }
            }
            foreach(TreasureChest chest in removedChests) {
                m_chests.RemoveChest(chest);
            }
            removedChests.Clear();

            // 檢查暫放區
            foreach (TreasureChest chest in m_chestsTemporary.Get()) {
                if (now > chest.endTime) {
                    m_chestsExpired.UnshiftChest(chest);
                    removedChests.Add(chest);
                }
            }
            foreach (TreasureChest chest in removedChests) {
                m_chestsTemporary.RemoveChest(chest);
            }
            removedChests.Clear();
        }

        // 發送請求
        private void SendCommand(FinanceUserToServiceCommandType type) {
            // A command with only the type, cast to a byte.
            Command cmd = new Command( (byte)type );
            m_serviceClient.SendCommand (cmd);
        }

        private void SendCommandWithChestKind(FinanceUserToServiceCommandType type, TreasureChestKind kind) {
            // The kind follows the type as a single byte.
            Command cmd = new Command( (byte)type, (byte)kind );
            m_serviceClient.SendCommand (cmd);
        }

        private void SendCommandWithChestIndex (FinanceUserToServiceCommandType type, uint chestIndex) {
            // The chest index follows the type as a uint.
            Command cmd = new Command( (byte)type, chestIndex );
            m_serviceClient.SendCommand (cmd);
        }

        // 處理回應
        private void OnCommand (Command command) {
            // Server time is handled on its own path. The other handled types lie between
            // TREASURE_CHEST_MIN and TREASURE_CHEST_MAX inclusive, and a type outside both is
            // ignored without any log.
            FinanceServiceToUserCommandType type = (FinanceServiceToUserCommandType)command.type;
            if (type == FinanceServiceToUserCommandType.SERVER_TIME) {
                OnReceiveServerTime(command);
                return;
            }
            if( type >= FinanceServiceToUserCommandType.TREASURE_CHEST_MIN && 
                type <= FinanceServiceToUserCommandType.TREASURE_CHEST_MAX ) {
                OnTreasureChestCommand(command);
            }
        }

        private void OnReceiveServerTime (Command command) {
            // Unrequested time replies are dropped. Clearing the flag means only one reply per
            // request is used, and setting the SERVER_TIME receiving bit unlocks
            // CheckIfChestsExpired.
            if (!m_requestServerTime) {
                return;
            }
            m_requestServerTime = false;
            m_receivingOverFlag |= (uint)TreasureModelFlag.SERVER_TIME;
            m_serverTime = command.ReadObject<DateTime> ();
            m_diffTime = DateTime.Now - m_serverTime;
        }

        private void OnTreasureChestCommand(Command command) {
            FinanceServiceToUserCommandType type = (FinanceServiceToUserCommandType)command.type;
            switch (type) {
                case FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_MAX_GRID_ACK:
                    OnReceiveMaxGrid (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_CHESTS_ACK:
                    OnReceiveChests (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_KEYS_ACK:
                    OnReceiveKeys (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_TRADING_LIST_ACK:
                    OnReceiveTradingList (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_DELETE_CHEST_ACK:
                    OnReceiveTreasureChestDeleteAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_OPEN_CHEST_ACK:
                    OnReceiveTreasureChestOpenAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_MOVE_CHEST_ACK:
                    OnReceiveTreasureChestMoveAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_BUY_CHEST_ACK:
                    OnReceiveTreasureChestBuyAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_SELL_CHEST_ACK:
                    OnReceiveTreasureChestSellAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_CANCEL_SELL_CHEST_ACK:
                    OnReceiveTreasureChestCancelSellAck (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_SOLD_NOTIFY:
                    OnReceiveChestSoldNotice (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_GRID_ADDED_NOTIFY:
                    OnReceiveGridAddedNotice (command);
                    break;
                case FinanceServiceToUserCommandType.TREASURE_CHEST_TRADING_EXPIRED_NOTIFY:
                    OnReceiveExpiredTradingNotice (command);
                    break;
                // Types inside the treasure-chest range that have no handler are only logged.
                default:
                    Tracer.WriteWarn("Unknown TreasureBox command type: " + command.type);
                    break;
            }
        }

        /// <summary>
        /// Overwrites the grid size, unlike OnReceiveGridAddedNotice, which adds to it. The update
        /// event carries no data.
        /// </summary>
        private void OnReceiveMaxGrid (Command command) {
            m_maxGrid.amount = command.ReadUint32 ();
            m_receivingOverFlag |= (uint)TreasureModelFlag.MAX_GRID;

            if (OnGridUpdated != null) {
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                OnGridUpdated (chestUpdate);
            }
        }

        /// <summary>
        /// Each chest in a complete reply is placed by two tests. Expired chests go to the expired
        /// area, unexpired used chests to the main area, and unexpired unused chests to the
        /// temporary area. An index already present in that area is updated instead of added.
        /// </summary>
        private void OnReceiveChests (Command command) {
            if (!m_chestsReceiver.Receive (command)) {
                return;
            }
            List<TreasureChest> chests = new List<TreasureChest> ();
            m_chestsReceiver.AssignTo (chests);

            foreach (TreasureChest chest in chests) {
                if (!chest.isExpired) {    // 未過期
                    if (chest.isUsed) {
                        if (!m_chests.IsExist (chest.index)) {
                            m_chests.AddChest (chest);
                            // OnChestNewed depends on the CHESTS receiving bit, which is set only
                            // after this loop. So the first complete list fills the model without
                            // per-chest events, and only later lists announce new chests.
                            if (OnChestNewed != null && MatchFlagsHelper.Match(m_receivingOverFlag, TreasureModelFlag.CHESTS)) {
                                TreasureChestUpdate chestUpdate = new TreasureChestUpdate (chest.index, (byte)chest.kind);
                                OnChestNewed (chestUpdate);
                            }
                        } else {
                            m_chests.UpdateChest (chest);
                        }
                    } else {
                        if (!m_chestsTemporary.IsExist (chest.index)) {
                            m_chestsTemporary.AddChest (chest);
                            if (OnChestNewed != null && MatchFlagsHelper.Match(m_receivingOverFlag, TreasureModelFlag.CHESTS)) {
                                TreasureChestUpdate chestUpdate = new TreasureChestUpdate (chest.index, (byte)chest.kind);
                                OnChestNewed (chestUpdate);
                            }
                        } else {
                            m_chestsTemporary.UpdateChest (chest);
                        }
                    }
                } else {               // 已過期
                    // Expired chests are stored but never raise OnChestNewed.
                    if (!m_chestsExpired.IsExist (chest.index)) {
                        m_chestsExpired.AddChest (chest);
                    } else {
                        m_chestsExpired.UpdateChest (chest);
                    }
                }
            }

            // OnChestUpdated fires after every complete list, including the first.
            m_receivingOverFlag |= (uint)TreasureModelFlag.CHESTS;
            m_chestsReceiver.Reset ();
            if (OnChestUpdated != null) {
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                OnChestUpdated (chestUpdate);
            }
        }

        /// <summary>
        /// Key amounts are added to the existing counts, not assigned. Example: a stored count of 2
        /// and a reply entry of 3 for the same kind leaves 5.
        /// </summary>
        public void OnReceiveKeys(Command command) {
            List<ChestKey> keys = command.ReadVector<ChestKey> ();

            foreach (ChestKey key in keys) {
                m_keys[(int)key.kind] += key.amount;

                // As with OnChestNewed, the per-kind event needs the KEYS receiving bit, which is
                // set after the loop, so the first key reply raises only OnKeyUpdated. The key
                // kind travels in the update's index field.
                if (OnKeyNewed != null && MatchFlagsHelper.Match(m_receivingOverFlag, TreasureModelFlag.KEYS)) {
                    TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                    chestUpdate.index = (byte)key.kind;
                    OnKeyNewed (chestUpdate);
                }
            }

            m_receivingOverFlag |= (uint)TreasureModelFlag.KEYS;
            if (OnKeyUpdated != null) {
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                OnKeyUpdated (chestUpdate);
            }
        }

        private void OnReceiveTradingList (Command command) {
            if(!m_tradingListReceiver.Receive(command)) {
                return;
            }
            // A complete reply for a kind other than the last requested one returns here. That
            // happens before Reset and before the TRADING_LIST request bit is cleared.
            TreasureChestKind chestKind = m_tradingListReceiver.GetExtends ();
            if (chestKind != m_requestTradingListChestKind) {
                return;
            }

            List<Trading> tradings = new List<Trading> ();
            m_tradingListReceiver.AssignTo (tradings);
            // The map is replaced wholesale by the new list. Dictionary.Add throws if two entries
            // share a chest index.
            m_tradingMap.Clear();
            foreach (Trading trading in tradings) {
                m_tradingMap.Add(trading.chestIndex, trading);
            }
            m_updateTradingList = true;

            m_tradingListReceiver.Reset ();
            // Clearing the bit lets RequestTradingList send again.
            m_requestingFlag &= (~(uint)TreasureModelFlag.TRADING_LIST);
            if (OnTradingUpdated != null) {
                // The update passes index 0 and the requested kind.
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate (0, (byte)m_requestTradingListChestKind);
                OnTradingUpdated (chestUpdate);
            }
        }

        /// <summary>
        /// On a nonzero result, the response carries that result and no chest is removed. On
        /// success, the chest is removed from whichever area holds it, with the expectation that it
        /// is not on trading, and the response is default-constructed.
        /// </summary>
        private void OnReceiveTreasureChestDeleteAck (Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestDeleted != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse ();
                    chestResponse.result = ack.result;
                    OnChestDeleted (chestResponse);
                }
                return;
            }
            DoDeleteTreasureChest(ack.chestIndex, false);
            if (OnChestDeleted != null) {
                TreasureChestResponse chestResponse = new TreasureChestResponse ();
                OnChestDeleted (chestResponse);
            }
        }

        /// <summary>
        /// A failure returns before the prize is read, so a prize is read after the ack only on
        /// success.
        /// </summary>
        private void OnReceiveTreasureChestOpenAck (Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestOpened != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result);
                    OnChestOpened (chestResponse);
                }
                return;
            }
            // If the chest is not in the main area, the mismatch is logged and no event is raised.
            if (!m_chests.IsExist(ack.chestIndex)) {
                Tracer.WriteError ("OnReceiveTreasureChestOpenAck : Server - Client 資料不同步, chestIndex : " + ack.chestIndex);
                return;
            }

            TreasureChest chest = m_chests.GetChest (ack.chestIndex);
            m_chests.RemoveChest (chest);
            // Opening uses one key of the chest's kind, cast from the chest kind to a key kind.
            ReduceKeyAmount((ChestKeyKind)chest.kind);

            TreasureChestPrize prize = command.ReadObject<TreasureChestPrize> ();
            if (OnChestOpened != null) {
                // The response carries the result, the prize read from the command and the chest's
                // isLightening flag.
                TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result, prize, chest.isLightening);
                OnChestOpened (chestResponse);
            }
        }

        /// <summary>
        /// A successful move takes a chest from the temporary area to the main area.
        /// </summary>
        private void OnReceiveTreasureChestMoveAck (Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestMoved != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result);
                    OnChestMoved (chestResponse);
                }
                return;
            }
            if (!m_chestsTemporary.IsExist (ack.chestIndex)) {
                Tracer.WriteError ("OnReceiveTreasureChestMoveAck : Server - Client 資料不同步, chestIndex : " + ack.chestIndex);
                return;
            }

            TreasureChest chest = m_chestsTemporary.GetChest (ack.chestIndex);
            // isUsed is set before the move so the chest matches the main-area rule that
            // OnReceiveChests applies to later lists.
            chest.isUsed = true;
            m_chestsTemporary.RemoveChest (chest);
            AddOrUpdateChest (chest);

            if (OnChestMoved != null) {
                TreasureChestResponse chestResponse = new TreasureChestResponse ();
                OnChestMoved (chestResponse);
            }
        }

        private void OnReceiveTreasureChestBuyAck (Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestBought != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result);
                    OnChestBought (chestResponse);
                }
                return;
            }
            // An existing local copy is only logged. The chest read from the command then joins
            // the main area or replaces the copy there.
            TreasureChest findedChest = FindChest (ack.chestIndex);
            if (findedChest != null) {
                Tracer.WriteWarn ("[OnReceiveTreasureChestBuyAck] chest " + ack.chestIndex + " existed!");
            }

            TreasureChest chest = command.ReadObject<TreasureChest> ();
            AddOrUpdateChest (chest);
            // The bought chest is removed from the trading map. If no entry exists, that is only
            // logged.
            DeleteTrading (chest.index);

            if (OnChestBought != null) {
                TreasureChestResponse chestResponse = new TreasureChestResponse ();
                OnChestBought (chestResponse);
            }
        }

        private void OnReceiveTreasureChestSellAck (Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestSold != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result);
                    OnChestSold (chestResponse);
                }
                return;
            }
            // The chest is marked as on trading, and a trading entry is then added locally so the
            // list shows the sale without a new request.
            DoTradingTreasureChest (ack, true);

            TreasureChest chest = FindChest (ack.chestIndex);
            if (chest != null) {
                // The entry is added only when the last requested list kind is NONE or equals the
                // chest's kind. Before any request the kind is MAX, so nothing is added.
                // Dictionary.Add throws if the index is already in the map.
                if (m_requestTradingListChestKind == TreasureChestKind.NONE || chest.kind == m_requestTradingListChestKind) {
                    Trading trading = new Trading();
                    // tradingIndex is left at 0, and the seller name is the current user's
                    // nickname.
                    trading.tradingIndex = 0;
                    trading.chestIndex = chest.index;
                    trading.chestKind = (byte)chest.kind;
                    trading.isLightening = chest.isLightening;
                    trading.sellerNickname = m_serviceClient.userClient.userProfile.nickname;
                    trading.deadline = chest.endTime;
                    trading.price = chest.sellCost;
                    m_tradingMap.Add(chest.index, trading);
                    m_updateTradingList = true;
                }
            }

            if (OnChestSold != null) {
                TreasureChestResponse chestResponse = new TreasureChestResponse ();
                OnChestSold (chestResponse);
            }
        }

        private void OnReceiveTreasureChestCancelSellAck(Command command) {
            TreasureChestOperationAck ack = command.ReadObject<TreasureChestOperationAck> ();
            if ((byte)ack.result != 0) {
                if (OnChestSoldCancel != null) {
                    TreasureChestResponse chestResponse = new TreasureChestResponse (ack.result);
                    OnChestSoldCancel (chestResponse);
                }
                return;
            }
            // The trading entry is removed first, then isOnTrading is cleared on the chest.
            DeleteTrading (ack.chestIndex);
            DoTradingTreasureChest (ack, false);

            if (OnChestSoldCancel != null) {
                TreasureChestResponse chestResponse = new TreasureChestResponse ();
                OnChestSoldCancel (chestResponse);
            }
        }

        /// <summary>
        /// Pushed when one of this user's chests is sold. The trading entry is removed. If the
        /// chest is held locally, it is deleted with the on-trading expectation, and
        /// OnChestBeBought reports its index and kind.
        /// </summary>
        private void OnReceiveChestSoldNotice (Command command) {
            uint chestIndex = command.ReadUint32 ();
            DeleteTrading (chestIndex);

            TreasureChest chest = FindChest (chestIndex);
            if (chest != null) {
                DoDeleteTreasureChest (chestIndex, true);

                if (OnChestBeBought != null) {
                    TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                    chestUpdate.index = chest.index;
                    chestUpdate.kind = (byte)chest.kind;
                    OnChestBeBought (chestUpdate);
                }
            }
        }

        /// <summary>
        /// Adds the received count to the current grid size and raises OnGridUpdated. The MAX_GRID
        /// receiving bit is left as it is.
        /// </summary>
        private void OnReceiveGridAddedNotice (Command command) {
            m_maxGrid.amount = m_maxGrid.amount + command.ReadUint32 ();

            if (OnGridUpdated != null) {
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                OnGridUpdated (chestUpdate);
            }
        }

        /// <summary>
        /// Only trading entries are removed here; the chests stay in their areas, and
        /// OnChestExpired carries no index.
        /// </summary>
        private void OnReceiveExpiredTradingNotice (Command command) {
            if (!m_expiredTradingReceiver.Receive (command)) {
                return;
            }

            List<ExpiredTradingInfo> infos = new List<ExpiredTradingInfo> ();
            m_expiredTradingReceiver.AssignTo (infos);
            foreach (ExpiredTradingInfo info in infos) {
                DeleteTrading (info.chestIndex);
            }
            m_expiredTradingReceiver.Reset ();

            if (OnChestExpired != null) {
                TreasureChestUpdate chestUpdate = new TreasureChestUpdate ();
                OnChestExpired (chestUpdate);
            }
        }

        /// <summary>
        /// Searches the main, temporary and expired areas in that order and returns the first
        /// match. A miss is logged and returns null.
        /// </summary>
        public TreasureChest FindChest(uint chestIndex) {
            if(m_chests.IsExist(chestIndex)) {
                return m_chests.GetChest(chestIndex);
            }
            if (m_chestsTemporary.IsExist(chestIndex)) {
                return m_chestsTemporary.GetChest(chestIndex);
            }
            if (m_chestsExpired.IsExist(chestIndex)) {
                return m_chestsExpired.GetChest(chestIndex);
            }
            Tracer.WriteWarn("FindChest " + chestIndex + " not found!");
            return null;
        }

        /// <summary>
        /// The new Trading is overwritten by TryGetValue's out parameter. A miss logs a warning and
        /// returns null.
        /// </summary>
        public Trading FindTrading(uint chestIndex) {
            Trading trading = new Trading();
            if (m_tradingMap.TryGetValue(chestIndex, out trading)) {
                return trading;
            }
            Tracer.WriteWarn("FindTrading " + chestIndex + " not found!");
            return null;
        }

        /// <summary>
        /// Same search order as FindChest, but returns the area instead of the chest.
        /// </summary>
        private TreasureModelArea CheckBoxArea(uint chestIndex) {
            if (m_chests.IsExist(chestIndex)) {
                return TreasureModelArea.NORMAL;
            }
            if (m_chestsTemporary.IsExist(chestIndex)) {
                return TreasureModelArea.TEMPORARY;
            }
            if (m_chestsExpired.IsExist(chestIndex)) {
                return TreasureModelArea.EXPIRED;
            }
            return TreasureModelArea.UNKNOWN;
        }

        /// <summary>
        /// Removes the chest from the area CheckBoxArea reports. An index found in no area is only
        /// logged.
        /// </summary>
        private void DeleteChest(TreasureChest chest) {
            TreasureModelArea area = CheckBoxArea(chest.index);
            switch (area) {
                case TreasureModelArea.NORMAL:
                    m_chests.RemoveChest(chest);
                    break;
                case TreasureModelArea.TEMPORARY:
                    m_chestsTemporary.RemoveChest(chest);
                    break;
                case TreasureModelArea.EXPIRED:
                    m_chestsExpired.RemoveChest(chest);
                    break;
                case TreasureModelArea.UNKNOWN:
                default:
                    Tracer.WriteWarn("DeleteChest " + chest.index + " not found!");
                    break;
            }
        }

        /// <summary>
        /// Only ever touches the main area, so callers take the chest out of any other area first,
        /// as the move ack does.
        /// </summary>
        private void AddOrUpdateChest(TreasureChest chest) {
            if (!m_chests.IsExist(chest.index)) {
                m_chests.AddChest(chest);
            } else {
                m_chests.UpdateChest(chest);
            }
        }

        /// <summary>
        /// Counts are uint, so this guard stops 0 from wrapping to 4294967295. At zero nothing
        /// changes and an error is logged.
        /// </summary>
        private void ReduceKeyAmount(ChestKeyKind keyKind) {
            if(m_keys[(int)keyKind] <= 0) {
                Tracer.WriteError("ReduceKeyAmount !! key資料與Server不同步, keyKind : " + keyKind);
                return;
            }
            m_keys[(int)keyKind] -= 1;
        }

        /// <summary>
        /// The trading argument states whether the chest is expected to be on trading. A mismatch
        /// is only logged, and the chest is deleted either way.
        /// </summary>
        private void DoDeleteTreasureChest(uint chestIndex, bool trading) {
            TreasureChest chest = FindChest (chestIndex);
            if (chest == null) {
                Tracer.WriteError ("DoDeleteTreasureChest chestIndex : " + chestIndex + " not found !! ");
                return;
            }

            if (trading && !chest.isOnTrading) {
                Tracer.WriteWarn ("DoDeleteTreasureChest chest " + chestIndex + " is not trading!");
            } else if (!trading && chest.isOnTrading) {
                Tracer.WriteWarn ("DoDeleteTreasureChest chest " + chestIndex + " is trading!");
            }

            DeleteChest (chest);
        }

        /// <summary>
        /// Sets isOnTrading to the trading argument. A chest already in that state is logged but
        /// still set; a missing chest returns without change.
        /// </summary>
        private void DoTradingTreasureChest(TreasureChestOperationAck ack, bool trading) {
            TreasureChest chest = FindChest(ack.chestIndex);
            if (chest == null) {
                Tracer.WriteWarn ("DoTradingTreasureChest chest " + ack.chestIndex + " not found!");
                return;
            }
            if (chest.isOnTrading == trading) {
                Tracer.WriteWarn("DoTradingTreasureChest chest " + ack.chestIndex + " trading is " + chest.isOnTrading + "!");
            }
            chest.isOnTrading = trading;
        }

        /// <summary>
        /// A missing entry is logged as a warning and otherwise ignored. Any removal marks
        /// tradingList for rebuild.
        /// </summary>
        private void DeleteTrading(uint chestIndex) {
            Trading targetTrading = new Trading();
            if (m_tradingMap.TryGetValue(chestIndex, out targetTrading)) {
                m_tradingMap.Remove(chestIndex);
                m_updateTradingList = true;
            } else {
                Tracer.WriteWarn("DeleteTrading " + chestIndex + " not found! (Maybe correct..)");
            }
        }
    }
}
