using System;
using System.Collections.Generic;
using Bralefen.User;
using Bralefen.User.TreasureChest;
using StandIn;
using Xunit;

namespace Bralefen.Tests
{
    /// <summary>
    /// TreasureChestModel through connected user clients against the stand-in's chests
    /// (data/chests.json). The host is shared by the test process, so each job works on chests of
    /// its own and the tests hold whatever order they run in.
    /// </summary>
    public class ChestTests : IDisposable
    {
        /// <summary>
        /// Records callbacks in arrival order: a response as "Name RESULT", also kept in responses
        /// so its prize and result can be read, and an update as "Name index kind". Tests compare
        /// these exact strings, so changing the format breaks every assertion on events.
        /// </summary>
        private class Handler : ITreasureChestHandler
        {
            public List<string> events = new List<string>();
            public List<TreasureChestResponse> responses = new List<TreasureChestResponse>();
            private void R(string name, TreasureChestResponse r) { events.Add(name + " " + r.result); responses.Add(r); }
            private void U(string name, TreasureChestUpdate u) { events.Add(name + " " + u.index + " " + u.kind); }
            public void OnChestDeleted(TreasureChestResponse r) { R("Deleted", r); }
            public void OnChestMoved(TreasureChestResponse r) { R("Moved", r); }
            public void OnChestBought(TreasureChestResponse r) { R("Bought", r); }
            public void OnChestOpened(TreasureChestResponse r) { R("Opened", r); }
            public void OnChestSold(TreasureChestResponse r) { R("Sold", r); }
            public void OnChestSoldCancel(TreasureChestResponse r) { R("SoldCancel", r); }
            public void OnChestNewed(TreasureChestUpdate u) { U("ChestNewed", u); }
            public void OnChestExpired(TreasureChestUpdate u) { U("ChestExpired", u); }
            public void OnChestBeBought(TreasureChestUpdate u) { U("BeBought", u); }
            public void OnKeyNewed(TreasureChestUpdate u) { U("KeyNewed", u); }
            public void OnGridUpdated(TreasureChestUpdate u) { U("GridUpdated", u); }
            public void OnChestUpdated(TreasureChestUpdate u) { U("ChestUpdated", u); }
            public void OnKeyUpdated(TreasureChestUpdate u) { U("KeyUpdated", u); }
            public void OnTradingUpdated(TreasureChestUpdate u) { U("TradingUpdated", u); }
        }

        /// <summary>
        /// Every client this test connected, so that Pump can drive them all and Dispose can close
        /// them. xUnit builds a new instance for each test, so the list holds only one test's
        /// clients.
        /// </summary>
        private readonly List<IUserClient> m_clients = new List<IUserClient>();

        public void Dispose()
        {
            m_clients.ForEach(c => c.Disconnect());
        }

        private TreasureChestModel Model(string userName, out Handler handler)
        {
            // The password is the user name followed by "pw". The test fails here if the
            // connection is not up.
            IUserClient client = UserClientSupport.Connect(userName, userName + "pw");
            Assert.True(client.IsConnected());
            m_clients.Add(client);
            var model = new TreasureChestModel(client);
            model.Initial(handler = new Handler());
            return model;
        }

        /// <summary>A model whose chests and keys have arrived.</summary>
        private TreasureChestModel Loaded(string userName, out Handler handler)
        {
            TreasureChestModel model = Model(userName, out handler);
            // An out parameter cannot be captured by a lambda, so it is copied to a local first.
            Handler h = handler;
            model.RequestChests();
            model.RequestKeys();
            // The wait needs both the chest list and the key list to have arrived. If it waited
            // for only one, the other's update could land in the test's events after the Clear
            // below.
            Pump(() => h.events.Exists(e => e.StartsWith("ChestUpdated")) && h.events.Exists(e => e.StartsWith("KeyUpdated")));
            // Cleared so that each test's event assertions start from its own requests.
            h.events.Clear();
            return model;
        }

        /// <summary>Runs every client's MainProcess until done holds (5 s at most).</summary>
        private void Pump(Func<bool> done)
        {
            // A false result from Poll fails the test here, before any assertion can look at state
            // that has only partly arrived.
            Assert.True(StandInFixture.Poll(done, () => m_clients.ForEach(c => c.MainProcess())));
        }

        /// <summary>
        /// Checks the grid first, then temporary, then expired. "none" means the chest is in none
        /// of the three lists, as after a delete, an open or a sale to another account.
        /// </summary>
        private static string Area(TreasureChestModel model, uint index)
        {
            return model.chests.Exists(c => c.index == index) ? "grid" : model.chestsTemporary.Exists(c => c.index == index) ? "temporary"
                : model.chestsExpired.Exists(c => c.index == index) ? "expired" : "none";
        }

        [Fact]
        public void MaxGridIsAnsweredAndGrownByTheGridAddedPush()
        {
            Handler bob;
            TreasureChestModel model = Model("bob", out bob);
            model.RequestMaxGrid();
            // The service sends the stored grid size first and the GRID_ADDED push after it. So
            // the wait for 7 ends only once that push has been taken in.
            Pump(() => model.maxGrid == 7);
            Assert.Contains("GridUpdated 0 4294967295", bob.events);
        }

        [Fact]
        public void ChestsRefuseADuplicateIndexWithoutKeepingIt()
        {
            var chests = new Chests();
            chests.AddChest(new TreasureChest { index = 3 });
            // The duplicate index throws and leaves only the first chest, so removing that one
            // chest leaves the set empty.
            Assert.ThrowsAny<ArgumentException>(() => chests.AddChest(new TreasureChest { index = 3 }));
            chests.RemoveChest(chests.GetChest(3));
            Assert.Empty(chests.Get());
        }

        [Fact]
        public void ChestListIsSortedIntoGridTemporaryAndExpired()
        {
            Handler alice;
            TreasureChestModel model = Model("alice", out alice);
            model.RequestChests();
            Pump(() => alice.events.Count > 0);
            // The chest indexes and their areas come from alice's entries in data/chests.json, so
            // editing that file changes these expectations.
            Assert.Equal(new[] { "grid", "grid", "temporary", "expired" }, new[] { Area(model, 12), Area(model, 19), Area(model, 17), Area(model, 14) });
            // A whole chest list raises a single ChestUpdated and no event for each chest.
            Assert.Equal(new[] { "ChestUpdated 0 4294967295" }, alice.events);
        }

        [Fact]
        public void KeysAreCountedByKind()
        {
            Handler bob;
            TreasureChestModel model = Model("bob", out bob);
            model.RequestKeys();
            Pump(() => bob.events.Contains("KeyUpdated 0 4294967295"));
            // Keys are counted by kind at array positions 0 to 5. Bob's data holds one key of kind
            // 3.
            Assert.Equal(new uint[] { 0, 0, 0, 1, 0, 0 }, model.keys);
        }

        [Fact]
        public void MarketListHoldsTheListingsOfTheKindAsked()
        {
            Handler alice;
            TreasureChestModel model = Model("alice", out alice);
            // The service filters by kind and also leaves out listings whose chest has expired.
            // Kind NONE would return every live listing.
            model.RequestTradingList((TreasureChestKind)2);
            Pump(() => alice.events.Count > 0);
            Trading trading = Assert.Single(model.tradingList);
            // The price is the listed chest's sellCost, and the nickname is taken from the
            // seller's host account.
            Assert.Equal(new object[] { 21u, 80u, "Bob" }, new object[] { trading.chestIndex, trading.price, trading.sellerNickname });
            Assert.Equal(new[] { "TradingUpdated 0 2" }, alice.events);
        }

        [Fact]
        public void OpeningSpendsAKeyAndShowsThePrizeAndIsRefusedWithoutAKey()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            uint keys = model.keys[1];
            model.RequestOpenChest(11);
            // Both requests are sent before pumping, so the service judges chest 12 after chest 11
            // has spent its key.
            model.RequestOpenChest(12);
            Pump(() => alice.responses.Count == 2);
            Assert.Equal(new[] { "Opened SUCCESS", "Opened UNDEF" }, alice.events);
            TreasureChestResponse opened = alice.responses[0];
            Assert.Equal(new object[] { "Gold coins", 100u, true }, new object[] { opened.prize.itemName, opened.prize.amount, opened.light });
            // Chest 11 has left every list, and the refused chest 12 stays in the grid.
            Assert.Equal(new object[] { keys - 1, "none", "grid" }, new object[] { model.keys[1], Area(model, 11), Area(model, 12) });
        }

        [Fact]
        public void MoveTakesATemporaryChestIntoTheGrid()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            model.RequestMoveChest(13);
            // Chest 12 is already in the grid, so it fails the service's check that the chest is
            // not yet used.
            model.RequestMoveChest(12);
            Pump(() => alice.responses.Count == 2);
            Assert.Equal(new[] { "Moved SUCCESS", "Moved UNDEF" }, alice.events);
            Assert.Equal("grid", Area(model, 13));
            Assert.True(model.FindChest(13).isUsed);
        }

        [Fact]
        public void DeleteRemovesAChest()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            model.RequestDeleteChest(16);
            Pump(() => alice.responses.Count == 1);
            Assert.Equal(new[] { "Deleted SUCCESS", "none" }, new[] { alice.events[0], Area(model, 16) });
        }

        [Fact]
        public void SellListsAGridChestAtItsSellCostAndCancelTakesItOff()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            model.RequestTradingList(TreasureChestKind.NONE);
            // This reply raises a single TradingUpdated, which stays first in the events asserted
            // below.
            Pump(() => alice.events.Count == 1);
            model.RequestSellChest(15);
            // The service refuses to delete a chest while it is on sale.
            model.RequestDeleteChest(15);
            Pump(() => alice.responses.Count == 2);
            Assert.Contains(model.tradingList, t => t.chestIndex == 15 && t.price == 45 && t.sellerNickname == "Alice");
            Assert.True(model.FindChest(15).isOnTrading);

            model.RequestCancelSellChest(15);
            // Listing 21 belongs to Bob, so cancelling it as alice fails the seller check.
            model.RequestCancelSellChest(21);
            Pump(() => alice.responses.Count == 4);
            Assert.Equal(new[] { "TradingUpdated 0 0", "Sold SUCCESS", "Deleted UNDEF", "SoldCancel SUCCESS", "SoldCancel UNDEF" }, alice.events);
            Assert.DoesNotContain(model.tradingList, t => t.chestIndex == 15);
            Assert.False(model.FindChest(15).isOnTrading);
        }

        [Fact]
        public void BuyMovesTheChestToTheBuyerAndTellsTheSeller()
        {
            Handler alice, bob;
            TreasureChestModel buyer = Loaded("alice", out alice);
            TreasureChestModel seller = Loaded("bob", out bob);
            buyer.RequestBuyChest(23);
            // Bob's open connection receives SOLD_NOTIFY, which shows up here as BeBought with
            // chest 23 and kind 4. The wait covers both accounts.
            Pump(() => alice.responses.Count == 1 && bob.events.Contains("BeBought 23 4"));
            Assert.Equal(new object[] { "Bought SUCCESS", "grid", (byte)1, "none" },
                new object[] { alice.events[0], Area(buyer, 23), buyer.FindChest(23).tradeTimes, Area(seller, 23) });

            // The listing was removed by the first purchase, so a second buy finds no listing and
            // gets UNDEF.
            seller.RequestBuyChest(23);
            Pump(() => bob.responses.Count == 1);
            Assert.Equal(TreasureChestOperationAckType.UNDEF, bob.responses[0].result);
        }

        [Fact]
        public void GrantedChestAndKeysArriveAsNew()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            // The service is taken from the host shared by the test process. The pushes reach
            // alice only while account 1001 is hers.
            var service = (TreasureChestService)StandInFixture.host.baseServer.services.Find(s => s is TreasureChestService);
            uint index = service.GrantChest(1001, (TreasureChestKind)5);
            service.GrantKeys(1001, (ChestKeyKind)5, 3);
            // Four events are expected: the granted chest raises ChestNewed and then a list
            // update, and the keys raise KeyNewed and then KeyUpdated.
            Pump(() => alice.events.Count == 4);
            Assert.Equal(new[] { "ChestNewed " + index + " 5", "ChestUpdated 0 4294967295", "KeyNewed 5 4294967295", "KeyUpdated 0 4294967295" }, alice.events);
            // A granted chest is created unused, so it lands in temporary. Kind 5 ends at 3 keys,
            // which assumes alice held none of that kind before.
            Assert.Equal(new object[] { "temporary", 3u }, new object[] { Area(model, index), model.keys[5] });
        }

        [Fact]
        public void ExpirySweepMovesChestsPastTheirEndOnceServerTimeIsKnown()
        {
            Handler alice;
            TreasureChestModel model = Loaded("alice", out alice);
            model.CheckIfChestsExpired();
            // Until a server time has arrived, the sweep leaves chest 19 in the grid.
            Assert.Equal("grid", Area(model, 19));

            model.RequestServerTime();
            // The sweep is rerun inside the poll because the time reply is taken in only during
            // MainProcess.
            Pump(() => { model.CheckIfChestsExpired(); return Area(model, 19) == "expired"; });
            // Chest 12 is not yet past its end, so it stays in the grid.
            Assert.Equal("grid", Area(model, 12));
        }
    }
}
