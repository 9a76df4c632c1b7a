// Scene 0 "Map": the persistent objects, the scrolling map (LoadAsyncMap with its level line prefabs and
// the map sections Map/Map{i} and Map/Rambo) and the map UI (UIMapScript and its panels).
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// This one count sizes the width array, sets numberOfMaps, and names the section prefabs
        /// Map0 to Map7.
        /// </summary>
        const int MapSections = 8;

        static void Map()
        {
            var cam = MainCamera();
            // The Blur effect is added disabled and handed to UIMapScript as blurCamera, which
            // turns it on and off.
            var blur = cam.gameObject.AddComponent<Blur>();
            blur.enabled = false;
            Persistent();

            var canvas = Ui("MapUI", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<ScreenManager>();
            var ui = canvas.AddComponent<UIMapScript>();
            ui.blurCamera = blur;
            var music = UiMusic(canvas.transform);
            Fill(music);
            // Both string tables are loaded up front, one from CONST_STRING_MANAGER/RUS and one
            // from CONST_STRING_MANAGER/ENG.
            ui.RUS = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/RUS");
            ui.ENG = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/ENG");

            // The map: parallax layers, the level lines and the compass.
            var mapGo = Ui("Map", canvas.transform);
            var map = mapGo.AddComponent<LoadAsyncMap>();
            // There are eight width entries of 8192 each, one per section, so the array length
            // matches numberOfMaps.
            map.width = new float[MapSections];
            for (int i = 0; i < MapSections; i++) map.width[i] = 8192;
            map.numberOfMaps = MapSections;
            map.helperRect = (RectTransform)Ui("Helper", mapGo.transform).transform;
            map.Levels = (RectTransform)Ui("Levels", mapGo.transform).transform;
            // LastPoint sits inside LevelContainer, which in turn sits under Levels.
            map.levelContainer = Ui("LevelContainer", map.Levels);
            map.lastTochka = Ui("LastPoint", map.levelContainer.transform).transform;
            // The three level line prefabs are built once each by the same builder and differ only
            // in their names.
            map.levelLinePrefab = Engine.BuildAsset(() => LevelLinePrefab("LevelLine1"));
            map.levelLinePrefab2 = Engine.BuildAsset(() => LevelLinePrefab("LevelLine2"));
            map.levelLinePrefab3 = Engine.BuildAsset(() => LevelLinePrefab("LevelLine3"));
            map.layer1Container = Ui("Layer1", mapGo.transform).transform;
            map.layer2Container = Ui("Layer2", mapGo.transform).transform;
            map.layer3Container = Ui("Layer3", mapGo.transform).transform;
            map.layer4Container = Ui("Layer4", mapGo.transform).transform;
            // These are plain GameObjects with no Camera component; only their transforms are
            // handed to the map.
            map.camera1 = Go("Camera1").transform;
            map.camera2 = Go("Camera2").transform;
            map.camera3 = Go("Camera3").transform;
            map.camera4 = Go("Camera4").transform;
            map.cameraLevel = Go("CameraLevel").transform;
            map.cameraMultiplier = 0.01f;
            // Every layer multiplier and LevelsM starts at 1, while cameraMultiplier is 0.01.
            map.layer1M = map.layer2M = map.layer3M = map.layer4M = map.LevelsM = 1;
            map.SwipingSpeed = 1;
            map.AnimatingSpeed = 1;
            map.MaxSwipDeltaToDisableButtons = 50;
            map.minDeltaToAnimate = 20;
            map.BlockButtons = Image("BlockButtons", mapGo.transform);
            var kompas = Ui("Kompas", mapGo.transform, false).AddComponent<Kompas>();
            Fill(kompas);
            map.kompas = kompas;
            // The GoToAva button is a child of the compass and calls the map's own GoToAva.
            Button("GoToAva", kompas.transform, map.GoToAva);
            map.imagesAvas = new Image[5];
            // Five friend avatar images are created directly under the map.
            for (int i = 0; i < map.imagesAvas.Length; i++) map.imagesAvas[i] = Image("FriendAva" + i, mapGo.transform, false);
            // Fill(map) runs only after every field above has been assigned.
            Fill(map);

            // The map UI: the top panel with energy and money, and the popups.
            ui.GamePanelAnimator = Panel("GamePanel", canvas.transform, true);
            var game = ui.GamePanelAnimator.transform;
            ui.EnergyAndMoney = Panel("EnergyAndMoney", canvas.transform, true);
            // Energy and Money are one-element arrays, each holding a text under the
            // EnergyAndMoney panel.
            ui.Energy = new[] { Text("Energy", ui.EnergyAndMoney.transform) };
            ui.Money = new[] { Text("Money", ui.EnergyAndMoney.transform) };
            ui.ArmyButton = Button("Army", game, ui.LoadArmy).gameObject;
            ui.ZeroEnergy = Panel("ZeroEnergy", canvas.transform);
            // The zero-energy popup gets Ad and Close here; MapPanels adds its AdNotAvailable and
            // Shop buttons later.
            Button("Ad", ui.ZeroEnergy.transform, ui.ShowAdForZeroEnergy);
            Button("Close", ui.ZeroEnergy.transform, ui.HidePanelReplaceWithGame);
            ui.blackImg = Image("BlackImg", canvas.transform);
            ui.loadingScreen = Ui("LoadingScreen", canvas.transform, false);
            // MapPanels must run before Fill(ui), because it assigns ShopMoneyAnimator,
            // DailyBonus, RateUsPanel, TailsShop and the label texts on ui.
            MapPanels(canvas.transform, ui, music, map);
            Fill(ui);

            // The mailbox: its badge, two gift slots (show, then get), the login and the requests.
            var mail = Ui("Mail", canvas.transform).AddComponent<MailManager>();
            // The notificator shares the mailbox's GameObject, but its badge is placed on the top
            // game panel.
            mail.notifRanks = mail.gameObject.AddComponent<NotificatorsManager>();
            mail.notifRanks.mailBadge = Image("MailBadge", game, false).gameObject;
            mail.LoginPanel = Ui("LoginPanel", mail.transform);
            // This Login button and the one in the Facebook login popup both call LoginClicked.
            Button("Login", mail.LoginPanel.transform, mail.LoginClicked);
            mail.mailPanel = Ui("MailPanel", mail.transform, false);
            mail.timerPanel = Ui("TimerPanel", mail.mailPanel.transform, false);
            mail.timer = Text("Timer", mail.timerPanel.transform);
            Button("Invite", mail.mailPanel.transform, mail.SendInvite);
            Button("SendGift", mail.mailPanel.transform, mail.SendGift);
            mail.buttonGetMail = new GameObject[2];
            mail.avatars = new Image[2];
            mail.getEnergyBut = new Button[2];
            for (int k = 0; k < 2; k++)
            {
                // Each gift slot copies k into `slot` so that each lambda keeps its own index. If
                // the lambdas captured the loop variable directly, they would all see 2 after the
                // loop ended. With the copy, the second slot's Show button calls ShowGift(1).
                int slot = k;
                mail.buttonGetMail[k] = Ui("Gift" + k, mail.mailPanel.transform, false);
                mail.avatars[k] = Image("Avatar", mail.buttonGetMail[k].transform);
                var show = Button("Show", mail.buttonGetMail[k].transform, () => mail.ShowGift(slot)).gameObject;
                mail.getEnergyBut[k] = Button("Get", mail.buttonGetMail[k].transform, () => mail.GetGift(slot));
                // Fields are set by name: slot 0 fills ButtonShowGift1 and ButtonGetGift1, and
                // slot 1 fills ButtonShowGift2 and ButtonGetGift2.
                Set(mail, k == 0 ? "ButtonShowGift1" : "ButtonShowGift2", show);
                Set(mail, k == 0 ? "ButtonGetGift1" : "ButtonGetGift2", mail.getEnergyBut[k].gameObject);
            }
            // Each slot's energy amount text sits inside that slot's Gift object.
            mail.energyNumber1 = Text("Energy", mail.buttonGetMail[0].transform);
            mail.energyNumber2 = Text("Energy", mail.buttonGetMail[1].transform);
            mail.particleSys = Add<ParticleSystem>("MailParticles", mail.transform);
            mail.facebookLoginPopUp = Panel("FacebookLogin", canvas.transform);
            Button("Login", mail.facebookLoginPopUp.transform, mail.LoginClicked);
            Button("Close", mail.facebookLoginPopUp.transform, ui.HidePanelReplaceWithGame);
            Fill(mail);

            // The time-limited offers: their popups, the shop that shows an offer, the timer button.
            var offers = Ui("OfferOnMap", canvas.transform).AddComponent<OfferOnMap>();
            offers.ui = ui;
            // The big offer buys through OfferBigBuy and the energy offer through OfferEnergyBuy,
            // and each is passed its isBig flag.
            offers.offerBig = OfferPopup("OfferBig", canvas.transform, ui, true, ui.OfferBigBuy);
            offers.offerEn = OfferPopup("OfferEnergy", canvas.transform, ui, false, ui.OfferEnergyBuy);
            // The offer's timer button lives on the top game panel next to the other top buttons.
            offers.buttonWithTimerContainer = Ui("OfferButton", game, false);
            offers.timerText = Text("OfferTimer", offers.buttonWithTimerContainer.transform);
            Button("ShowOffer", offers.buttonWithTimerContainer.transform, offers.ShowOfferOnClick);

            FacebookSamples(canvas.transform);
            // The WinRateDebug text gets a LevelInfoSetText component, which drives its content.
            Text("WinRateDebug", canvas.transform).gameObject.AddComponent<LevelInfoSetText>();

            var tutorial = canvas.AddComponent<MapTutorial>();
            // The tutorial hand is an image under the canvas, stored as its GameObject.
            tutorial.hand = Image("TutorialHand", canvas.transform, false).gameObject;

            // `name` is declared inside the loop body, so each lambda captures its own value from
            // Map0 to Map7. Like Rambo, the sections are built only when first requested.
            for (int i = 0; i < MapSections; i++) { string name = "Map" + i; Prefab("Map/" + name, () => MapSection(name)); }
            Prefab("Map/Rambo", () => MapSection("Rambo"));
        }

        /// <summary>
        /// The map's popups: shops, zero energy, the daily bonus, rate-us, settings with the language
        /// and sound, the story gallery, and the buttons of the top panel.
        /// </summary>
        static void MapPanels(Transform canvas, UIMapScript ui, UIMusicManager music, LoadAsyncMap map)
        {
            // `game` is the top panel, and every top-bar button below is parented to it.
            var game = ui.GamePanelAnimator.transform;
            Button("AdNotAvailable", ui.ZeroEnergy.transform, ui.ShowMessageAdNotAvailable);
            var energyShop = MapPopup("ShopEnergy", canvas, ui);
            // The energy shop gets two packs, Buy0 and Buy1, which call EnergyBuyClicked(0) and
            // EnergyBuyClicked(1).
            ShopPacks(energyShop.transform, ShopInfoPriceData.ShopType.energy, 2, ui.EnergyBuyClicked);
            // From the zero-energy popup the shop replaces the current panel through
            // ShowPanelWithHideCurrent. The top-panel EnergyShop button uses ShowPanel instead.
            Button("Shop", ui.ZeroEnergy.transform, () => ui.ShowPanelWithHideCurrent(energyShop));
            Button("EnergyShop", game, () => ui.ShowPanel(energyShop));
            ui.ShopMoneyAnimator = MapPopup("ShopMoney", canvas, ui);
            // OfferShopSetter switches between Packs and PacksWithOffer. The four money packs
            // themselves are placed directly on the shop popup, not inside either of those
            // objects.
            var offerShop = ui.ShopMoneyAnimator.gameObject.AddComponent<OfferShopSetter>();
            offerShop.Shop = Ui("Packs", ui.ShopMoneyAnimator.transform);
            offerShop.ShopWithOffer = Ui("PacksWithOffer", ui.ShopMoneyAnimator.transform, false);
            Button("OfferBig", offerShop.ShopWithOffer.transform, ui.OfferBigBuy);
            ShopPacks(ui.ShopMoneyAnimator.transform, ShopInfoPriceData.ShopType.money, 4, ui.MoneyBuyClicked);
            // The shop's ad button asks AdManager's shared instance for the shop video.
            Button("Ad", ui.ShopMoneyAnimator.transform, () => AdManager.Instance.ShowVideo(AdManager.VIDEO_FOR_SHOP));
            Button("CoinShop", game, () => ui.ShowPanel(ui.ShopMoneyAnimator));

            // The daily bonus: five days, the claim and the doubling ad.
            ui.DailyBonus = MapPopup("DailyBonus", canvas, ui);
            var daily = Ui("DailyBonusManager", canvas).AddComponent<DailyBonus>();
            daily.ui = ui;
            daily.items = new DailyRewardItem[5];
            // Five days are created, named Day1 to Day5, and their number texts read "1" to "5"
            // because of the i + 1.
            for (int i = 0; i < 5; i++)
            {
                var item = Ui("Day" + (i + 1), ui.DailyBonus.transform).AddComponent<DailyRewardItem>();
                item.number = Text("Number", item.transform, (i + 1).ToString()).gameObject;
                item.check = Ui("Check", item.transform, false);
                Fill(item);
                daily.items[i] = item;
            }
            // Both bonus panels have a Claim button that calls the same OnClickButton. Only WithAd
            // also offers Double, which calls OnShowAdButtonClick.
            daily.PanelWithoutAd = Ui("WithoutAd", ui.DailyBonus.transform, false);
            Button("Claim", daily.PanelWithoutAd.transform, daily.OnClickButton);
            daily.PanelWithAd = Ui("WithAd", ui.DailyBonus.transform);
            Button("Claim", daily.PanelWithAd.transform, daily.OnClickButton);
            Button("Double", daily.PanelWithAd.transform, daily.OnShowAdButtonClick);

            ui.RateUsPanel = MapPopup("RateUs", canvas, ui);

            // Settings: the language and sound buttons and the labels of the two string tables.
            var settings = MapPopup("SettingsPanel", canvas, ui);
            Button("Settings", game, () => ui.ShowPanel(settings));
            Button("ChangeLanguage", settings.transform, ui.ChangeLanguage);
            Button("Sound", settings.transform, music.MuteWithButton);
            Button("RestorePurchases", settings.transform, ui.RestorePurchases);
            // Most labels sit in settings. FULL_RECOVERY_ENERGY and INF_ENERGY sit in the energy
            // shop, and NAME_BANK and BEST_OFFER sit in the money shop.
            ui.NAME_ENERGY = Text("NAME_ENERGY", settings.transform);
            ui.FULL_RECOVERY_ENERGY = Text("FULL_RECOVERY_ENERGY", energyShop.transform);
            ui.INF_ENERGY = Text("INF_ENERGY", energyShop.transform);
            ui.NAME_BANK = Text("NAME_BANK", ui.ShopMoneyAnimator.transform);
            ui.BEST_OFFER = new[] { Text("BEST_OFFER", ui.ShopMoneyAnimator.transform) };
            ui.WRITE_TO_US = Text("WRITE_TO_US", settings.transform);
            ui.SOUND = Text("SOUND", settings.transform);
            ui.MUSIC = Text("MUSIC", settings.transform);
            ui.MENU = Text("MENU", settings.transform);
            ui.Restore = Text("Restore", settings.transform);
            ui.Language = Text("Language", settings.transform);

            // The story gallery and the achievements button.
            var storiesPanel = MapPopup("StoriesPanel", canvas, ui);
            Button("Stories", game, () => ui.ShowPanel(storiesPanel));
            var stories = Ui("Gallery", storiesPanel.transform).AddComponent<StoryHAndler>();
            // The gallery's two children ahead of the cards: a card swiped back goes to index 2.
            for (int i = 0; i < 2; i++) Ui("Space" + i, stories.transform);
            // TotalTime and TotalJumps sit on the stories panel itself, not inside the scrolling
            // gallery.
            stories.totalTime = Text("TotalTime", storiesPanel.transform);
            stories.totalJumps = Text("TotalJumps", storiesPanel.transform);
            // The gallery's own RectTransform serves as both _rect and the ScrollRect's content,
            // and scrolling is horizontal only.
            stories._rect = (RectTransform)stories.transform;
            var scroll = storiesPanel.gameObject.AddComponent<ScrollRect>();
            scroll.content = stories._rect;
            scroll.vertical = false;
            // One story card prefab is built now and shared by the gallery; deltaToNext is set to
            // 300.
            stories.storyPrefab = Engine.BuildAsset(StoryPrefab);
            stories.deltaToNext = 300;
            Button("Intro", storiesPanel.transform, stories.ShowVideoIntro);
            // The achievements button calls OnClick on a GameCenter component added to its own
            // GameCenter object under the top panel.
            Button("Achievements", game, Ui("GameCenter", game).AddComponent<GameCenter>().OnClick);

            // The tails shop and the spider's camera.
            ui.TailsShop = Ui("TailsShop", canvas, false);
            // CameraForSpider is created at the scene root with no parent.
            ui.CameraForSpider = Go("CameraForSpider", null, false);
            Button("Tails", game, ui.ShowTailsShop);
            Button("Close", ui.TailsShop.transform, ui.HideTailShop);
        }

        /// <summary>An offer's popup: its texts (OfferUISetter) and the buy button.</summary>
        static Animator OfferPopup(string name, Transform parent, UIMapScript ui, bool big, UnityEngine.Events.UnityAction buy)
        {
            // Because the popup comes from MapPopup, it already has a Close button. The isBig flag
            // is set before Fill(setter) runs.
            var popup = MapPopup(name, parent, ui);
            var setter = Ui("Info", popup.transform).AddComponent<OfferUISetter>();
            setter.isBig = big;
            Fill(setter);
            Button("Buy", popup.transform, buy);
            return popup;
        }

        /// <summary>The Facebook SDK's two sample menus, each button pressing the menu's own.</summary>
        static void FacebookSamples(Transform parent)
        {
            var go = Ui("FacebookSamples", parent);
            // Both components are looked up by type name in the assembly that defines Constants,
            // then cast to MenuBase.
            var token = (Facebook.Unity.Example.MenuBase)go.AddComponent(typeof(Constants).Assembly.GetType("Facebook.Unity.Example.AccessTokenMenu"));
            var events = (Facebook.Unity.Example.MenuBase)go.AddComponent(typeof(Constants).Assembly.GetType("Facebook.Unity.Example.AppEvents"));
            // Each button calls Press on its menu with that menu's own button label.
            Button("RefreshAccessToken", go.transform, () => token.Press("Refresh Access Token"));
            Button("LogAppEvent", go.transform, () => events.Press("Log FB App Event"));
        }

        /// <summary>
        /// Every popup made here gets a Close button that calls HidePanelReplaceWithGame.
        /// </summary>
        static Animator MapPopup(string name, Transform canvas, UIMapScript ui)
        {
            var popup = Panel(name, canvas);
            Button("Close", popup.transform, ui.HidePanelReplaceWithGame);
            return popup;
        }

        /// <summary>
        /// Creates buttons Buy0 to Buy(packs − 1). Each copies its index into `pack` for the lambda
        /// and writes the same index into info.n. For example, with four packs, Buy2 calls buy(2)
        /// and has n = 2.
        /// </summary>
        static void ShopPacks(Transform shop, ShopInfoPriceData.ShopType type, int packs, System.Action<int> buy)
        {
            for (int n = 0; n < packs; n++)
            {
                int pack = n;
                var button = Button("Buy" + n, shop, () => buy(pack));
                var info = button.gameObject.AddComponent<ShopInfoPriceData>();
                info.type = type;
                info.n = n;
                info.textPrice = Text("Price", button.transform);
                info.textQuantity = Text("Quantity", button.transform);
            }
        }

        /// <summary>One story card of the gallery.</summary>
        static GameObject StoryPrefab()
        {
            var go = Ui("Story", null);
            var item = go.AddComponent<StoryItem>();
            // The Share button has no action, and the card's button field points to that same
            // GameObject.
            item.shareButton = Button("Share", go.transform, null);
            item.button = item.shareButton.gameObject;
            Fill(item);
            return go;
        }

        /// <summary>A map section: four layer children, back to front.</summary>
        static GameObject MapSection(string name)
        {
            var go = Ui(name, null);
            // The layer images are named after the section, for example "Map3 layer0" to "Map3
            // layer3", created in order.
            for (int i = 0; i < 4; i++) Image(name + " layer" + i, go.transform);
            return go;
        }

        /// <summary>
        /// A line of two level slots. Child 1 is the container; each slot holds the passed circle (0),
        /// the locked circle (1), the current circle (2) and the level's number (3).
        /// </summary>
        static GameObject LevelLinePrefab(string name)
        {
            var go = Ui(name, null);
            var line = go.AddComponent<LevelLine>();
            line.BgMask = Ui("BgMask", go.transform);
            line.LvlContainer = Ui("LvlContainer", go.transform);
            for (int s = 0; s < 2; s++)
            {
                var slot = Ui("Slot" + s, line.LvlContainer.transform);
                ((RectTransform)slot.transform).anchoredPosition = new Vector2(s == 0 ? 512 : 1536, 0);
                var passed = Button("Passed", slot.transform, null);
                // The Passed circle gets its three stars directly and is not passed to Fill,
                // unlike the Current circle's LvlCircle below.
                var circle = passed.gameObject.AddComponent<LvlCircle>();
                circle.star1 = Image("Star1", passed.transform, false).gameObject;
                circle.star2 = Image("Star2", passed.transform, false).gameObject;
                circle.star3 = Image("Star3", passed.transform, false).gameObject;
                Image("Locked", slot.transform);
                var current = Button("Current", slot.transform, null, false);
                current.gameObject.AddComponent<LvlCircle>();
                Fill(current.GetComponent<LvlCircle>());
                Text("Number", slot.transform);
            }
            // Each line has two avatar containers, each holding one Picture image, at the same
            // indices in avaFBContainer and avaFB.
            line.avaFBContainer = new[] { Ui("Ava0", go.transform, false), Ui("Ava1", go.transform, false) };
            line.avaFB = new[] { Image("Picture", line.avaFBContainer[0].transform), Image("Picture", line.avaFBContainer[1].transform) };
            Fill(line);
            return go;
        }
    }
}
