// Stand-in game servers: the FINANCE service's prize box, from data/finance.json (keyed by account
// id). Scratch cards are ScratchCardService's part, treasure chests (128-159) the chest part's.
using System;
using System.Collections.Generic;
using System.Linq;
using Bralefen;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Finance;

namespace StandIn
{
    /// <summary>One prize in an account's prize box. A null deadline means none.</summary>
    public class FinancePrize
    {
        public uint id;
        public string code = PrizeCode.PRIZE_CODE_ICOIN;
        public uint amount;
        public string from = string.Empty;
        public DateTime created = DateTime.Now;
        public DateTime? deadline;
        public bool claimed;
        public DateTime claimedAt;
    }

    /// <summary>One scratch card waiting in an account's queue: the prize under it.</summary>
    public class FinanceCard
    {
        public string code = PrizeCode.PRIZE_CODE_ICOIN;
        public int amount;
        public bool isRare;
    }

    /// <summary>An account's finance data: its prizes, its card queue, the email it gave.</summary>
    public class FinanceAccount
    {
        public List<FinancePrize> prizes = new List<FinancePrize>();
        public List<FinanceCard> cards = new List<FinanceCard>();
        public string email = string.Empty;
        /// <summary>Web prizes agreed to, each with the email it goes to.</summary>
        public List<string> webPrizes = new List<string>();
    }

    public class FinanceService : IService
    {
        private readonly Host m_host;

        public FinanceService(Host host)
        {
            m_host = host;
            accounts = host.LoadData<Dictionary<uint, FinanceAccount>>("finance.json");
        }

        public ServiceType type
        {
            get { return ServiceType.FINANCE; }
        }

        public Dictionary<uint, FinanceAccount> accounts { get; private set; }

        public void OnCommand(Connection user, Command command)
        {
            FinanceAccount data = Account(user);
            switch (command.type)
            {
                case (byte)FinanceUserToServiceCommandType.LISTENER_READY:
                    Send(user, new Command((byte)FinanceServiceToUserCommandType.IS_HAVE_NOT_GOTTON_PRIZEITEM, (object)Pending(data)));
                    break;
                case (byte)FinanceUserToServiceCommandType.LISTENER_READY_MODE:
                    Send(user, new Command((byte)FinanceServiceToUserCommandType.IS_HAVE_NOT_GOTTON_PRIZEITEM, (object)Pending(data)));
                    AutoGet(user, data, command.ReadObject<AutoGetFlag>());
                    break;
                case (byte)FinanceUserToServiceCommandType.QUERY_TIME:
                    Send(user, new Command((byte)FinanceServiceToUserCommandType.SERVER_TIME, (object)DateTime.Now));
                    break;
                case (byte)FinanceUserToServiceCommandType.QUERY_PRIZES:
                    new SequenceCommandSender<PrizeItemContent, EmptyType>(c => Send(user, c), (byte)FinanceServiceToUserCommandType.USER_PRIZES)
                        .Send(data.prizes.Select(ToContent).ToList());
                    break;
                case (byte)FinanceUserToServiceCommandType.REQUEST_GET_PRIZEITEMS:
                    Claim(user, data, command.ReadObject<ReqPrizeIds>());
                    break;
                case (byte)FinanceUserToServiceCommandType.REMOVE_PRIZES:
                    var removed = new RemovePrizeResultInfo();
                    foreach (uint id in command.ReadObject<ReqPrizeIds>().prizeIdList.Where(id => id != 0))
                    {
                        int count = data.prizes.RemoveAll(p => p.id == id && p.claimed);
                        removed.resultList.Add(new RemovePrizeResult { prizeId = id, isSuccess = count > 0 });
                    }
                    Send(user, new Command((byte)FinanceServiceToUserCommandType.REMOVE_PRIZES_RESULT, (object)removed));
                    break;
            }
        }

        public FinanceAccount Account(Connection user)
        {
            FinanceAccount data;
            if (!accounts.TryGetValue(user.account.accountId, out data))
            {
                accounts[user.account.accountId] = data = new FinanceAccount();
            }
            return data;
        }

        public void Send(Connection user, Command command)
        {
            m_host.baseServer.SendFromService(user, ServiceType.FINANCE, command);
        }

        private static bool IsPending(FinancePrize prize)
        {
            return !prize.claimed && (prize.deadline == null || DateTime.Now <= prize.deadline.Value);
        }

        /// <summary>What the ready reply says: coins, gold (with or without coins), or other prizes.</summary>
        private static HasNotGottenPrizeItemType Pending(FinanceAccount data)
        {
            var pending = data.prizes.Where(IsPending).Select(p => new PrizeCode(p.code)).ToList();
            if (pending.Any(p => p.isGold))
            {
                return HasNotGottenPrizeItemType.HAS_ICOIN_OR_GOLD;
            }
            if (pending.Any(p => p.isMoney))
            {
                return HasNotGottenPrizeItemType.HAS_ICOIN;
            }
            return pending.Count > 0 ? HasNotGottenPrizeItemType.HAS_VITEM : HasNotGottenPrizeItemType.NO_ITEM;
        }

        private static PrizeItemContent ToContent(FinancePrize prize)
        {
            return new PrizeItemContent
            {
                prizeId = prize.id,
                prizeItemIndex = prize.code,
                itemCount = prize.amount,
                hasGotton = prize.claimed,
                getFrom = prize.from,
                createTime = prize.created,
                getTime = prize.claimed ? prize.claimedAt : DateTime.MinValue,
                deadline = prize.deadline ?? DateTime.MinValue,
                deadlineType = prize.deadline == null ? PrizeItemContent.PD_NO_DEADLINE : PrizeItemContent.PD_HAS_DEADLINE,
            };
        }

        /// <summary>Claims one prize for the account: it must be the account's, unclaimed and in time.</summary>
        private bool Grant(Connection user, FinanceAccount data, uint id)
        {
            FinancePrize prize = data.prizes.Find(p => p.id == id);
            if (prize == null || !IsPending(prize))
            {
                return false;
            }
            prize.claimed = true;
            prize.claimedAt = DateTime.Now;
            if (new PrizeCode(prize.code).isMoney)
            {
                Credit(user, (int)prize.amount);
            }
            return true;
        }

        /// <summary>Adds to the account's money, and the base tells the user the new credit.</summary>
        public void Credit(Connection user, int amount)
        {
            user.account.money += amount;
            user.Send(new Command((byte)BaseToUserCommandType.USER_CREDIT, new UserCredit { money = user.account.money }));
        }

        private void Claim(Connection user, FinanceAccount data, ReqPrizeIds request)
        {
            var result = new GetPrizeItemResult();
            for (int i = 0; i < result.itemList.Length; ++i)
            {
                uint id = request.prizeIdList[i];
                bool granted = id != 0 && Grant(user, data, id);
                result.itemList[i] = new GetPrizeItemResultContent { prizeId = id, getResult = granted ? ExchangeRequestResultType.SUCCESS : ExchangeRequestResultType.ERROR };
            }
            Send(user, new Command((byte)FinanceServiceToUserCommandType.GET_PRIZEITEMS_RESULT, (object)result));
        }

        /// <summary>The service's own claim of gold (and coins, by mode), then its summary.</summary>
        private void AutoGet(Connection user, FinanceAccount data, AutoGetFlag mode)
        {
            var attain = new AttainMoney();
            foreach (FinancePrize prize in data.prizes.Where(IsPending).ToList())
            {
                var code = new PrizeCode(prize.code);
                if (code.isGold && Grant(user, data, prize.id))
                {
                    attain.countGold++;
                    attain.totalGold += (int)prize.amount;
                }
                else if (code.isMoney && mode == AutoGetFlag.ICOIN_AND_GOLD && Grant(user, data, prize.id))
                {
                    attain.countIcoin++;
                    attain.totalIcoin += (int)prize.amount;
                }
            }
            Send(user, new Command((byte)FinanceServiceToUserCommandType.ATTAIN_TOTAL_MONEY, (object)attain));
            Send(user, new Command((byte)FinanceServiceToUserCommandType.NOTIFY_SYNC_MONEY_OK));
        }
    }
}
