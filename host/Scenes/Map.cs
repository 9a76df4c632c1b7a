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
        const int MapSections = 8;

        static void Map()
        {
            var cam = MainCamera();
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
            ui.RUS = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/RUS");
            ui.ENG = Resources.Load<CONST_STRING_MANAGER>("CONST_STRING_MANAGER/ENG");

            // The map: parallax layers, the level lines and the compass.
            var mapGo = Ui("Map", canvas.transform);
            var map = mapGo.AddComponent<LoadAsyncMap>();
            map.width = new float[MapSections];
            for (int i = 0; i < MapSections; i++) map.width[i] = 8192;
            map.numberOfMaps = MapSections;
            map.helperRect = (RectTransform)Ui("Helper", mapGo.transform).transform;
            map.Levels = (RectTransform)Ui("Levels", mapGo.transform).transform;
            map.levelContainer = Ui("LevelContainer", map.Levels);
            map.lastTochka = Ui("LastPoint", map.levelContainer.transform).transform;
            map.levelLinePrefab = Engine.BuildAsset(() => LevelLinePrefab("LevelLine1"));
            map.levelLinePrefab2 = Engine.BuildAsset(() => LevelLinePrefab("LevelLine2"));
            map.levelLinePrefab3 = Engine.BuildAsset(() => LevelLinePrefab("LevelLine3"));
            map.layer1Container = Ui("Layer1", mapGo.transform).transform;
            map.layer2Container = Ui("Layer2", mapGo.transform).transform;
            map.layer3Container = Ui("Layer3", mapGo.transform).transform;
            map.layer4Container = Ui("Layer4", mapGo.transform).transform;
            map.camera1 = Go("Camera1").transform;
            map.camera2 = Go("Camera2").transform;
            map.camera3 = Go("Camera3").transform;
            map.camera4 = Go("Camera4").transform;
            map.cameraLevel = Go("CameraLevel").transform;
            map.cameraMultiplier = 0.01f;
            map.layer1M = map.layer2M = map.layer3M = map.layer4M = map.LevelsM = 1;
            map.SwipingSpeed = 1;
            map.AnimatingSpeed = 1;
            map.MaxSwipDeltaToDisableButtons = 50;
            map.minDeltaToAnimate = 20;
            map.BlockButtons = Image("BlockButtons", mapGo.transform);
            var kompas = Ui("Kompas", mapGo.transform, false).AddComponent<Kompas>();
            Fill(kompas);
            map.kompas = kompas;
            Button("GoToAva", kompas.transform, map.GoToAva);
            Fill(map);

            // The map UI: the top panel with energy and money, and the popups.
            ui.GamePanelAnimator = Panel("GamePanel", canvas.transform, true);
            var game = ui.GamePanelAnimator.transform;
            ui.EnergyAndMoney = Panel("EnergyAndMoney", game, true);
            ui.Energy = new[] { Text("Energy", ui.EnergyAndMoney.transform) };
            ui.Money = new[] { Text("Money", ui.EnergyAndMoney.transform) };
            ui.ArmyButton = Button("Army", game, ui.LoadArmy).gameObject;
            ui.ZeroEnergy = Panel("ZeroEnergy", canvas.transform);
            Button("Ad", ui.ZeroEnergy.transform, ui.ShowAdForZeroEnergy);
            Button("Close", ui.ZeroEnergy.transform, ui.HidePanelReplaceWithGame);
            ui.blackImg = Image("BlackImg", canvas.transform);
            ui.loadingScreen = Ui("LoadingScreen", canvas.transform, false);
            ui.BEST_OFFER = new Text[0];
            Fill(ui);

            // The mailbox, with its badge.
            var mail = Ui("Mail", canvas.transform).AddComponent<MailManager>();
            mail.notifRanks = mail.gameObject.AddComponent<NotificatorsManager>();
            mail.notifRanks.mailBadge = Image("MailBadge", game, false).gameObject;
            mail.buttonGetMail = new[] { Ui("Mail0", mail.transform, false), Ui("Mail1", mail.transform, false) };
            mail.avatars = new[] { Image("Avatar0", mail.buttonGetMail[0].transform), Image("Avatar1", mail.buttonGetMail[1].transform) };
            mail.getEnergyBut = new[] { Button("GetEnergy0", mail.buttonGetMail[0].transform, () => mail.GetGift(0)), Button("GetEnergy1", mail.buttonGetMail[1].transform, () => mail.GetGift(1)) };
            mail.facebookLoginPopUp = Panel("FacebookLogin", canvas.transform);
            Button("Login", mail.facebookLoginPopUp.transform, mail.LoginClicked);
            Button("Close", mail.facebookLoginPopUp.transform, ui.HidePanelReplaceWithGame);
            Fill(mail);

            var tutorial = canvas.AddComponent<MapTutorial>();
            tutorial.hand = Image("TutorialHand", canvas.transform, false).gameObject;

            for (int i = 0; i < MapSections; i++) { string name = "Map" + i; Prefab("Map/" + name, () => MapSection(name)); }
            Prefab("Map/Rambo", () => MapSection("Rambo"));
        }

        /// <summary>A map section: four layer children, back to front.</summary>
        static GameObject MapSection(string name)
        {
            var go = Ui(name, null);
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
            line.avaFBContainer = new[] { Ui("Ava0", go.transform, false), Ui("Ava1", go.transform, false) };
            line.avaFB = new[] { Image("Picture", line.avaFBContainer[0].transform), Image("Picture", line.avaFBContainer[1].transform) };
            Fill(line);
            return go;
        }
    }
}
