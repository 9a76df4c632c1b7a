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
        /// <summary>
        /// Builds the level scene's objects in a fixed order: the camera and its effects, the
        /// TeldefenApp root with its model and view, the UI canvas with every panel and popup, the
        /// managers, the tutorial and, last, ControllerTeldefen. The order matters because later
        /// steps read objects made earlier. The tutorial looks up the win panel's "Next" and
        /// "ToArmy" buttons, and the controller is handed the LevelHandler, UIController and
        /// RewindBoostInfo built above.
        /// </summary>
        static void NewMain()
        {
            var cam = MainCamera();
            cam.orthographicSize = 5;
            // The Blur is kept in a local and starts disabled. It is given to ui.blurCamera below,
            // and Tutorial fetches the same component again through Camera.main, which finds this
            // camera because MainCamera() tags it "MainCamera".
            var blur = cam.gameObject.AddComponent<Blur>();
            blur.enabled = false;
            // Both VHS filters are added disabled on the camera object. rewindInfo looks them up
            // later with cam.GetComponent, so they must be added to this object before that point.
            cam.gameObject.AddComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
            cam.gameObject.AddComponent<CameraFilterPack_VHS_Tracking>().enabled = false;
            cam.gameObject.AddComponent<CameraFilterPack_AAA_Blood>();
            cam.gameObject.AddComponent<CameraFilterPack_AAA_SuperComputer>();
            // Registers a factory under the name "CameraFilterPack_AAA_Blood1" that makes a blank
            // 256x256 texture carrying the same name.
            Resources.Register("CameraFilterPack_AAA_Blood1", () => new Texture2D(256, 256) { name = "CameraFilterPack_AAA_Blood1" });
            var actionCamera = cam.gameObject.AddComponent<ActionCamera>();
            actionCamera.velocityOfZoom = 1; actionCamera.velocityOfTranslate = 2; actionCamera.minZoom = 4;
            actionCamera.minDistanceToTranslate = 1; actionCamera.maxPos = new Vector2(2, 3); actionCamera.minPos = new Vector2(-2, -3);
            actionCamera.velocityOfBgScale = 0.1f; actionCamera.velocityOfBgTranslate = 0.5f;
            actionCamera.bg = Go("Background").transform;

            // The model and view sit under the "Game" object next to the controller and UI objects
            // built below. Model(model) assigns the model's tuning values right away, before any
            // later step hands the model on.
            var app = Add<TeldefenApp>("Game");
            var model = Add<ModelTeldefen>("Model", app.transform);
            Model(model);
            Add<ViewTeldefen>("View", app.transform);
            // ControllerTeldefen starts the level from its Start, so it is added last (below), after
            // every script whose Start sets up what the level's first notifications use.
            var controllerGo = Go("Controller", app.transform);
            // The LevelHandler goes on the controller object now, and ControllerTeldefen is added
            // to this same object at the end. The local is kept so it can be passed to
            // controller.levelHandler there.
            var levelHandler = controllerGo.AddComponent<LevelHandler>();

            var uiGo = Ui("UI", app.transform);
            // ScreenManager and UIController share the UI root object, so the GetComponent call
            // for ui.screenManager below finds this ScreenManager.
            uiGo.AddComponent<Canvas>();
            uiGo.AddComponent<ScreenManager>();
            var ui = uiGo.AddComponent<UIController>();
            var rewindInfo = uiGo.AddComponent<RewindBoostInfo>();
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
            // Panel returns the panel's Animator. Its transform is the parent for the HUD texts,
            // the jump button, the boosts and the tutorial's next button and text.
            var game = ui.GamePanelAnimator.transform;
            ui.GamePanel = game.gameObject;
            ui.Energy = Text("Energy", game);
            ui.Money = Text("Money", game);
            ui.levelNumberInGame = Text("Level", game);
            // Each boost text array holds the same Text object as ui.Money or ui.Energy, not a
            // copy, so writes through either reach one label.
            ui.moneyTextBoosts = new[] { ui.Money };
            ui.energyTextBoosts = new[] { ui.Energy };
            Ui("Jump", game).AddComponent<JUMPButton>();
            // The rewind button stays, with its lock and hand; what the code shows and hides is its
            // mark that a rewind is ready.
            var rewindButton = Button("RewindBoost", game, rewindInfo.RewindBoostClicked).transform;
            ui.RewindBoost = Ui("Ready", rewindButton, false);
            ui.RewindText = Text("RewindText", rewindButton);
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
            var winAnimation = win.gameObject.AddComponent<PopUpCloseAnimation>();
            winAnimation.OpenEvent = "InitStars";
            winAnimation.ShownEvent = "AnimateStars";
            ui.levelTitle = Text("Title", win);
            ui.TimeText = Text("Time", win);
            ui.Description = Text("Description", win);
            var starGo = Ui("Stars", win);
            var star = starGo.AddComponent<StarAppearence>();
            // StarAppearence.Init hides all three stars. Anim shows stars[i] only for i below
            // model.StarsOnLevel and scales each shown star from zero, one after another. With
            // StarsOnLevel = 2, Star1 and Star2 appear and Star3 stays hidden.
            star.stars = new[] { Image("Star1", starGo.transform, false).gameObject, Image("Star2", starGo.transform, false).gameObject, Image("Star3", starGo.transform, false).gameObject };
            star.energyText = Text("StarEnergy", starGo.transform);
            ui.Star = star;
            win.gameObject.AddComponent<WinPanelStars>().Star = star;
            var recruits = win.gameObject.AddComponent<RecruitsWinPanel>();
            recruits.model = model;
            recruits.warriors = new Image[8];
            // Eight warrior slots are made. Each is an image on the win panel with an inactive
            // Body image and a Particles child holding a ParticleSystem.
            for (int i = 0; i < recruits.warriors.Length; i++)
            {
                recruits.warriors[i] = Image("Warrior" + i, win);
                Image("Body", recruits.warriors[i].transform, false);
                Go("Particles", recruits.warriors[i].transform).AddComponent<ParticleSystem>();
            }
            // One head a special type, from EnumTypeOfObject.Freeze on.
            recruits.headSprites = new Sprite[8];
            // For i from 0 to 7 the loop casts 5 to 12 to EnumTypeOfObject, and the enum's
            // ToString completes the sprite name. For example, i = 0 gives "Head" plus the name of
            // member 5. A value with no named member would give its digits instead.
            for (int i = 0; i < recruits.headSprites.Length; i++) recruits.headSprites[i] = Sprite("Head" + (EnumTypeOfObject)(i + 5));
            Fill(recruits);
            // Tutorial finds "Next" and "ToArmy" with win.Find, which searches direct children
            // only, so these names and their parent must stay as they are.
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
            // The lambda is needed because ShowPanel takes the animator to open, while a button
            // action takes no argument.
            Button("Settings", game, () => ui.ShowPanel(ui.SettingsPanelAnimator));
            // This button calls the UI-root UIMusicManager's mute. The "Mute" button added later
            // on the same panel calls MusicManager's mute instead.
            Button("Sound", ui.SettingsPanel.transform, music.MuteWithButton);
            ui.EnergyZeroPanel = Popup("EnergyZeroPanel", popups, ui.HidePanelReplaceWithGame);
            Button("Ad", ui.EnergyZeroPanel.transform, ui.AdForEnergyClicked);
            Button("Shop", ui.EnergyZeroPanel.transform, ui.ShowEnergyShopInZeroEnergy);
            Button("EnergyShop", game, ui.ShopEnergyClicked);
            ui.EnergyOffer = Popup("EnergyOffer", popups, ui.HidePanelReplaceWithGame);
            var offerInfo = Ui("Info", ui.EnergyOffer.transform).AddComponent<OfferUISetter>();
            offerInfo.isBig = false;
            Fill(offerInfo);
            Button("Buy", ui.EnergyOffer.transform, ui.OfferEnergyBuy);
            ui.ShopEnergyPanelAnimator = Shop("ShopEnergy", popups, ShopInfoPriceData.ShopType.energy, 2, ui.EnergyBuyClicked, ui.HidePanelReplaceWithGame);
            // Four coin packs, matching the four store ids in Purchaser.shopMoneyIDs, which
            // BuyShopItem indexes by pack number.
            ui.ShopMoneyAnimator = Shop("ShopMoney", popups, ShopInfoPriceData.ShopType.money, 4, ui.MoneyBuyClicked, ui.HidePanelReplaceWithGame);
            // AdSetActive on the coin shop receives the shop placement name and two objects. One
            // is an "Ad" button that shows that placement's video; the other is an inactive
            // "AdNotAvailable" object.
            var adForCoins = ui.ShopMoneyAnimator.gameObject.AddComponent<AdSetActive>();
            adForCoins.placementName = AdManager.VIDEO_FOR_SHOP;
            adForCoins.AdIsAvailable = Button("Ad", ui.ShopMoneyAnimator.transform, () => AdManager.Instance.ShowVideo(AdManager.VIDEO_FOR_SHOP)).gameObject;
            adForCoins.AdIsNOTAvailable = Ui("AdNotAvailable", ui.ShopMoneyAnimator.transform, false);
            // Each boost shop's Animator is stored on its boost info component. The boost's
            // inactive Plus mark is created right after.
            rewindInfo.Shop = Shop("ShopRewind", popups, ShopInfoPriceData.ShopType.rewind, 3, ui.RewindBoostBuyClicked, ui.HidePanelReplaceWithGame);
            slow.Shop = Shop("ShopSlow", popups, ShopInfoPriceData.ShopType.slow, 3, ui.SlowBoostBuyClicked, ui.HidePanelReplaceWithGame);
            eraser.Shop = Shop("ShopEraser", popups, ShopInfoPriceData.ShopType.eraser, 3, ui.EraserBoostBuyClicked, ui.HidePanelReplaceWithGame);
            rewindInfo.Plus = Ui("Plus", rewindButton, false);
            slow.Plus = Ui("Plus", ui.SlowBoost.transform, false);
            eraser.Plus = Ui("Plus", ui.EraserBoost.transform, false);
            // These lookups find the disabled VHS filters added when the camera was set up;
            // RewindBoostInfo keeps them as vhsRewind and vhsTracking.
            rewindInfo.vhsRewind = cam.GetComponent<CameraFilterPack_TV_VHS_Rewind>();
            rewindInfo.vhsTracking = cam.GetComponent<CameraFilterPack_VHS_Tracking>();
            ui.EnergyAndMoneyTopPanel = Panel("EnergyAndMoneyTopPanel", uiGo.transform, true);

            Fill(ui);
            Fill(rewindInfo);
            Fill(slow);
            Fill(eraser);

            // Sound, achievements and stories, analytics, speed, backgrounds, gifts, the tutorial.
            var sound = Add<MusicManager>("Sound", app.transform);
            // Three AudioSources, for music, the music loop and sounds, each on its own child of
            // "Sound".
            sound.musicSource = Add<AudioSource>("Music", sound.transform);
            sound.musicLoopSource = Add<AudioSource>("MusicLoop", sound.transform);
            sound.soundSource = Add<AudioSource>("Sounds", sound.transform);
            // A second SoundIcon goes under the settings panel for MusicManager, apart from the
            // one UiMusic put under the UI root for UIMusicManager.
            sound.soundIcon = Ui("SoundIcon", ui.SettingsPanel.transform).AddComponent<SwipeSpriteButton>();
            sound.soundIcon.icon = sound.soundIcon.gameObject.AddComponent<Image>();
            Fill(sound.soundIcon);
            Fill(sound);
            Button("Mute", ui.SettingsPanel.transform, sound.MuteWithButton);

            var achievments = Add<Achievments>("Achievments", app.transform);
            achievments.storyFreeze = 4; achievments.storyBomb = 9; achievments.storyLaser = 10; achievments.storySpeed = 11;
            achievments.storySuper = 12; achievments.storyMagnet = 13; achievments.storyGhost = 15; achievments.storyReflector = 16;
            achievments.storyLaserBuilder = 20; achievments.storyBatman = 25; achievments.storyFirst35 = 35;
            // The story popup closes back to the game like the others. Its Photo, StoryName and
            // HashTags children receive the story content, and Share calls achievments.Share.
            achievments.storyPanel = Popup("StoryPanel", popups, ui.HidePanelReplaceWithGame);
            achievments.img = Image("Photo", achievments.storyPanel.transform);
            achievments.name = Text("StoryName", achievments.storyPanel.transform);
            achievments.hashtags = Text("HashTags", achievments.storyPanel.transform);
            Button("Share", achievments.storyPanel.transform, achievments.Share);

            Add<AnalyticsManager>("Analytics", app.transform);
            Add<SpeedManager>("Speed", app.transform);
            var background = Add<BackGround>("BackGround", app.transform);
            background.BGs = new[] { "Forest", "Desert", "Snow", "City", "Sea", "Space", "Cave", "Sky" };
            // Registers one prefab factory per background under "BackGrounds/<name>". Each factory
            // creates a UI object with that name and no parent.
            foreach (var bg in background.BGs) { string name = bg; Prefab("BackGrounds/" + name, () => Ui(name, null)); }

            var gifts = Add<DailyReward>("Gifts", app.transform);
            gifts.dailyPanelAnimator = Popup("GiftPanel", popups, ui.HidePanelReplaceWithGame);
            Button("AnotherGift", gifts.dailyPanelAnimator.transform, gifts.ShowAnotherGift);
            gifts.icon = Image("Icon", gifts.dailyPanelAnimator.transform);
            gifts.quantityText = Text("Quantity", gifts.dailyPanelAnimator.transform);
            gifts.adGiftPanelAnimator = Popup("AdGiftPanel", popups, ui.HidePanelReplaceWithGame);
            Button("WatchAd", gifts.adGiftPanelAnimator.transform, gifts.OpenGiftShowAd);
            gifts.iconAd = Image("Icon", gifts.adGiftPanelAnimator.transform);
            gifts.quantityTextAd = Text("Quantity", gifts.adGiftPanelAnimator.transform);
            gifts.quantityEnergy = 5; gifts.quantitySlow = 1; gifts.quantityRewind = 1; gifts.quantityEraser = 1;
            // The three drop probabilities assigned here sum to 1.0 (0.3 + 0.3 + 0.4).
            gifts.probabilityDropEnergy = 0.3f; gifts.probabilityDropSlow = 0.3f; gifts.probabilityDropRewind = 0.4f;
            Fill(gifts);

            // Called only after the boost buttons and the win panel's Next and ToArmy buttons
            // exist, because Tutorial attaches to and looks up those objects.
            var tutorial = Tutorial(app.transform, ui, gifts, win, game);

            // The controller comes last. recruits.controller and tutorial.controllerTeldefen are
            // assigned here rather than earlier, since the controller component only exists from
            // this line on.
            var controller = controllerGo.AddComponent<ControllerTeldefen>();
            controller.levelHandler = levelHandler;
            controller.minPosOfDead = new Vector2(-6, -9);
            controller.maxPosOfDead = new Vector2(6, 9);
            controller.ui = ui;
            controller.rewindInfo = rewindInfo;
            recruits.controller = controller;
            tutorial.controllerTeldefen = controller;
        }

        /// <summary>
        /// Builds the TutorialNorm under the given parent and returns it so the caller can attach
        /// the controller. It needs ui's RewindText, SlowBoost and EraserBoost already set and win
        /// already holding direct children "Next" and "ToArmy". If Find returns null, the
        /// GetComponent or gameObject call on it throws NullReferenceException.
        /// </summary>
        static TutorialNorm Tutorial(Transform parent, UIController ui, DailyReward gifts, Transform win, Transform game)
        {
            var t = Add<TutorialNorm>("Tutorial", parent);
            t.uiController = ui;
            t.rewardController = gifts;
            t.tutorJump = new[] { "Tap JUMP to jump to the next circle" };
            t.tutorJumpOnButton = new[] { "Jump when you face the next circle" };
            t.tutorStars = new[] { "Fewer turns give more stars" };
            t.tutorBoostRewind = new[] { "REWIND brings you back", "It costs one boost", "Tap REWIND" };
            t.tutorBoostFrost = new[] { "SLOW slows down time", "Until you land", "Tap SLOW" };
            t.tutorBoostEraser = new[] { "ERASER removes one thing", "Tap ERASER, then the thing" };
            t.textTutorial = Text("TutorialText", game);
            // The explicit cast to RectTransform throws InvalidCastException if the object Ui
            // returns has a plain Transform.
            t.bubble = (RectTransform)Ui("HintBubble", t.transform, false).transform;
            t.bubbleText = Text("BubbleText", Ui("Body", t.bubble).transform);
            t.bubbleBoost = (RectTransform)Ui("BoostBubble", t.transform, false).transform;
            Ui("Tail", t.bubbleBoost);
            t.bubbleTextBoost = Text("BoostBubbleText", Ui("Body", t.bubbleBoost).transform);
            t.bubbleNextButton = Button("BubbleNext", t.bubbleBoost, t.BoostBubbleNextClicked).gameObject;
            t.BubbleGotItButton = Button("BubbleGotIt", t.bubbleBoost, t.BoostBubbleClicked).gameObject;
            t.ButtonNext = Button("TutorialNext", game, t.OnClick, false).gameObject;
            // Each arrow is an inactive object with three SpriteRenderer dots. It is passed to Set
            // with the tutorial and the arrow's name, such as "arrowLevel11".
            foreach (var arrow in new[] { "arrowLevel1", "arrowLevel2", "arrowLevel3", "arrowLevel11", "arrowLevel12", "arrowLevel13", "arrowLevel14", "arrowLevel15", "arrowLevel19", "arrowLevel25" })
            {
                var go = Go(arrow, t.transform, false);
                for (int i = 0; i < 3; i++) Go("Dot" + i, go.transform).AddComponent<SpriteRenderer>();
                Set(t, arrow, go);
            }
            // RewindText was created under the rewind button, so its parent is that button. Lock,
            // Bubble and Hand therefore go on the rewind button just as they do on the slow and
            // eraser buttons.
            t.lockRewind = Ui("Lock", ui.RewindText.transform.parent, false);
            t.lockSlow = Ui("Lock", ui.SlowBoost.transform, false);
            t.lockEraser = Ui("Lock", ui.EraserBoost.transform, false);
            t.bubbleR = Ui("Bubble", ui.RewindText.transform.parent, false);
            t.bubbleS = Ui("Bubble", ui.SlowBoost.transform, false);
            t.bubbleE = Ui("Bubble", ui.EraserBoost.transform, false);
            t.handR = Ui("Hand", ui.RewindText.transform.parent, false);
            t.handS = Ui("Hand", ui.SlowBoost.transform, false);
            t.handE = Ui("Hand", ui.EraserBoost.transform, false);
            t.NextButton = win.Find("Next").GetComponent<Button>();
            t.ArmyButton = win.Find("ToArmy").gameObject;
            t.ArmyTutorButton = Ui("ArmyTutor", win, false);
            t.HandArmy = Ui("HandArmy", win, false);
            t.FadeBgArmy = Ui("FadeBgArmy", win, false);
            // The GridLayoutGroup is added to the win panel object itself, not to a separate
            // container.
            t.recruitsContainer = win.gameObject.AddComponent<GridLayoutGroup>();
            // Camera.main returns the camera tagged "MainCamera", which is the one NewMain built,
            // so this is the Blur added there.
            t.blurForObjects = Camera.main.GetComponent<Blur>();
            Fill(t);
            return t;
        }

        /// <summary>A popup with a close button; its closing animation ends after 0.3 s.</summary>
        static Animator Popup(string name, Transform parent, UnityEngine.Events.UnityAction close)
        {
            // Each popup gets a PopUpCloseAnimation on its panel and a "Close" button wired to the
            // given close action.
            var popup = Panel(name, parent);
            popup.gameObject.AddComponent<PopUpCloseAnimation>();
            Button("Close", popup.transform, close);
            return popup;
        }

        /// <summary>A shop popup: one buy button a pack, each showing its price and quantity.</summary>
        static Animator Shop(string name, Transform parent, ShopInfoPriceData.ShopType type, int packs, System.Action<int> buy, UnityEngine.Events.UnityAction close)
        {
            // The shop is a Popup, so it also has the close button; ShopPacks then fills it with
            // packs buy buttons of the given shop type, each wired to buy.
            var shop = Popup(name, parent, close);
            ShopPacks(shop.transform, type, packs, buy);
            return shop;
        }

        static UIMusicManager UiMusic(Transform parent)
        {
            // UIMusicManager and its AudioSource are added to the given parent object itself. The
            // icon image's SwipeSpriteButton shows onSprite or mutedSprite depending on the value
            // passed to Change.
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
            // Starts as an empty list rather than null.
            model.currentLevelItems = new System.Collections.Generic.List<GameObject>();
            // Eight map color entries, one for each name in background.BGs, each with the same
            // three colors: white, blue and black.
            model.colorsOfMapIn = new ModelTeldefen.ColorOfMap[8];
            model.colorsOfMapOut = new ModelTeldefen.ColorOfMap[8];
            for (int m = 0; m < 8; m++)
            {
                model.colorsOfMapIn[m] = new ModelTeldefen.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
                model.colorsOfMapOut[m] = new ModelTeldefen.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
            }
            // The Russian and English label tables, each loaded by its path.
            model.RUS = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/RUS");
            model.ENG = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/ENG");
            Fill(model);
        }
    }
}
