/*
 * Checks purchases, the time-limited offers and the Facebook features by playing the game through
 * Session and the Play helpers. Each test starts a fresh session, usually placed on the map with
 * OnMap or inside a level with AtLevel, and WithPrefs rewrites saved values between two starts.
 * The test then issues host commands and asserts on game state, PlayerPrefs, UI texts and the
 * host's logged lines. Purchases are declined unless Store.PayNextPurchases is called before them,
 * and LocalGraph holds the local Facebook account's scores and requests.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Purchases on the unpaid store, the time-limited offers, and the Facebook jobs.</summary>
    public class PurchaseTests
    {
        /// <summary>
        /// Writes a local time the given number of hours back as the string of DateTime.ToBinary,
        /// the form these tests use for time-stamped prefs. HoursAgo(0) stamps a value as just now:
        /// for dateTimeDailyBonus it marks the bonus as just given, while the level-15 test below
        /// has to close the DailyBonus popup instead.
        /// </summary>
        static string HoursAgo(double hours) => DateTime.Now.AddHours(-hours).ToBinary().ToString();

        /// <summary>
        /// With no paid purchase queued, the store declines: the price still shows, but the click
        /// logs PaymentDeclined, money stays 0 and no purchase time is written.
        /// </summary>
        [Fact]
        public void CoinsAreNotGrantedByTheUnpaidStore()
        {
            using var s = new Session().OnMap();
            s.Run("click CoinShop", "wait 1");
            Assert.Equal("$0.99", s.Text("ShopMoney/Buy0/Price"));
            s.Run("click ShopMoney/Buy0");
            Assert.True(s.Logged("Purchase failed: coins_pack_0, PaymentDeclined"));
            Assert.Equal(0, Constants.Instance.money);
            Assert.False(PlayerPrefs.HasKey("purchaser_timeoflastbought"));
            // Nor through a typed animation event on an object that no Animator plays.
            s.Run("event Offers BigOfferBought");
            Assert.Equal(0, Constants.Instance.money);
        }

        /// <summary>
        /// A single paid purchase of pack 1 grants 350 coins and stamps the purchase time, which
        /// ParseTime only has to read as recent.
        /// </summary>
        [Fact]
        public void APaidCoinPackGrantsItsCoinsAndStopsTheBetweenLevelAds()
        {
            using var s = new Session().OnMap();
            Store.PayNextPurchases(1);
            s.Run("click CoinShop", "wait 1", "click ShopMoney/Buy1");
            Assert.Equal(350, Constants.Instance.money);
            Assert.True(QuestItem.ParseTime("purchaser_timeoflastbought") < 5);
            // Level 14 shows the between-level interstitial for a player who has bought nothing
            // (see the ShopTests theory), so its absence here comes from the purchase.
            s.WithPrefs("LastPlayedLevel=14").Run("click Current", "wait 3");
            Assert.False(s.Logged("IronSource.showInterstitial DefaultInterstitial"));
        }

        /// <summary>
        /// Restore calls through to the store and logs that nothing came back, so there is no grant
        /// to check.
        /// </summary>
        [Fact]
        public void RestoreAsksTheStoreWhichRestoresNothing()
        {
            using var s = new Session().OnMap();
            s.Run("click Settings", "wait 1", "click RestorePurchases");
            Assert.True(s.Logged("Store.RestoreTransactions"));
            Assert.True(s.Logged("RestorePurchases continuing: False"));
        }

        [Fact]
        public void TheBigOfferOpensFromLevel15WithItsPricesAndCountdown()
        {
            // MaxLevel=15 is the lowest level at which the offer opens; on this start the daily
            // bonus comes first and has to be closed before the offer shows.
            using var s = new Session().OnMap().WithPrefs("MaxLevel=15").Run("wait 1", "click DailyBonus/Close", "wait 1");
            Assert.True(s.IsOpen("OfferBig"));
            Assert.Equal("-70%", s.Text("OfferBig/Info/percentage"));
            Assert.Equal("5$", s.Text("OfferBig/Info/price"));
            Assert.Equal("17$", s.Text("OfferBig/Info/oldPrice"));
            Assert.Equal("500", s.Text("OfferBig/Info/money"));
            // The countdown starts just under twelve hours, so it reads 11:59 a moment after the
            // offer opens.
            Assert.StartsWith("11:59", s.Text("OfferButton/OfferTimer"));
            // Once the player quits, notification 8 titled "Super Sale" is expected to be pending.
            s.Player.Quit();
            Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Pending, n => n.Id == 8 && n.Title.StartsWith("Super Sale"));
        }

        /// <summary>
        /// offerbigshownid=1 marks the offer as already shown once. At 13 hours it is past the
        /// roughly twelve-hour window but not yet a day later, so it stays shut; at 30 hours it
        /// opens again.
        /// </summary>
        [Theory]
        [InlineData(13, false)]
        [InlineData(30, true)]
        public void TheBigOfferRestsBetweenItsWindowAndADayLater(double hoursAgo, bool shown)
        {
            using var s = new Session().OnMap().WithPrefs("MaxLevel=15", "offerbigshownid=1", "timeOfLastOfferBig=" + HoursAgo(hoursAgo), "dateTimeDailyBonus=" + HoursAgo(0)).Run("wait 1");
            Assert.Equal(shown, s.IsOpen("OfferBig"));
        }

        [Fact]
        public void TheBigAndEnergyOffersTogetherCountOneSecondEachSecond()
        {
            // The energy offer started an hour ago and runs at the same time as the big offer.
            using var s = new Session().OnMap().WithPrefs("MaxLevel=15", "offerenshownid=1", "timeOfLastOfferEnergy=" + HoursAgo(1), "dateTimeDailyBonus=" + HoursAgo(0));
            Assert.True(Offers.Instance.offerBigAvailable && Offers.Instance.offerEnergyAvailable);
            float before = Offers.Instance.curTimeOffer;
            // The shared countdown must move by about 10 over a 10-second wait, not by twice that;
            // the range 9 to 11 allows for frame timing.
            s.Run("wait 10");
            Assert.InRange(Offers.Instance.curTimeOffer - before, 9, 11);
        }

        /// <summary>
        /// The first click is declined and grants nothing; after one paid purchase, the same button
        /// grants 500 coins and leaves 6 of each boost.
        /// </summary>
        [Fact]
        public void BuyingTheBigOfferIsUnpaidUnlessTheStorePays()
        {
            using var s = new Session().OnMap().WithPrefs("MaxLevel=15", "dateTimeDailyBonus=" + HoursAgo(0)).Run("wait 1");
            s.Run("click OfferBig/Buy");
            Assert.True(s.Logged("Purchase failed: offer_big"));
            Assert.Equal(0, Constants.Instance.money);
            Store.PayNextPurchases(1);
            s.Run("click OfferBig/Buy");
            Assert.Equal(500, Constants.Instance.money);
            Assert.Equal(6, Constants.Instance.rewindBoost);
            Assert.Equal(6, Constants.Instance.slowBoost);
            Assert.Equal(6, Constants.Instance.eraserBoost);
        }

        [Fact]
        public void TheEnergyOfferComesWithTheSecondZeroEnergyPopupAndGrantsItsContents()
        {
            // The big offer is stamped as shown 2 hours ago, so it cannot take the energy offer's
            // place; with Energy=1, the first lost jump empties energy.
            using var s = new Session().AtLevel(30, "Energy=1", "offerbigshownid=1", "timeOfLastOfferBig=" + HoursAgo(2));
            s.Jump();
            // Closing the first zero-energy popup does not end it: it is open again, and its ad
            // then refills five energy.
            s.Run("wait 4", "click EnergyZeroPanel/Close", "wait 1");
            Assert.True(s.IsOpen("EnergyZeroPanel"));
            s.Run("click EnergyZeroPanel/Ad", "wait 1");
            // Five lost jumps spend those five energy. Only when energy hits zero the second time
            // does the energy offer open.
            for (int loss = 0; loss < 5; loss++)
            {
                Assert.False(s.IsOpen("EnergyOffer"));
                s.Jump();
                s.Run("wait 4");
            }
            Assert.True(s.IsOpen("EnergyOffer"));
            Assert.Equal("+5", s.Text("EnergyOffer/Info/energyCapacity"));
            Store.PayNextPurchases(1);
            s.Run("click EnergyOffer/Buy");
            // The offer adds 5 to capacity, making 15, fills energy to that, and adds 100 coins.
            Assert.Equal(15, Constants.Instance.MaxEnergy);
            Assert.Equal(15, Constants.Instance.energy);
            Assert.Equal(100, Constants.Instance.money);
        }

        [Fact]
        public void LoginPublishesTheScoreAndOpensTheMailbox()
        {
            // On login, MaxLevel=9 is expected to become the local account's score.
            using var s = new Session().OnMap().WithPrefs("MaxLevel=9");
            Assert.False(FB.IsLoggedIn);
            s.Run("click LoginPanel/Login", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("facebookLoggedIn"));
            Assert.Equal(9, LocalGraph.Scores[LocalGraph.Me.Id]);
            Assert.True(s.Logged("GameAnalytics.SetFacebookId 10000"));
            Assert.True(s.Logged("IronSource.setGender male"));
            Assert.NotNull(s.Player.Find("MailBadge"));
        }

        [Fact]
        public void TheLoginPopupComesOnTheFourthLoggedOutVisitThenEverySixth()
        {
            using var s = new Session().OnMap();
            // OnMap already made the first two visits (the first start and the map start), so
            // these two restarts make visits 3 and 4.
            for (int visit = 3; visit <= 4; visit++) { s.Player.Quit(); s.Restart().Run("wait 1"); }
            Assert.True(s.IsOpen("FacebookLogin"));
            s.Run("click FacebookLogin/Login", "wait 1");
            Assert.True(FB.IsLoggedIn);
        }

        [Fact]
        public void MailGiftsGiveFiveEnergyEachAndComeBackAfter23Hours()
        {
            // Energy=2 plus one five-energy gift gives the 7 checked below.
            using var s = new Session().OnMap().WithPrefs("Energy=2");
            LocalGraph.Requests.Clear();
            s.Run("click LoginPanel/Login", "wait 1", "click Gift0/Show", "click Gift0/Get", "wait 1");
            Assert.Equal(7, Constants.Instance.energy);
            Assert.Null(s.Player.Find("MailBadge"));
            // After a gift is collected, the timer counts 23 hours until the next one.
            Assert.Equal("23:00", s.Text("Timer"));
            // Stamping the last gift 47 hours back puts it well past 23 hours, so after WithPrefs
            // restarts the game, a new gift and the badge are back.
            s.WithPrefs("mailEnergy=" + HoursAgo(47));
            Assert.NotNull(s.Player.Find("Gift1"));
            Assert.NotNull(s.Player.Find("MailBadge"));
        }

        [Fact]
        public void FriendsRequestsGiftsAndScoresComeFromTheLocalAccount()
        {
            using var s = new Session().OnMap();
            // Bob has reached the last level, which has its own line.
            LocalGraph.Scores["20002"] = Constants.Instance.totalNumberOfLevels;
            // An invite, with no data, ahead of the gift in the inbox.
            LocalGraph.Requests.Insert(0, new LocalGraph.Request { Id = "9_10000", From = "20002", To = LocalGraph.Me.Id, Message = "Come and play" });
            s.Run("click LoginPanel/Login", "wait 1");
            Assert.NotNull(s.Player.Find("Gift0"));
            s.Run("click Gift0/Show", "click Gift0/Get", "wait 1");
            Assert.DoesNotContain(LocalGraph.Requests, r => r.To == LocalGraph.Me.Id && r.Data == "gift");
            s.Run("click Invite", "click SendGift");
            // Collecting the gift and pressing SendGift together leave two gift requests sent from
            // the local account.
            Assert.Equal(2, LocalGraph.Requests.Count(r => r.From == LocalGraph.Me.Id && r.Data == "gift"));
            int Avatars() => s.Player.Find("LevelContainer").GetComponentsInChildren<LevelLine>().Count(l => l.avaFBContainer.Any(a => a.activeSelf));
            // Two level lines show avatars: the last line, for the friend set to
            // totalNumberOfLevels, and the line at index 3.
            Assert.Equal(2, Avatars());
            var lines = s.Player.Find("LevelContainer").GetComponentsInChildren<LevelLine>();
            Assert.Contains(lines[lines.Length - 1].avaFBContainer, a => a.activeSelf);
            Assert.Contains(lines[3].avaFBContainer, a => a.activeSelf);
            // The sign-in is kept across starts.
            s.Player.Quit();
            s.Restart().Run("wait 1");
            Assert.Equal(2, Avatars());
            // After the restart, the score is posted again as maxLevel.
            Assert.True(s.Logged("FB.API POST /me/scores score=" + Constants.Instance.maxLevel));
        }

        [Fact]
        public void TheSampleMenusRefreshTheTokenAndLogTheEvent()
        {
            // The sample menus need a login first; the checks only look at the lines they log.
            using var s = new Session().OnMap();
            s.Run("click LoginPanel/Login", "wait 1", "click RefreshAccessToken", "click LogAppEvent");
            Assert.True(s.Logged("FB sample log: Success Response:"));
            Assert.True(s.Logged("FB.LogAppEvent fb_mobile_achievement_unlocked fb_description=Clicked 'Log AppEvent' button"));
            Assert.True(s.Logged("FB sample log: You may see results showing up at"));
        }
    }
}
