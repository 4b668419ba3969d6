// Stand-in game servers: the treasure chest part of the FINANCE service (codes 128-159). It keeps
// each account's chests, keys and grid size from data/chests.json and the market listings across
// accounts. The server time (QUERY_TIME) is the finance service's. A chest's isExpired is sent as the
// data file has it (the flag may lag behind endTime, as the client's own expiry sweep allows); the
// rules judge expiry by endTime. GrantChest and GrantKeys give a connected account chests and keys
// and push them as the replies send them.
using System;
using System.Collections.Generic;
using Bralefen;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Finance;
using Bralefen.User.TreasureChest;

namespace StandIn
{
    public class ChestData
    {
        /// <summary>The prize an opened chest gives, by chest kind.</summary>
        public List<TreasureChestPrize> prizes = new List<TreasureChestPrize>();
        /// <summary>Days a granted chest lasts from its grant.</summary>
        public double chestDays;
        public Dictionary<uint, ChestAccount> accounts = new Dictionary<uint, ChestAccount>();
        public List<ChestListing> listings = new List<ChestListing>();
    }

    public class ChestAccount
    {
        public uint maxGrid = 5;
        /// <summary>Grid the account is given on its next chest command (pushed as GRID_ADDED).</summary>
        public uint gridAdded;
        /// <summary>Keys by kind (index 0 to 5).</summary>
        public uint[] keys = new uint[6];
        public List<TreasureChest> chests = new List<TreasureChest>();
    }

    /// <summary>A chest on the market; price and deadline are the chest's sellCost and endTime.</summary>
    public class ChestListing
    {
        public uint tradingIndex;
        public uint seller;
        public uint chestIndex;
    }

    public class TreasureChestService : IService
    {
        private readonly Host m_host;
        private readonly ChestData m_data;
        private uint m_lastTradingIndex;
        private uint m_lastChestIndex;

        public TreasureChestService(Host host)
        {
            m_host = host;
            m_data = host.LoadData<ChestData>("chests.json");
            foreach (ChestListing listing in m_data.listings)
            {
                listing.tradingIndex = ++m_lastTradingIndex;
            }
            foreach (ChestAccount account in m_data.accounts.Values)
            {
                account.chests.ForEach(c => m_lastChestIndex = Math.Max(m_lastChestIndex, c.index));
            }
        }

        public ServiceType type
        {
            get { return ServiceType.FINANCE; }
        }

        public void OnCommand(Connection user, Command command)
        {
            if (command.type < (byte)FinanceUserToServiceCommandType.TREASURE_CHEST_MIN ||
                command.type > (byte)FinanceUserToServiceCommandType.TREASURE_CHEST_MAX)
            {
                return;
            }
            ChestAccount account = Account(user.account.accountId);
            ExpireListings();
            var type = (FinanceUserToServiceCommandType)command.type;
            switch (type)
            {
                case FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_MAX_GRID:
                    Send(user, new Command(command.type, account.maxGrid));
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_CHESTES:
                    SendChests(user, account.chests);
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_KEYS:
                    var keys = new List<ChestKey>();
                    for (int kind = 0; kind < account.keys.Length; ++kind)
                    {
                        if (account.keys[kind] > 0)
                        {
                            keys.Add(new ChestKey { kind = (ChestKeyKind)kind, amount = account.keys[kind] });
                        }
                    }
                    SendKeys(user, keys);
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_REQUEST_TRADING_LIST:
                    var kindAsked = (TreasureChestKind)command.ReadUint8();
                    var tradings = new List<Trading>();
                    foreach (ChestListing listing in m_data.listings)
                    {
                        Trading trading = ToTrading(listing);
                        if ((kindAsked == TreasureChestKind.NONE || trading.chestKind == (byte)kindAsked) && !IsExpired(ListedChest(listing)))
                        {
                            tradings.Add(trading);
                        }
                    }
                    new SequenceCommandSender<Trading, TreasureChestKind>(c => Send(user, c), command.type).Send(tradings, kindAsked);
                    break;
                default:
                    OnChestCommand(user, account, type, command.ReadUint32());
                    break;
            }
            if (account.gridAdded > 0)
            {
                account.maxGrid += account.gridAdded;
                Send(user, new Command((byte)FinanceServiceToUserCommandType.TREASURE_CHEST_GRID_ADDED_NOTIFY, account.gridAdded));
                account.gridAdded = 0;
            }
        }

        /// <summary>Gives the account a new unused chest of the kind, with the next index and chestDays to
        /// its end, and pushes it to the account's connections as a chest list; returns its index.</summary>
        public uint GrantChest(uint accountId, TreasureChestKind kind)
        {
            lock (m_host.sync)
            {
                var chest = new TreasureChest { index = ++m_lastChestIndex, kind = kind, endTime = DateTime.Now.AddDays(m_data.chestDays) };
                Account(accountId).chests.Add(chest);
                Connections(accountId).ForEach(user => SendChests(user, new List<TreasureChest> { chest }));
                return chest.index;
            }
        }

        /// <summary>Adds keys of the kind to the account and pushes them to its connections.</summary>
        public void GrantKeys(uint accountId, ChestKeyKind kind, uint amount)
        {
            lock (m_host.sync)
            {
                Account(accountId).keys[(int)kind] += amount;
                Connections(accountId).ForEach(user => SendKeys(user, new List<ChestKey> { new ChestKey { kind = kind, amount = amount } }));
            }
        }

        /// <summary>The requests naming one chest, each answered with an ack (and what follows it).</summary>
        private void OnChestCommand(Connection user, ChestAccount account, FinanceUserToServiceCommandType type, uint chestIndex)
        {
            TreasureChest chest = account.chests.Find(c => c.index == chestIndex);
            ChestListing listing = m_data.listings.Find(l => l.chestIndex == chestIndex);
            bool ok = false;
            TreasureChestPrize prize = null;
            TreasureChest bought = null;
            List<Connection> sellers = new List<Connection>();
            switch (type)
            {
                case FinanceUserToServiceCommandType.TREASURE_CHEST_DELETE_CHEST:
                    ok = chest != null && !chest.isOnTrading;
                    if (ok)
                    {
                        account.chests.Remove(chest);
                    }
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_OPEN_CHEST:
                    ok = InGrid(chest) && account.keys[(int)chest.kind] > 0;
                    if (ok)
                    {
                        account.chests.Remove(chest);
                        account.keys[(int)chest.kind] -= 1;
                        prize = m_data.prizes[(int)chest.kind];
                        prize.chestIndex = chestIndex;
                    }
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_MOVE_CHEST:
                    ok = chest != null && !chest.isUsed && !IsExpired(chest) &&
                        account.chests.FindAll(c => c.isUsed && !IsExpired(c)).Count < account.maxGrid;
                    if (ok)
                    {
                        chest.isUsed = true;
                    }
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_SELL_CHEST:
                    ok = InGrid(chest);
                    if (ok)
                    {
                        chest.isOnTrading = true;
                        m_data.listings.Add(new ChestListing { tradingIndex = ++m_lastTradingIndex, seller = user.account.accountId, chestIndex = chestIndex });
                    }
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_CANCEL_SELL_CHEST:
                    ok = listing != null && listing.seller == user.account.accountId;
                    if (ok)
                    {
                        m_data.listings.Remove(listing);
                        chest.isOnTrading = false;
                    }
                    break;
                case FinanceUserToServiceCommandType.TREASURE_CHEST_BUY_CHEST:
                    ok = listing != null && listing.seller != user.account.accountId && !IsExpired(ListedChest(listing));
                    if (ok)
                    {
                        bought = ListedChest(listing);
                        m_data.listings.Remove(listing);
                        m_data.accounts[listing.seller].chests.Remove(bought);
                        bought.isOnTrading = false;
                        bought.tradeTimes += 1;
                        account.chests.Add(bought);
                        sellers = Connections(listing.seller);
                    }
                    break;
                default:
                    return;
            }
            var ack = new Command((byte)type);
            ack.WriteObject(new TreasureChestOperationAck { chestIndex = chestIndex,
                result = ok ? TreasureChestOperationAckType.SUCCESS : TreasureChestOperationAckType.UNDEF });
            if (prize != null)
            {
                ack.WriteObject(prize);
            }
            if (bought != null)
            {
                ack.WriteObject(bought);
            }
            Send(user, ack);
            foreach (Connection seller in sellers)
            {
                Send(seller, new Command((byte)FinanceServiceToUserCommandType.TREASURE_CHEST_SOLD_NOTIFY, chestIndex));
            }
        }

        /// <summary>Takes listings past their deadline off the market and tells their connected sellers.</summary>
        private void ExpireListings()
        {
            foreach (ChestListing listing in m_data.listings.ToArray())
            {
                List<Connection> sellers = Connections(listing.seller);
                TreasureChest chest = ListedChest(listing);
                if (sellers.Count == 0 || !IsExpired(chest))
                {
                    continue;
                }
                m_data.listings.Remove(listing);
                chest.isOnTrading = false;
                var expired = new List<ExpiredTradingInfo> { new ExpiredTradingInfo { tradeIndex = listing.tradingIndex, chestIndex = listing.chestIndex } };
                foreach (Connection seller in sellers)
                {
                    new SequenceCommandSender<ExpiredTradingInfo, EmptyType>(c => Send(seller, c),
                        (byte)FinanceServiceToUserCommandType.TREASURE_CHEST_TRADING_EXPIRED_NOTIFY).Send(expired);
                }
            }
        }

        private ChestAccount Account(uint accountId)
        {
            ChestAccount account;
            if (!m_data.accounts.TryGetValue(accountId, out account))
            {
                account = m_data.accounts[accountId] = new ChestAccount();
            }
            return account;
        }

        private void SendChests(Connection user, List<TreasureChest> chests)
        {
            new SequenceCommandSender<TreasureChest, EmptyType>(c => Send(user, c), (byte)FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_CHESTS_ACK).Send(chests);
        }

        private void SendKeys(Connection user, List<ChestKey> keys)
        {
            var reply = new Command((byte)FinanceServiceToUserCommandType.TREASURE_CHEST_REQUEST_KEYS_ACK);
            reply.WriteVector(keys);
            Send(user, reply);
        }

        /// <summary>Every open connection of the account (a test process may log one account in twice).</summary>
        private List<Connection> Connections(uint accountId)
        {
            return m_host.baseServer.connections.FindAll(c => c.isOpen && c.account != null && c.account.accountId == accountId);
        }

        private TreasureChest ListedChest(ChestListing listing)
        {
            return m_data.accounts[listing.seller].chests.Find(c => c.index == listing.chestIndex);
        }

        private Trading ToTrading(ChestListing listing)
        {
            TreasureChest chest = ListedChest(listing);
            return new Trading
            {
                tradingIndex = listing.tradingIndex,
                chestIndex = chest.index,
                chestKind = (byte)chest.kind,
                price = chest.sellCost,
                isLightening = chest.isLightening,
                sellerNickname = m_host.accounts.Find(a => a.accountId == listing.seller).nickname,
                deadline = chest.endTime,
            };
        }

        /// <summary>A chest in the grid: placed there, not expired and not on sale.</summary>
        private static bool InGrid(TreasureChest chest)
        {
            return chest != null && chest.isUsed && !chest.isOnTrading && !IsExpired(chest);
        }

        private static bool IsExpired(TreasureChest chest)
        {
            return chest.endTime < DateTime.Now;
        }

        private void Send(Connection user, Command command)
        {
            m_host.baseServer.SendFromService(user, ServiceType.FINANCE, command);
        }
    }
}
