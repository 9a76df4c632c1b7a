// Scene 1 "NewMain": the level. The TeldefenApp with its model, view and controllers; the level items
// are built by ControllerTeldefen from the level file under Resources/NewLevels.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        static void NewMain()
        {
            var cam = MainCamera();
            cam.orthographicSize = 5;
            var blur = cam.gameObject.AddComponent<Blur>();
            blur.enabled = false;
            cam.gameObject.AddComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
            cam.gameObject.AddComponent<CameraFilterPack_VHS_Tracking>().enabled = false;
            var actionCamera = cam.gameObject.AddComponent<ActionCamera>();
            actionCamera.velocityOfZoom = 1; actionCamera.velocityOfTranslate = 2; actionCamera.minZoom = 4;
            actionCamera.minDistanceToTranslate = 1; actionCamera.maxPos = new Vector2(2, 3); actionCamera.minPos = new Vector2(-2, -3);
            actionCamera.velocityOfBgScale = 0.1f; actionCamera.velocityOfBgTranslate = 0.5f;
            actionCamera.bg = Go("Background").transform;

            var app = Add<TeldefenApp>("Game");
            var model = Add<ModelTeldefen>("Model", app.transform);
            Model(model);
            Add<ViewTeldefen>("View", app.transform);
            var controller = Add<ControllerTeldefen>("Controller", app.transform);
            controller.levelHandler = controller.gameObject.AddComponent<LevelHandler>();
            controller.minPosOfDead = new Vector2(-6, -9);
            controller.maxPosOfDead = new Vector2(6, 9);

            var uiGo = Ui("UI", app.transform);
            uiGo.AddComponent<Canvas>();
            uiGo.AddComponent<ScreenManager>();
            var ui = uiGo.AddComponent<UIController>();
            controller.ui = ui;
            controller.rewindInfo = uiGo.AddComponent<RewindBoostInfo>();
            var slow = uiGo.AddComponent<SlowBoostInfo>();
            var eraser = uiGo.AddComponent<EraserBoostInfo>();
            var faces = uiGo.AddComponent<UIFaceController>();
            faces.levels = new[] { 10, 20, 30 };
            Fill(faces);
            ui.screenManager = uiGo.GetComponent<ScreenManager>();
            ui.blurCamera = blur;
            var music = UiMusic(uiGo.transform);
            Fill(music);

            // The game panel: HUD texts, the jump button and the three boosts.
            ui.GamePanelAnimator = Panel("GamePanel", uiGo.transform, true);
            var game = ui.GamePanelAnimator.transform;
            ui.GamePanel = game.gameObject;
            ui.Energy = Text("Energy", game);
            ui.Money = Text("Money", game);
            ui.levelNumberInGame = Text("Level", game);
            ui.moneyTextBoosts = new[] { ui.Money };
            ui.energyTextBoosts = new[] { ui.Energy };
            Ui("Jump", game).AddComponent<JUMPButton>();
            ui.RewindBoost = Button("RewindBoost", game, controller.rewindInfo.RewindBoostClicked).gameObject;
            ui.RewindText = Text("RewindText", ui.RewindBoost.transform);
            ui.SlowBoost = Button("SlowBoost", game, slow.SlowClicked).gameObject;
            ui.SlowText = Text("SlowText", ui.SlowBoost.transform);
            ui.EraserBoost = Button("EraserBoost", game, eraser.EraserClicked).gameObject;
            ui.EraserText = Text("EraserText", ui.EraserBoost.transform);
            ui.dieBlackScreen = Image("DieBlackScreen", uiGo.transform);
            ui.blackImg = Image("BlackImg", uiGo.transform);

            // The win panel, with its stars, recruits and buttons.
            ui.WinPanelAnimator = Panel("WinPanel", uiGo.transform, true);
            var win = ui.WinPanelAnimator.transform;
            ui.WinPanel = win.gameObject;
            ui.levelTitle = Text("Title", win);
            ui.TimeText = Text("Time", win);
            ui.Description = Text("Description", win);
            var starGo = Ui("Stars", win);
            var star = starGo.AddComponent<StarAppearence>();
            star.stars = new[] { Image("Star1", starGo.transform, false).gameObject, Image("Star2", starGo.transform, false).gameObject, Image("Star3", starGo.transform, false).gameObject };
            star.energyText = Text("StarEnergy", starGo.transform);
            ui.Star = star;
            win.gameObject.AddComponent<WinPanelStars>().Star = star;
            var recruits = win.gameObject.AddComponent<RecruitsWinPanel>();
            recruits.model = model;
            recruits.controller = controller;
            recruits.warriors = new Image[6];
            for (int i = 0; i < recruits.warriors.Length; i++)
            {
                recruits.warriors[i] = Image("Warrior" + i, win);
                Image("Body", recruits.warriors[i].transform, false);
                Go("Particles", recruits.warriors[i].transform).AddComponent<ParticleSystem>();
            }
            // One head a special type, from EnumTypeOfObject.Freeze on.
            recruits.headSprites = new Sprite[8];
            for (int i = 0; i < recruits.headSprites.Length; i++) recruits.headSprites[i] = Sprite("Head" + (EnumTypeOfObject)(i + 5));
            Fill(recruits);
            Button("Next", win, ui.NextLevel);
            Button("ToMap", win, ui.GoToMenu);
            Button("ToArmy", win, ui.GoToArmy);
            ui.AdAvailableDownPanel = Ui("AdAvailable", win, false);
            Button("DoubleEnergyAd", ui.AdAvailableDownPanel.transform, ui.ShowVideoForDoubleStars);
            ui.AdNotAvailableDownPanel = Ui("AdNotAvailable", win, false);

            // The popups, each closing back to the game, and the shops.
            var popups = uiGo.transform;
            ui.SettingsPanelAnimator = Popup("SettingsPanel", popups, ui.HidePanelReplaceWithGame);
            ui.SettingsPanel = ui.SettingsPanelAnimator.gameObject;
            Button("Settings", game, () => ui.ShowPanel(ui.SettingsPanelAnimator));
            Button("Sound", ui.SettingsPanel.transform, music.MuteWithButton);
            ui.EnergyZeroPanel = Popup("EnergyZeroPanel", popups, ui.HidePanelReplaceWithGame);
            Button("Ad", ui.EnergyZeroPanel.transform, ui.AdForEnergyClicked);
            Button("Shop", ui.EnergyZeroPanel.transform, ui.ShowEnergyShopInZeroEnergy);
            Button("EnergyShop", game, ui.ShopEnergyClicked);
            ui.EnergyOffer = Popup("EnergyOffer", popups, ui.HidePanelReplaceWithGame);
            Button("Buy", ui.EnergyOffer.transform, ui.OfferEnergyBuy);
            ui.ShopEnergyPanelAnimator = Shop("ShopEnergy", popups, ShopInfoPriceData.ShopType.energy, 2, ui.EnergyBuyClicked, ui.HidePanelReplaceWithGame);
            ui.ShopMoneyAnimator = Shop("ShopMoney", popups, ShopInfoPriceData.ShopType.money, 4, ui.MoneyBuyClicked, ui.HidePanelReplaceWithGame);
            var adForCoins = ui.ShopMoneyAnimator.gameObject.AddComponent<AdSetActive>();
            adForCoins.placementName = AdManager.VIDEO_FOR_SHOP;
            adForCoins.AdIsAvailable = Button("Ad", ui.ShopMoneyAnimator.transform, () => AdManager.Instance.ShowVideo(AdManager.VIDEO_FOR_SHOP)).gameObject;
            adForCoins.AdIsNOTAvailable = Ui("AdNotAvailable", ui.ShopMoneyAnimator.transform, false);
            controller.rewindInfo.Shop = Shop("ShopRewind", popups, ShopInfoPriceData.ShopType.rewind, 3, ui.RewindBoostBuyClicked, ui.HidePanelReplaceWithGame);
            slow.Shop = Shop("ShopSlow", popups, ShopInfoPriceData.ShopType.slow, 3, ui.SlowBoostBuyClicked, ui.HidePanelReplaceWithGame);
            eraser.Shop = Shop("ShopEraser", popups, ShopInfoPriceData.ShopType.eraser, 3, ui.EraserBoostBuyClicked, ui.HidePanelReplaceWithGame);
            controller.rewindInfo.Plus = Ui("Plus", ui.RewindBoost.transform, false);
            slow.Plus = Ui("Plus", ui.SlowBoost.transform, false);
            eraser.Plus = Ui("Plus", ui.EraserBoost.transform, false);
            controller.rewindInfo.VHCr = cam.GetComponent<CameraFilterPack_TV_VHS_Rewind>();
            controller.rewindInfo.VHCt = cam.GetComponent<CameraFilterPack_VHS_Tracking>();
            ui.EnergyAndMoneyTopPanel = Panel("EnergyAndMoneyTopPanel", uiGo.transform, true);

            Fill(ui);
            Fill(controller.rewindInfo);
            Fill(slow);
            Fill(eraser);
        }

        /// <summary>A popup with a close button; its closing animation ends after 0.3 s.</summary>
        static Animator Popup(string name, Transform parent, UnityEngine.Events.UnityAction close)
        {
            var popup = Panel(name, parent);
            popup.gameObject.AddComponent<PopUpCloseAnimation>();
            Button("Close", popup.transform, close);
            return popup;
        }

        /// <summary>A shop popup: one buy button a pack, each showing its price and quantity.</summary>
        static Animator Shop(string name, Transform parent, ShopInfoPriceData.ShopType type, int packs, System.Action<int> buy, UnityEngine.Events.UnityAction close)
        {
            var shop = Popup(name, parent, close);
            for (int n = 0; n < packs; n++)
            {
                int pack = n;
                var button = Button("Buy" + n, shop.transform, () => buy(pack));
                var info = button.gameObject.AddComponent<ShopInfoPriceData>();
                info.type = type;
                info.n = n;
                info.textPrice = Text("Price", button.transform);
                info.textQuantity = Text("Quantity", button.transform);
            }
            return shop;
        }

        static UIMusicManager UiMusic(Transform parent)
        {
            var music = parent.gameObject.AddComponent<UIMusicManager>();
            music.sourceSound = parent.gameObject.AddComponent<AudioSource>();
            var icon = Image("SoundIcon", parent);
            music.soundIcon = icon.gameObject.AddComponent<SwipeSpriteButton>();
            music.soundIcon.icon = icon;
            Fill(music.soundIcon);
            return music;
        }

        static void Model(ModelTeldefen model)
        {
            model.ForceOfJump = 223.455f;
            model.rotateVelocity = 120;
            model.SpeedRotatingMultiplier = 2;
            model.levelsBetweenBgs = 10;
            model.timeAnimationBomb = 1;
            model.timeOfDeadScreen = 1;
            model.SpeedOfBombWithMagnet = 2;
            model.GhostFade = 0.5f;
            model.NUMBER_OF_ROTATES_TO_GET_3STAR = 1;
            model.NUMBER_OF_ROTATES_TO_GET_2STAR = 2;
            model.currentLevelItems = new System.Collections.Generic.List<GameObject>();
            model.colorsOfMapIn = new ModelTeldefen.ColorOfMap[8];
            model.colorsOfMapOut = new ModelTeldefen.ColorOfMap[8];
            for (int m = 0; m < 8; m++)
            {
                model.colorsOfMapIn[m] = new ModelTeldefen.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
                model.colorsOfMapOut[m] = new ModelTeldefen.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
            }
            model.RUS = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/RUS");
            model.ENG = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/ENG");
            Fill(model);
        }
    }
}
