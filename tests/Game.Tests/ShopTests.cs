/*
 * Checks the in-level shops, zero energy, the ads, popup order and pause by placing a session in a
 * level with AtLevel and chosen saved values. Each test clicks panels by path and asserts on
 * Constants.Instance, PlayerPrefs, the Animator "Open" state and the host's logged lines. Energy
 * is run down by jumping with no landing and then waiting, wins come from Play.WinLevel, and
 * IronSource.CloseNextVideoEarly and FailNextInterstitialLoad set up the next video so that it
 * pays nothing or its interstitial fails to load.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's shops, zero energy, the rewarded and between-level ads, popups and pause.</summary>
    public class ShopTests
    {
        [Fact]
        public void CoinsBuyEnergyPacksAtTheirPrices()
        {
            // Starting at Money=150 and Energy=4: Buy0 costs 30 and fills energy to 10, and Buy1
            // adds 5 to capacity, making 15, and fills energy. 150 - 30 leaves 120, so ending at
            // 20 means Buy1 costs 100.
            using var s = new Session().AtLevel(2, "Money=150", "Energy=4");
            s.Run("click EnergyShop", "wait 1");
            Assert.True(s.IsOpen("ShopEnergy"));
            Assert.Equal("30", s.Text("ShopEnergy/Buy0/Price"));
            Assert.Equal("FULL", s.Text("ShopEnergy/Buy0/Quantity"));
            Assert.Equal("+5", s.Text("ShopEnergy/Buy1/Quantity"));
            s.Run("click ShopEnergy/Buy0");
            Assert.Equal(10, Constants.Instance.energy);
            s.Run("click ShopEnergy/Buy1");
            Assert.Equal(15, Constants.Instance.MaxEnergy);
            Assert.Equal(15, Constants.Instance.energy);
            Assert.Equal(20, PlayerPrefs.GetInt("Money"));
            Assert.Equal("20", s.Text("GamePanel/Money"));
            Assert.True(s.Logged("audio: PlayOneShot buyItem"));
        }

        [Theory]
        [InlineData("RewindBoost", "ShopRewind", 1, 90, 5)]
        [InlineData("SlowBoost", "ShopSlow", 1, 90, 5)]
        [InlineData("EraserBoost", "ShopEraser", 0, 30, 1)]
        public void CoinsBuyBoostPacksAndTooFewCoinsOpenTheCoinShop(string boost, string shop, int pack, int price, int quantity)
        {
            // Starting with 100 coins, a pack leaves 100 - price; for example, rewind pack 1 at 90
            // leaves 10. That is too few for Buy2, which grants nothing, closes the boost shop and
            // opens the coin shop instead.
            using var s = new Session().AtLevel(2, "Money=100", boost + "=0");
            if (boost == "RewindBoost") s.Run("press Jump", "release Jump", "wait 0.2", "hit Ball Circle1", "wait 0.2");
            s.Run("click " + boost, "wait 1");
            Assert.True(s.IsOpen(shop));
            Assert.Equal(price.ToString(), s.Text(shop + "/Buy" + pack + "/Price"));
            s.Run("click " + shop + "/Buy" + pack);
            Assert.Equal(quantity, PlayerPrefs.GetInt(boost));
            Assert.Equal(100 - price, PlayerPrefs.GetInt("Money"));
            s.Run("click " + shop + "/Buy2", "wait 1");
            Assert.Equal(quantity, PlayerPrefs.GetInt(boost));
            Assert.True(s.IsOpen("ShopMoney"));
            Assert.False(s.IsOpen(shop));
            Assert.True(s.Logged("audio: PlayOneShot noMoney"));
        }
    
        [Fact]
        public void ZeroEnergyOpensThePopupWhoseAdGivesFiveEnergy()
        {
            // With one energy, a jump with no landing plus a 4-second wait loses it and opens the
            // popup.
            using var s = new Session().AtLevel(2, "Energy=1");
            s.Jump();
            s.Run("wait 4");
            Assert.True(s.IsOpen("EnergyZeroPanel"));
            s.Run("click EnergyZeroPanel/Ad", "wait 1");
            Assert.True(s.Logged("IronSource.showRewardedVideo ZeroEnergy"));
            Assert.Equal(5, Constants.Instance.energy);
            Assert.False(s.IsOpen("EnergyZeroPanel"));
            // One second after closing, the panel is gone from the scene rather than just shut.
            s.Run("wait 1");
            Assert.Null(s.Player.Find("EnergyZeroPanel"));
        }

        [Fact]
        public void ZeroEnergyShopButtonOpensTheEnergyShop()
        {
            using var s = new Session().AtLevel(2, "Energy=1");
            s.Jump();
            s.Run("wait 4", "click EnergyZeroPanel/Shop", "wait 1");
            Assert.True(s.IsOpen("ShopEnergy"));
            Assert.False(s.IsOpen("EnergyZeroPanel"));
        }

        [Fact]
        public void WinPanelAdGivesTheStarsEnergyOnceMore()
        {
            // Energy goes from 5 to 8 on the win, so the level paid 3 stars; the ad then adds the
            // same 3 again, making 11.
            using var s = new Session().AtLevel(2, "Energy=5");
            s.WinLevel(2);
            Assert.Equal(8, Constants.Instance.energy);
            s.Run("click DoubleEnergyAd", "wait 1");
            Assert.Equal(11, Constants.Instance.energy);
            Assert.Null(s.Player.Find("DoubleEnergyAd"));
            // A video closed early gives nothing, and leaves nothing to pay twice on the next level.
            s.Run("click Next", "wait 3");
            s.WinLevel(3);
            int won = Constants.Instance.energy;
            IronSource.CloseNextVideoEarly();
            s.Run("click DoubleEnergyAd", "wait 1");
            Assert.Equal(won, Constants.Instance.energy);
            s.Run("click Next", "wait 3");
            // The paid video after the one closed early adds exactly this level's stars, with
            // nothing carried over from level 3.
            s.WinLevel(4);
            won = Constants.Instance.energy;
            s.Run("click DoubleEnergyAd", "wait 1");
            Assert.Equal(won + s.Model().StarsOnLevel, Constants.Instance.energy);
        }

        [Fact]
        public void CoinShopAdPlaysItsReward()
        {
            // With Money=0, ShopSlow/Buy0 opens the coin shop, where the Ad button is.
            using var s = new Session().AtLevel(2, "Money=0", "SlowBoost=0");
            s.Run("click SlowBoost", "wait 1", "click ShopSlow/Buy0", "wait 1", "click ShopMoney/Ad", "wait 1");
            Assert.True(s.Logged("IronSource.showRewardedVideo Item_Store"));
            Assert.True(s.Logged("particles: Play particleForMoneyShopAd"));
            // A later video closed before its end pays nothing, not the last prize again.
            IronSource.CloseNextVideoEarly();
            s.Run("click ShopMoney/Ad", "wait 1");
            // Over both videos, the reward plays once.
            Assert.Single(s.Player.Lines, l => l.Contains("particles: Play particleForMoneyShopAd"));
        }

        [Fact]
        public void AnInterstitialThatFailedToLoadIsLoadedAgainForTheNextVideo()
        {
            using var s = new Session().AtLevel(2, "Money=0", "SlowBoost=0");
            // The failed load has to be retried: even so, both videos are followed by an
            // AfterVideo interstitial.
            IronSource.FailNextInterstitialLoad();
            s.Run("click SlowBoost", "wait 1", "click ShopSlow/Buy0", "wait 1", "click ShopMoney/Ad", "wait 1", "click ShopMoney/Ad", "wait 1");
            Assert.Equal(2, s.Player.Lines.Count(l => l.Contains("IronSource.showInterstitial AfterVideo")));
        }

        [Theory]
        [InlineData(14, false, true)]
        [InlineData(15, false, false)]
        [InlineData(14, true, false)]
        public void InterstitialEveryFifthLevelPast13UnlessSomethingWasBought(int level, bool bought, bool shown)
        {
            // A purchase time of now, in the ToBinary form used for purchaser_timeoflastbought.
            var saved = bought ? new[] { "purchaser_timeoflastbought=" + System.DateTime.Now.ToBinary() } : new string[0];
            using var s = new Session().AtLevel(level, saved);
            // The level start checked here is AtLevel's "click Current". Levels 14 and 15 split on
            // the every-fifth-level rule, and a purchase removes the ad at 14.
            Assert.Equal(shown, s.Logged("IronSource.showInterstitial DefaultInterstitial"));
        }

        [Fact]
        public void ARewardedVideosPrizeIsPaidWhenTheInterstitialAfterItCloses()
        {
            using var s = new Session().AtLevel(2, "Energy=1");
            s.Jump();
            // Right after the ad, energy is still 0; the five arrive 0.6 seconds later, once the
            // AfterVideo interstitial has come.
            s.Run("wait 4", "click EnergyZeroPanel/Ad");
            Assert.Equal(0, Constants.Instance.energy);
            s.Run("wait 0.6");
            Assert.True(s.Logged("IronSource.showInterstitial AfterVideo"));
            Assert.Equal(5, Constants.Instance.energy);
        }

        [Fact]
        public void PopupsShowOneAtATimeInTurn()
        {
            // Three panels requested at once form a queue: each opens only after the one before it
            // closes, and at the end the game panel is back and play is not paused.
            using var s = new Session().AtLevel(2);
            var ui = s.Player.Find("UI").GetComponent<UIController>();
            ui.ShowPanel(ui.SettingsPanelAnimator);
            ui.ShowPanel(ui.EnergyZeroPanel);
            ui.ShowPanel(ui.EnergyOffer);
            s.Run("wait 1");
            Assert.True(s.IsOpen("SettingsPanel"));
            Assert.False(s.IsOpen("EnergyZeroPanel"));
            s.Run("click SettingsPanel/Close", "wait 1");
            Assert.True(s.IsOpen("EnergyZeroPanel"));
            Assert.False(s.IsOpen("EnergyOffer"));
            s.Run("click EnergyZeroPanel/Close", "wait 1");
            Assert.True(s.IsOpen("EnergyOffer"));
            s.Run("click EnergyOffer/Close", "wait 1");
            Assert.True(s.IsOpen("GamePanel"));
            Assert.False(s.Model().Pause);
        }

        [Fact]
        public void APopupHoldsTheSlowBoostAndPausesMoversAndJumps()
        {
            // While a popup is open, the slow boost waits with the time scale at 1, Pause holds,
            // the Mover stays still and a jump leaves the ball on FirstCircle. Closing the popup
            // applies the boost at 0.4 and the Mover moves again.
            using var s = new Session().AtLevel(4);
            s.Run("click SlowBoost", "click Settings", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(s.Model().Pause);
            var mover = s.Player.Find("Mover").transform.position;
            s.Run("press Jump", "release Jump", "wait 1");
            Assert.Equal(mover, s.Player.Find("Mover").transform.position);
            Assert.Equal("FirstCircle", s.Player.Find("Ball").transform.parent.name);
            s.Run("click SettingsPanel/Close", "wait 1");
            Assert.Equal(0.4f, Time.timeScale);
            Assert.NotEqual(mover, s.Player.Find("Mover").transform.position);
        }
    }
}
