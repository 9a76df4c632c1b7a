// Scene 2 "Army" (also "!Army/Army"): the citizens made of the recruits, their quests, the travel
// quest, experience and the restored buildings, the two army tutorials, the family screen.
// Scene 3 "!ClickerBoss/ClickerBoss": the boss that taps wear down.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Builds the scene in code, setting the fields an inspector would.
        /// </summary>
        static void Army()
        {
            var cam = MainCamera();
            var swype = cam.gameObject.AddComponent<SwypeCamera>();
            swype.Xmultiplayer = -0.01f; swype.XanimationMult = -0.02f; swype.timeAnimation = 1;
            swype.minX = -10; swype.maxX = 10; swype.SwypeVelocityForQuest = 10;

            var canvas = Ui("ArmyUI", null);
            canvas.AddComponent<Canvas>();
            var loading = Ui("LoadingScreen", canvas.transform, false);

            // The citizens: a button prefab per recruit, counted by type.
            var army = Add<ArmyManager>("Army");
            army.prefabButton = Engine.BuildAsset(CitizenPrefab);
            army.armyContainer = Go("Citizens").transform;
            army.minX = -8; army.maxX = 8; army.minY = -3; army.maxY = 3;
            army.colorsOfMapIn = new ArmyManager.ColorOfMap[9];
            army.colorsOfMapOut = new ArmyManager.ColorOfMap[9];
            // Each map index from 0 to 8 gets its own colour arrays, so changing one map's colours
            // changes no other.
            for (int m = 0; m < 9; m++)
            {
                army.colorsOfMapIn[m] = new ArmyManager.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
                army.colorsOfMapOut[m] = new ArmyManager.ColorOfMap { colors = new[] { Color.white, Color.blue, Color.black } };
            }
            army.loadingScreen = loading;
            var stats = Ui("ArmyStats", canvas.transform).AddComponent<ArmyStats>();
            var types = new List<ArmyStats.TextType>();
            // One text per enum value, named after it, in Enum.GetValues order (by underlying
            // value); a new enum value adds a text.
            foreach (EnumTypeOfObject type in System.Enum.GetValues(typeof(EnumTypeOfObject)))
                types.Add(new ArmyStats.TextType { type = type, text = Text(type.ToString(), stats.transform) });
            stats.texts = types.ToArray();
            army.armyStat = stats;
            Fill(army);
            var mapButton = Button("ToMap", canvas.transform, army.GoToMenu).gameObject;
            // The way to the boss: the button starts the army's coroutine by name, as the inspector offers.
            Button("Boss", canvas.transform, null).onClick.AddPersistentListener(army, "StartCoroutine", "BossLoad");

            // The collect-the-buttons quest.
            var collect = Ui("CollectButtons", canvas.transform).AddComponent<QuestCollectButtons>();
            collect.armyManager = army;
            collect.smallBubble = Button("SmallBubble", collect.transform, collect.SmallBubbleClicked).gameObject;
            collect.bubbleGetExp = Ui("BubbleGetExp", collect.transform, false);
            Button("GetExp", collect.bubbleGetExp.transform, collect.GetExp);
            // Both bubbles have a child named Hide, so a console path needs the bubble's name, as
            // in "BubbleGetExp/Hide".
            Button("Hide", collect.bubbleGetExp.transform, collect.HideBubbleClicked);
            collect.bubbleCollectMore = Ui("BubbleCollectMore", collect.transform, false);
            collect.numberOfButtonsLeftText = Text("ButtonsLeft", collect.bubbleCollectMore.transform);
            Button("GoToLastLevel", collect.bubbleCollectMore.transform, collect.GoToLastLevel);
            Button("Hide", collect.bubbleCollectMore.transform, collect.HideBubbleClicked);
            army.questCollectButtons = collect;

            // Experience, the gift of each new level, and the buildings each level restores.
            var experience = Ui("Experience", canvas.transform).AddComponent<Experience>();
            experience.experiences = new Experience.ExperienceLevel[10];
            // Ten levels, needing 10 + 40·l: 10, 50 … 370. Even levels give a tail gift numbering
            // l, odd levels give rewindBoost 2. The second gift cycles through underlying values 1
            // to 5 with number l + 1; for l = 3 that is value 4, number 4.
            for (int l = 0; l < experience.experiences.Length; l++)
                experience.experiences[l] = new Experience.ExperienceLevel
                {
                    experienceToGet = 10 + 40 * l,
                    gifts = new[]
                    {
                        new Experience.giftToGet { type = l % 2 == 0 ? Experience.typeOfGift.tail : Experience.typeOfGift.rewindBoost, number = l % 2 == 0 ? l : 2 },
                        new Experience.giftToGet { type = (Experience.typeOfGift)(1 + l % 5), number = 1 + l },
                    },
                };
            experience.sliderExp = Ui("ExpSlider", experience.transform).AddComponent<Slider>();
            experience.sliderValueExp = Text("ExpValue", experience.transform);
            experience.sliderLevelNumber = Text("ExpLevel", experience.transform);
            experience.velocityOfText = 25;
            experience.GiftPanel = Ui("GiftPanel", canvas.transform, false);
            experience.boostContainer1 = Ui("Boosts", experience.GiftPanel.transform);
            // Index 0 sits in the Boosts container and index 1 directly in GiftPanel, so their
            // paths differ.
            experience.boostImage = new[] { Image("Boost0", experience.boostContainer1.transform), Image("Boost1", experience.GiftPanel.transform) };
            experience.boostNumber = new[] { Text("Number0", experience.boostContainer1.transform), Text("Number1", experience.GiftPanel.transform) };
            experience.tailContainer = Ui("Tail", experience.GiftPanel.transform, false);
            experience.tailImage = Image("TailImage", experience.tailContainer.transform);
            experience.levelNumber = new[] { Text("Level0", experience.GiftPanel.transform), Text("Level1", experience.GiftPanel.transform) };
            // The panel is hidden before recovery starts.
            Button("StartRecovery", experience.GiftPanel.transform, () => { experience.GiftPanel.SetActive(false); experience.StartRecovery(); });
            Fill(experience);
            // Paths tails/1tail to tails/30tail. Because tail is declared inside the loop, each
            // factory captures its own path.
            for (int i = 1; i <= 30; i++) { string tail = "tails/" + i + "tail"; Resources.Register(tail, () => new Texture2D(64, 64) { name = tail }); }

            var recovery = Add<RecoveryManager>("Recovery");
            recovery.cameraWithSwype = swype;
            recovery.particle = Add<ParticleSystem>("RecoveryParticles", recovery.transform);
            // Ten buildings, one per experience level, with x from -8 to 6.4 in steps of 1.6.
            recovery.levelInfo = new RecoveryManager.LevelInfo[10];
            for (int l = 0; l < recovery.levelInfo.Length; l++)
            {
                var building = Go("Building" + (l + 1), recovery.transform).AddComponent<RecoveryItem>();
                building.transform.position = new Vector3(-8 + 1.6f * l, 2, 0);
                building.Before = Go("Before", building.transform);
                building.After = Go("After", building.transform, false);
                recovery.levelInfo[l] = new RecoveryManager.LevelInfo { itemsToRecover = new[] { building } };
            }
            experience.recoveryManager = recovery;

            // The tutorials: bubbles to click through, the hands, and the push opt-in panel.
            var tutorial = Ui("ArmyTutorial", canvas.transform).AddComponent<ArmyTutorial>();
            tutorial.swypeCamera = swype;
            // Equals swype.minX (-10).
            tutorial.posOfX1 = -10;
            tutorial.swypeXSpoody = 5;
            tutorial.mapButton = mapButton;
            tutorial.sliderExp = experience.sliderExp.gameObject;
            // Console paths use these object names (MotherBubble, SpiderBubble), not the field
            // names.
            tutorial.mamkaBubble = Ui("MotherBubble", tutorial.transform, false);
            tutorial.mamkaBubbleText = Text("MotherText", tutorial.mamkaBubble.transform);
            Button("Next", tutorial.mamkaBubble.transform, tutorial.ClickNext);
            tutorial.spoodyBubble = Ui("SpiderBubble", tutorial.transform, false);
            tutorial.spoodyBubbleText = Text("SpiderText", tutorial.spoodyBubble.transform);
            // Both Next buttons call ClickNext; only the spider's is kept.
            tutorial.spoodyButton = Button("Next", tutorial.spoodyBubble.transform, tutorial.ClickNext).gameObject;
            tutorial.armyTexts = new[]
            {
                "Our town was ruined, and the citizens are scattered.", "Bring them back from the levels!", "Go back to the map.",
                "The citizens need your help.", "Tap a citizen with a bubble.", "Do what they ask.",
            };
            tutorial.pathToPushPanel = "Army/PushPanel";
            tutorial.parentOfPushPanel = canvas.transform;
            // The key must match pathToPushPanel above.
            Prefab("Army/PushPanel", PushPanelPrefab);
            tutorial.questManager = Ui("Quests", canvas.transform).AddComponent<QuestManager>();
            Fill(tutorial);
            recovery.tutor = tutorial;

            Quests(tutorial.questManager, canvas.transform, army, tutorial, experience, swype);

            // The family screen.
            var heroes = Ui("Family", canvas.transform).AddComponent<Heroes>();
            heroes.childs = new GameObject[7];
            // Child1 to Child7 fill indexes 0 to 6.
            for (int i = 0; i < 7; i++) heroes.childs[i] = Go("Child" + (i + 1), heroes.transform, false);
            heroes.mother_sad = Go("MotherSad", heroes.transform, false);
            heroes.mother_fun = Go("MotherFun", heroes.transform, false);
            heroes.mother_mysli = Go("MotherThinking", heroes.transform, false);
            Fill(heroes);
        }

        /// <summary>A citizen: its colour inside (child 0), the quest bubble and the button to tap.</summary>
        static GameObject CitizenPrefab()
        {
            var go = new GameObject("Citizen");
            go.AddComponent<SpriteRenderer>();
            // Added first so it is child 0; a child added before it would take that place.
            Go("Inside", go.transform).AddComponent<SpriteRenderer>();
            var citizen = go.AddComponent<ButtonInArmy>();
            citizen.jumpPower = 0.5f; citizen.jumpVelocity = 2; citizen.jumpDistance = 1; citizen.rotateVelocity = 1;
            citizen.bubble = Go("Bubble", go.transform, false);
            citizen.bubbleIcon = Go("Icon", citizen.bubble.transform).AddComponent<SpriteRenderer>();
            citizen.button = Button("Tap", go.transform, null, false).gameObject;
            citizen.hungryParticle = Go("Eating", go.transform).AddComponent<ParticleSystem>();
            return go;
        }

        static GameObject PushPanelPrefab()
        {
            var panel = Panel("PushPanel", null, true);
            var ok = Button("Ok", panel.transform, null).gameObject.AddComponent<PushButton>();
            ok.panel = panel;
            return panel.gameObject;
        }

        static void Quests(QuestManager quests, Transform canvas, ArmyManager army, ArmyTutorial tutorial, Experience experience, SwypeCamera swype)
        {
            quests.cameraWithSwype = swype;
            quests.armyManager = army;
            quests.armyTutorial = tutorial;
            quests.experienceManager = experience;
            quests.PriceForOneMinute = 0.3f;
            quests.TimeForWatchingAdInMinutes = 20;
            quests.dialogueWindowMaxYForLookUp = 1;
            quests.SliderHelper = Ui("QuestHelper", canvas, false);
            Button("Helper", quests.SliderHelper.transform, quests.SwypeToButtonWithDoneDialogue);
            quests.slider = Ui("QuestSlider", quests.SliderHelper.transform).AddComponent<Slider>();
            quests.sliderValue = Text("QuestValue", quests.SliderHelper.transform);
            quests.icon = Image("QuestIcon", quests.SliderHelper.transform);
            quests.greenNotif = Ui("QuestDone", quests.SliderHelper.transform, false);
            // Both windows send Ok to the same handler; their texts go into the manager's fields.
            quests.dialogueWindowLookDown = Dialogue("DialogueDown", canvas, quests.OnDialogueClick, out quests.dialogueTitleDown, out quests.dialogueDescrDown);
            quests.dialogueWindowLookUp = Dialogue("DialogueUp", canvas, quests.OnDialogueClick, out quests.dialogueTitleUp, out quests.dialogueDescrUp);
            Fill(quests);

            // The citizens' quests: feeding, and the finding quests with their targets.
            var list = new List<QuestItem>();
            var feed = Go("FeedQuest").AddComponent<HungryQuest>();
            feed.qs = new List<QuestObject> { Resources.Load<QuestObject>("Quests/Feed") };
            feed.audioSourceForEating = feed.gameObject.AddComponent<AudioSource>();
            Fill(feed);
            list.Add(feed);
            list.Add(FindQuest<FireObject>("Fire", 3, t => t.particle = Add<ParticleSystem>("Flames", t.transform)));
            list.Add(FindQuest<ZverObject>("Beasts", 3, t =>
            {
                t.particle = Add<ParticleSystem>("Dust", t.transform);
                t.container = Go("Den", t.transform).transform;
                t.spawnPoints = new[] { Go("Spawn1", t.transform).transform, Go("Spawn2", t.transform).transform };
            }));
            list.Add(FindQuest<MushRoomObject>("Mushrooms", 3, t => t.particle = Add<ParticleSystem>("Spores", t.transform)));
            list.Add(FindQuest<BirdObject>("Birds", 2, t =>
            {
                t._transform = t.transform;
                t.spawnPoints = new[] { Go("Perch1", t.transform.parent).transform, Go("Perch2", t.transform.parent).transform };
            }));
            list.Add(FindQuest<FlyingObject>("Flies", 3, t =>
            {
                t.particle = Add<ParticleSystem>("Buzz", t.transform);
                t.container = Go("Swarm", t.transform).transform;
                t.maxPosForRandom = new Vector2(1, 1);
            }));
            quests.quests = list;

            // The travel quest, with the speed-up panel from its prefab.
            var travel = Go("TravelQuest").AddComponent<TravelQuestItem>();
            // The forest quest is index 0 and the mountains quest is index 1.
            travel.qs = new[] { Resources.Load<QuestObjectTravel>("Quests/TravelForest"), Resources.Load<QuestObjectTravel>("Quests/TravelMountains") };
            travel.PP_TIMESINCELASTENTER = "travelTimeSinceLastEnter";
            travel.PP_CURRENTQUEST = "travelCurrentQuest";
            travel.PP_TRAVELSTARTED = "travelStarted";
            travel.pathToTravelQuestUI = "Army/TravelQuestUI";
            travel.parentOfUI = canvas;
            travel.SliderHelperTravel = Ui("TravelHelper", canvas, false);
            Button("Helper", travel.SliderHelperTravel.transform, travel.HelperButtonClicked);
            travel.sliderTravel = Ui("TravelSlider", travel.SliderHelperTravel.transform).AddComponent<Slider>();
            travel.sliderValueTravel = Text("TravelTime", travel.SliderHelperTravel.transform);
            travel.iconTravel = Image("TravelIcon", travel.SliderHelperTravel.transform);
            travel.greenNotifTravel = Ui("TravelDone", travel.SliderHelperTravel.transform, false);
            travel.dialogueWindowLookDown = Dialogue("TravelDialogueDown", canvas, travel.OnClickButton, out travel.dialogueTitleDown, out travel.dialogueDescrDown);
            travel.dialogueWindowLookUp = Dialogue("TravelDialogueUp", canvas, travel.OnClickButton, out travel.dialogueTitleUp, out travel.dialogueDescrUp);
            Fill(travel);
            quests.travelQuest = travel;
            // The key must match pathToTravelQuestUI.
            Prefab("Army/TravelQuestUI", () => TravelQuestUIPrefab());
        }

        /// <summary>
        /// A window holding Title, Description and an Ok button; the texts are handed back through
        /// out.
        /// </summary>
        static Transform Dialogue(string name, Transform canvas, UnityEngine.Events.UnityAction click, out Text title, out Text description)
        {
            var window = Ui(name, canvas, false);
            title = Text("Title", window.transform);
            description = Text("Description", window.transform);
            Button("Ok", window.transform, click);
            return window.transform;
        }

        /// <summary>A finding quest with its targets, each a tappable object in the town.</summary>
        static FindObject FindQuest<T>(string name, int targets, System.Action<T> setUp) where T : ObjectFindObject
        {
            // "Fire" with 3 targets gives FireQuest, the resource Quests/Fire, and FireTarget1 to
            // FireTarget3.
            var quest = Go(name + "Quest").AddComponent<FindObject>();
            quest.qs = new List<QuestObject> { Resources.Load<QuestObject>("Quests/" + name) };
            quest.objs = new ObjectFindObject[targets];
            for (int i = 0; i < targets; i++)
            {
                var target = Go(name + "Target" + (i + 1), quest.transform).AddComponent<T>();
                // Targets sit at x = -6, -2, 2 … along y = -2.
                target.transform.position = new Vector3(-6 + 4 * i, -2, 0);
                target.button = Button("Tap", target.transform, null);
                // Runs after the position and button are set. The bird setup adds its perches to
                // the quest object, so two birds make four perches, with the names Perch1 and
                // Perch2 used twice.
                setUp(target);
                quest.objs[i] = target;
            }
            Fill(quest);
            return quest;
        }

        /// <summary>The speed-up panel and shop of the travel quest; its buttons are wired as stored calls, so each clone calls its own.</summary>
        static GameObject TravelQuestUIPrefab()
        {
            var go = Ui("TravelQuestUI", null);
            var ui = go.AddComponent<TravelQuestUI>();
            // A persistent listener stores the method by name, with an optional argument.
            void Wire(string name, Transform parent, string method, object argument = null) =>
                Button(name, parent, null).onClick.AddPersistentListener(ui, method, argument);
            ui.SpeedUpPanel = Ui("SpeedUp", go.transform, false);
            ui.priceForQuest = Text("Price", ui.SpeedUpPanel.transform);
            ui.timeForAd = Text("AdTime", ui.SpeedUpPanel.transform);
            Wire("ByCoins", ui.SpeedUpPanel.transform, nameof(TravelQuestUI.SpeedByMoney));
            Wire("ByAd", ui.SpeedUpPanel.transform, nameof(TravelQuestUI.ShowAdClicked));
            // Transform.Find with a plain name looks only at direct children, so this must follow
            // the ByAd Wire.
            ui.AdButton = ui.SpeedUpPanel.transform.Find("ByAd").gameObject;
            Wire("Close", ui.SpeedUpPanel.transform, nameof(TravelQuestUI.HideSpeedPanel));
            ui.moneyInfo = Ui("MoneyInfo", go.transform, false);
            ui.moneyInfoText = Text("Money", ui.moneyInfo.transform);
            ui.Shop = Panel("Shop", go.transform);
            // Buy0, Buy1 and Buy2 pass 0, 1 and 2.
            for (int n = 0; n < 3; n++) Wire("Buy" + n, ui.Shop.transform, nameof(TravelQuestUI.MoneyBuyClicked), n);
            Wire("OfferBig", ui.Shop.transform, nameof(TravelQuestUI.OfferBigBuy));
            // A second Close button, under Shop rather than SpeedUp.
            Wire("Close", ui.Shop.transform, nameof(TravelQuestUI.HideShop));
            return go;
        }

        static void ClickerBoss()
        {
            MainCamera();
            var canvas = Ui("ClickerUI", null);
            var clicker = canvas.AddComponent<ClickerManager>();
            clicker.closedPanel = Ui("Closed", canvas.transform);
            clicker.openedPanel = Ui("Opened", canvas.transform, false);
            clicker.flash = Image("Flash", canvas.transform, false);
            clicker.flashEnd = Image("FlashEnd", canvas.transform, false);
            clicker.boss = Go("Boss").transform;
            clicker.sliderHP = Ui("BossHP", canvas.transform).AddComponent<Slider>();
        }
    }
}
