/*
 * Exercises the finance client's prize box, vitem prize names and the scratch card model on a
 * fresh account per test. Connect registers the account and its FinanceAccount data with the host,
 * logs in, and, when given an auto-get mode, builds a FinanceClient whose receipts collect into
 * m_receipts. Frames drives the user client and any finance client until a condition holds. Loaded
 * waits for the first data event in the same way. Money assertions count up from the account's
 * starting 500.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Finance;
using Bralefen.User.Inventory;
using StandIn;
using Xunit;
using static Bralefen.Tests.UserClientSupport;

namespace Bralefen.Tests
{
    /// <summary>The prize box, vitem names and scratch cards, each for a fresh stand-in account.</summary>
    public class FinanceTests : IDisposable
    {
        /// <summary>
        /// Shared by all tests. Interlocked.Increment returns the incremented value, so the first
        /// id handed out is 5001, and no two Connect calls in one run get the same id even when
        /// tests run at once.
        /// </summary>
        private static int s_nextAccount = 5000;
        /// <summary>
        /// Starting money of 500 is the base of every money assertion, e.g. 500 + 100 claimed coin
        /// = 600, or 500 + 100 + 40 = 640 under auto get.
        /// </summary>
        private readonly Account m_account = new Account { password = "pw", money = 500 };
        private IUserClient m_user;
        /// <summary>
        /// Stays null when Connect gets no mode; Frames checks for that, and the scratch card tests
        /// rely on it.
        /// </summary>
        private FinanceClient m_finance;
        private readonly List<Receipt> m_receipts = new List<Receipt>();

        /// <summary>
        /// Builds a prize created ageHours before now. deadlineSeconds 0 means no deadline, a
        /// negative value a deadline already past (-60 is one minute ago), and a small positive one
        /// a deadline the test can wait out.
        /// </summary>
        private static FinancePrize Prize(uint id, string code, uint amount, double deadlineSeconds = 0, bool claimed = false, double ageHours = 1)
        {
            return new FinancePrize { id = id, code = code, amount = amount, claimed = claimed, created = DateTime.Now.AddHours(-ageHours),
                deadline = deadlineSeconds == 0 ? (DateTime?)null : DateTime.Now.AddSeconds(deadlineSeconds) };
        }

        /// <summary>Gives a new account the data, connects it, and (with a mode) opens its prize box.</summary>
        private void Connect(FinanceAccount data, AutoGetFlag? mode = null)
        {
            // Each call takes a new id and derives the user name and nickname from it, e.g. the
            // first call yields id 5001 and name fin5001.
            m_account.accountId = (uint)Interlocked.Increment(ref s_nextAccount);
            m_account.userName = m_account.nickname = "fin" + m_account.accountId;
            // The account and its data are added under host.sync, the lock the tests also take
            // when reading host data. This happens before the login that uses them.
            lock (host.sync)
            {
                host.accounts.Add(m_account);
                host.finance.accounts[m_account.accountId] = data;
            }
            m_user = UserClientSupport.Connect(m_account.userName, "pw");
            // Without a mode no finance client is built; the scratch card tests use only the user
            // client.
            if (mode != null)
            {
                m_finance = new FinanceClient(m_user, new InventoryModel(m_user), mode.Value);
                m_finance.ShowReceiptEvent += m_receipts.Add;
            }
        }

        private bool Frames(Func<bool> done)
        {
            // Each poll step runs the user client's MainProcess, then the finance client's if
            // there is one; callers assert on the returned result.
            return StandInFixture.Poll(done, () => { m_user.MainProcess(); if (m_finance != null) m_finance.MainProcess(); });
        }

        private bool Loaded()
        {
            bool loaded = false;
            // The handler is attached before polling starts, so a first data event raised in any
            // later frame sets the flag.
            m_finance.FirstDataReadyEvent += () => loaded = true;
            return Frames(() => loaded);
        }

        public void Dispose()
        {
            m_user.Disconnect();
        }

        [Fact]
        public void PrizeBoxLoadsPagesAndMovesExpiredToOverdue()
        {
            var data = new FinanceAccount();
            // Eight gold prizes: id n is worth n and was created n hours ago, so higher ids are
            // older.
            for (uint id = 1; id <= 8; ++id)
            {
                data.prizes.Add(Prize(id, PrizeCode.PRIZE_CODE_GOLD, id, ageHours: id));
            }
            // One claimed prize for the ALREADY page, and one already past its deadline for
            // OVERDUE at load.
            data.prizes.Add(Prize(9, PrizeCode.PRIZE_CODE_ICOIN, 20, claimed: true));
            data.prizes.Add(Prize(10, PrizeCode.PRIZE_CODE_ICOIN, 30, deadlineSeconds: -60));
            // The two newest prizes, with deadlines three seconds off; they still count as NOT_YET
            // at load.
            data.prizes.Add(Prize(11, PrizeCode.PRIZE_CODE_ICOIN, 40, deadlineSeconds: 3, ageHours: 0));
            data.prizes.Add(Prize(12, PrizeCode.PRIZE_CODE_ICOIN, 50, deadlineSeconds: 3, ageHours: 0));
            Connect(data, AutoGetFlag.NONE);

            Assert.True(Loaded());
            // Ten not yet claimed: the eight gold prizes plus ids 11 and 12.
            Assert.Equal(10, m_finance.GetItemAmount(PageType.NOT_YET));
            // Pages hold seven, so page 2 holds the last 3 of 10. Newest first gives page 1 ids
            // 11, 12, 1 to 5 and page 2 ids 6, 7, 8, which puts gold amount 8 at index 2.
            Assert.Equal(3, m_finance.GetRetrieveSectionList(PageType.NOT_YET, 2).Count);
            Assert.Equal("金幣 8 枚", m_finance.GetRetrieveSectionList(PageType.NOT_YET, 2)[2].prizeName);
            Assert.Equal("9", m_finance.GetRetrieveSectionList(PageType.ALREADY, 1)[0].prizeIndex);
            Assert.Equal("10", m_finance.GetRetrieveSectionList(PageType.OVERDUE, 1)[0].prizeIndex);

            // Both short deadlines pass; one look at the box moves both.
            DateTime deadline = data.prizes[11].deadline.Value;
            // Id 12's deadline was computed after id 11's, so once it has passed both have.
            Assert.True(Frames(() => DateTime.Now > deadline));
            // The move is asserted straight after this call without polling: NOT_YET drops from 10
            // to 8 and OVERDUE grows from 1 to 3.
            m_finance.ShowUserInterface();
            Assert.Equal(8, m_finance.GetItemAmount(PageType.NOT_YET));
            Assert.Equal(3, m_finance.GetItemAmount(PageType.OVERDUE));
        }

        [Fact]
        public void ClaimCountsWhatWasGrantedAndRefusesAnExpiredPrize()
        {
            var data = new FinanceAccount();
            data.prizes.Add(Prize(1, PrizeCode.PRIZE_CODE_ICOIN, 100));
            // A vitem prize; its claim counts in vitemCount.
            data.prizes.Add(Prize(2, "0101001A", 2));
            // Expired one minute ago, so its claim is refused.
            data.prizes.Add(Prize(3, PrizeCode.PRIZE_CODE_ICOIN, 30, deadlineSeconds: -60));
            data.prizes.Add(Prize(4, PrizeCode.PRIZE_CODE_GOLD, 5));
            Connect(data, AutoGetFlag.NONE);
            Assert.True(Loaded());

            // Prize ids for the seven page slots, with unused slots 0; the ids need not follow the
            // prizes' order.
            m_finance.ClickRetrieveItems(new[] { 1, 4, 2, 3, 0, 0, 0 });
            // One receipt covers the whole request. Money rises only by the 100 coin prize, from
            // 500 to 600; the gold and vitem prizes leave it as it was.
            Assert.True(Frames(() => m_receipts.Count == 1 && m_user.money == 600));
            Receipt receipt = m_receipts[0];
            // One each of coin (100), gold (5) and vitem granted, the expired prize as the single
            // error, and playerIcoin reported as 500.
            Assert.Equal(new[] { 1, 100, 1, 5, 1, 1, 500 }, new[] { receipt.icoinCount, receipt.icoinTotal, receipt.goldCount, receipt.goldTotal,
                receipt.vitemCount, receipt.errorCount, receipt.playerIcoin });
            // dataMap is keyed by prize id: vitem id 2 succeeded and expired id 3 failed.
            Assert.Equal(RequestResultType.SUCCESS, receipt.dataMap[2].result);
            Assert.Equal(RequestResultType.ERROR, receipt.dataMap[3].result);
            // ALREADY now holds ids 1, 4 and 2; the refused id 3 is not among them.
            Assert.Equal(3, m_finance.GetItemAmount(PageType.ALREADY));
        }

        [Fact]
        public void DeleteRemovesClaimedPrizes()
        {
            var data = new FinanceAccount();
            data.prizes.Add(Prize(1, PrizeCode.PRIZE_CODE_ICOIN, 100, claimed: true));
            data.prizes.Add(Prize(2, PrizeCode.PRIZE_CODE_GOLD, 5, claimed: true));
            Connect(data, AutoGetFlag.NONE);
            // The box is shown before Loaded attaches its handler, and the ready event still
            // arrives in a later frame.
            m_finance.ShowUserInterface();
            Assert.True(Loaded());

            m_finance.ClickDeleteItems(new[] { 1, 0, 0, 0, 0, 0, 0 });
            // Checked without polling: the local list drops id 1 at once, leaving id 2 first.
            Assert.Equal("2", m_finance.GetRetrieveSectionList(PageType.ALREADY, 1)[0].prizeIndex);
            // The host's copy is read under host.sync and shrinks only once the delete request has
            // been handled.
            Assert.True(Frames(() => { lock (host.sync) return data.prizes.Count == 1; }));
        }

        /// <summary>ICOIN: the client claims each coin prize; ICOIN_AND_GOLD: the service claims them
        /// at ready and sends its summary.</summary>
        [Theory]
        [InlineData(AutoGetFlag.ICOIN, 2)]
        [InlineData(AutoGetFlag.ICOIN_AND_GOLD, 1)]
        public void AutoGetClaimsCoinsByMode(AutoGetFlag mode, int receipts)
        {
            var data = new FinanceAccount();
            data.prizes.Add(Prize(1, PrizeCode.PRIZE_CODE_ICOIN, 100));
            data.prizes.Add(Prize(2, PrizeCode.PRIZE_CODE_ICOIN, 40));
            data.prizes.Add(Prize(3, PrizeCode.PRIZE_CODE_GOLD, 5));
            // The mode passed to Connect starts auto get; nothing here asks for a claim.
            Connect(data, mode);

            // Money counts only coins: 500 + 100 + 40 = 640. The gold prize of 5 is not added.
            Assert.True(Frames(() => m_receipts.Count == receipts && m_user.money == 640));
            Assert.All(m_receipts, r => Assert.True(r.isClientSendRequestInitiatively));
            // Whether the claims come as two receipts or one, the coin totals add up to 100 + 40 =
            // 140.
            Assert.Equal(140, m_receipts.ConvertAll(r => r.icoinTotal).Sum());
        }

        [Fact]
        public void VitemPrizeNamesArriveThroughInventoryModel()
        {
            var data = new FinanceAccount();
            data.prizes.Add(Prize(1, "0101001A", 2));
            Connect(data, AutoGetFlag.NONE);
            bool named = false;
            // Attached before ShowUserInterface, so a names-ready event in any frame after it is
            // caught.
            m_finance.VitemDataReadyEvent += () => named = true;
            m_finance.ShowUserInterface();

            Assert.True(Frames(() => named));
            // The expected name combines the inventory model's item name with the amount 2.
            Assert.Equal("寶石 2 顆", m_finance.GetRetrieveSectionList(PageType.NOT_YET, 1)[0].prizeName);
        }

        [Fact]
        public void ScratchCardsFromPromotionToClaimAll()
        {
            var data = new FinanceAccount { email = "fin@example.com" };
            data.cards.Add(new FinanceCard { code = PrizeCode.PRIZE_CODE_ICOIN, amount = 10 });
            data.cards.Add(new FinanceCard { code = "00040001", amount = 1, isRare = true });
            data.cards.Add(new FinanceCard { code = PrizeCode.PRIZE_CODE_GOLD, amount = 5 });
            data.cards.Add(new FinanceCard { code = PrizeCode.PRIZE_CODE_ICOIN, amount = 7 });
            // No mode is passed, so only the user client runs; ScratchCardModel is started on it
            // with key 7.
            Connect(data);
            var model = new ScratchCardModel();
            model.Start(m_user, new UserClientKey(7));
            var cards = new List<ScratchCardNextCard>();
            var demands = new List<ScratchCardNextCard>();
            var permits = new List<ScratchCardClaimNextPermission>();
            ScratchCardClaimAllPermission all = null;
            uint update = 0;
            model.OnReceiveNextScratchCard += cards.Add;
            model.OnDemandWebPrize += demands.Add;
            model.OnClaimNextPermission += permits.Add;
            model.OnClaimAllPermission += p => all = p;
            model.OnUpdateScratchCardInfo += n => update = n;

            // Both queries answer with the first card. Two card events are awaited, each showing
            // amount 10, 4 cards in total and the account's email.
            model.QueryPromotionInfo();
            model.QueryNextCard();
            Assert.True(Frames(() => cards.Count == 2));
            Assert.All(cards, c => Assert.Equal((10, 4u, "fin@example.com"), (c.prize.amount, c.info.totalCards, c.email)));

            // The first claim takes the 10 coin card: money goes from 500 to 510 and 3 cards are
            // left.
            model.ClaimNextPrize(new ScratchCardWebPrizeAgreement());
            Assert.True(Frames(() => permits.Count == 1 && m_user.money == 510));
            Assert.Equal(((int)ScratchCardPermissionType.CLAIM_OK, 3u), (permits[0].result, permits[0].info.totalCards));

            // The web prize: the server demands an email, and the agreement gives it.
            model.ClaimNextPrize(new ScratchCardWebPrizeAgreement());
            Assert.True(Frames(() => permits.Count == 2 && demands.Count == 1));
            Assert.Equal((int)ScratchCardPermissionType.CLAIM_WEB_PRIZE, permits[1].result);
            Assert.True(demands[0].prize.isRare);
            // The host stores the card code and the agreed email separated by a space; the info
            // update reports 2 cards left.
            model.AgreeWebPrize(new ScratchCardWebPrizeAgreement { email = "me@example.com" });
            Assert.True(Frames(() => update == 2));
            Assert.Equal("00040001 me@example.com", data.webPrizes[0]);

            // Claims the last two cards together. Money rises only by the 7 coin card, from 510 to
            // 517; none remain, and prizeList gives the gold card before the coin card.
            model.ClaimAllPrize();
            Assert.True(Frames(() => all != null && m_user.money == 517));
            Assert.Equal(0u, all.rest.totalCards);
            Assert.Equal(new[] { PrizeCode.PRIZE_CODE_GOLD, PrizeCode.PRIZE_CODE_ICOIN }, all.prizeList.ConvertAll(c => c.code).ToArray());
        }

        [Fact]
        public void EmptyPromotionReplyRaisesNoCard()
        {
            // No cards and no email.
            Connect(new FinanceAccount());
            var model = new ScratchCardModel();
            model.Start(m_user, new UserClientKey(7));
            int cards = 0;
            ScratchCardClaimNextPermission permit = null;
            model.OnReceiveNextScratchCard += c => ++cards;
            model.OnClaimNextPermission += p => permit = p;

            // The promotion reply (a default card) comes before the permit on the same link.
            model.QueryPromotionInfo();
            model.ClaimNextPrize(new ScratchCardWebPrizeAgreement());
            // Waiting for the permit alone is enough, since the promotion reply it follows has
            // been handled by then.
            Assert.True(Frames(() => permit != null));
            Assert.Equal((int)ScratchCardPermissionType.QUERY_NO_CARD, permit.result);
            // The default card in the promotion reply raised no card event.
            Assert.Equal(0, cards);
        }
    }
}
