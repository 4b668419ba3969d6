// Stand-in game servers: the FINANCE service's scratch cards, scratched from each account's card
// queue in data/finance.json. A web prize needs an email before it is granted.
using System.IO;
using System.Linq;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User.Finance;

namespace StandIn
{
    public class ScratchCardService : IService
    {
        private readonly FinanceService m_finance;

        public ScratchCardService(FinanceService finance)
        {
            m_finance = finance;
        }

        public ServiceType type
        {
            get { return ServiceType.FINANCE; }
        }

        public void OnCommand(Connection user, Command command)
        {
            FinanceAccount data = m_finance.Account(user);
            switch (command.type)
            {
                case (byte)FinanceUserToServiceCommandType.COMMON_PROMOTION_QUERY:
                    m_finance.Send(user, Json(FinanceServiceToUserCommandType.COMMON_PROMOTION_REPLY, NextCard(data)));
                    break;
                case (byte)UserToFinanceServiceScratchCardCommand.QUERY_NEXT_CARD:
                    m_finance.Send(user, new Command((byte)FinanceServiceToUserScratchCardCommand.REPLY_NEXT_CARD, Jsonlization.Jsonlize(NextCard(data)), StringType.WIDE_UTF8));
                    break;
                case (byte)UserToFinanceServiceScratchCardCommand.CLAIM_NEXT_PRIZE:
                    ClaimNext(user, data, ReadAgreement(command));
                    break;
                case (byte)UserToFinanceServiceScratchCardCommand.CLAIM_ALL_PRIZE:
                    ClaimAll(user, data);
                    break;
                case (byte)UserToFinanceServiceScratchCardCommand.AGREE_WEB_PRIZE:
                    ScratchCardWebPrizeAgreement agreement = ReadAgreement(command);
                    if (data.cards.Count > 0 && new PrizeCode(data.cards[0].code).isWebPrize)
                    {
                        data.webPrizes.Add(data.cards[0].code + " " + agreement.email);
                        data.cards.RemoveAt(0);
                        string info = Jsonlization.Jsonlize(new ScratchCardNextCard { info = Info(data, "UpdateInfo") });
                        m_finance.Send(user, new Command((byte)FinanceServiceToUserScratchCardCommand.REPLY_NEXT_CARD, info, StringType.WIDE_UTF8));
                    }
                    break;
            }
        }

        private static ScratchCardInfo Info(FinanceAccount data, string firstVisit)
        {
            return new ScratchCardInfo { firstVisit = firstVisit, hintMessage = data.cards.Count + " cards", totalCards = (uint)data.cards.Count };
        }

        /// <summary>The card at the front of the queue, or a default card when none is left.</summary>
        private static ScratchCardNextCard NextCard(FinanceAccount data)
        {
            if (data.cards.Count == 0)
            {
                return new ScratchCardNextCard();
            }
            FinanceCard card = data.cards[0];
            return new ScratchCardNextCard
            {
                email = data.email,
                info = Info(data, "NO"),
                prize = new ScratchCardPrize { code = card.code, amount = card.amount, isRare = card.isRare },
            };
        }

        private static ScratchCardWebPrizeAgreement ReadAgreement(Command command)
        {
            Jsonlizable agreement = new ScratchCardWebPrizeAgreement();
            Serializer.JDeserialize(new MemoryStream(command.contentData), ref agreement);
            return (ScratchCardWebPrizeAgreement)agreement;
        }

        private static Command Json(FinanceServiceToUserCommandType type, Jsonlizable value)
        {
            var stream = new MemoryStream();
            Serializer.JSerialize(stream, value);
            return new Command((byte)type, stream.ToArray());
        }

        /// <summary>
        /// Scratches the front card. A web prize needs an email: without one the service answers
        /// CLAIM_WEB_PRIZE and demands it; other prizes are granted (coins to the money).
        /// </summary>
        private void ClaimNext(Connection user, FinanceAccount data, ScratchCardWebPrizeAgreement agreement)
        {
            var permit = new ScratchCardClaimNextPermission { result = (int)ScratchCardPermissionType.QUERY_NO_CARD };
            if (data.cards.Count > 0)
            {
                FinanceCard card = data.cards[0];
                if (new PrizeCode(card.code).isWebPrize && string.IsNullOrEmpty(agreement.email))
                {
                    permit.result = (int)ScratchCardPermissionType.CLAIM_WEB_PRIZE;
                    m_finance.Send(user, new Command((byte)FinanceServiceToUserScratchCardCommand.DEMAND_WEB_PRIZE, Jsonlization.Jsonlize(NextCard(data)), StringType.WIDE_UTF8));
                }
                else
                {
                    GrantCard(user, data, card, agreement.email);
                    permit.result = (int)ScratchCardPermissionType.CLAIM_OK;
                }
            }
            permit.info = Info(data, "NO");
            m_finance.Send(user, Json((FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_NEXT, permit));
        }

        private void GrantCard(Connection user, FinanceAccount data, FinanceCard card, string email)
        {
            data.cards.Remove(card);
            if (new PrizeCode(card.code).isMoney)
            {
                m_finance.Credit(user, card.amount);
            }
            else if (new PrizeCode(card.code).isWebPrize)
            {
                data.webPrizes.Add(card.code + " " + email);
            }
        }

        /// <summary>Scratches every card but web prizes, which wait for an email; one entry a prize code.</summary>
        private void ClaimAll(Connection user, FinanceAccount data)
        {
            var permit = new ScratchCardClaimAllPermission();
            foreach (FinanceCard card in data.cards.Where(c => !new PrizeCode(c.code).isWebPrize).ToList())
            {
                GrantCard(user, data, card, null);
                ScratchCardCategory category = permit.prizeList.Find(c => c.code == card.code);
                if (category == null)
                {
                    permit.prizeList.Add(category = new ScratchCardCategory { code = card.code });
                }
                category.amount += card.amount;
                category.total++;
                category.isRare |= card.isRare;
            }
            permit.rest = Info(data, "NO");
            m_finance.Send(user, Json((FinanceServiceToUserCommandType)FinanceServiceToUserScratchCardCommand.PERMIT_CLAIM_ALL, permit));
        }
    }
}
