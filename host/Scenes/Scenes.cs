// The build settings: 0 "Map" (the first scene), 1 "NewMain", 2 "Army" (also "!Army/Army"),
// 3 "!ClickerBoss/ClickerBoss", 4 "Loading" (LoadMenu, on to the map). Each builder creates the objects
// that scene's scripts use.
using UnityEngine;
using UnityEngine.SceneManagement;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.AddToBuild("Map", "Map", Map);
            SceneManager.AddToBuild("NewMain", "NewMain", NewMain);
            SceneManager.AddToBuild("Army", "!Army/Army", Army);
            SceneManager.AddToBuild("ClickerBoss", "!ClickerBoss/ClickerBoss", ClickerBoss);
            SceneManager.AddToBuild("Loading", "Loading", Loading);
            RegisterItems();
        }

        static Camera MainCamera()
        {
            var cam = Add<Camera>("Main Camera");
            cam.gameObject.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Add<Lean.LeanTouch>("LeanTouch");
            return cam;
        }

        /// <summary>The loading screen that goes on to the map.</summary>
        static void Loading()
        {
            MainCamera();
            var menu = Add<LoadMenu>("LoadMenu");
            menu.isMap = true;
            menu.loadingScreen = Ui("LoadingScreen", menu.transform, false);
            menu.loadingScreenText = Text("LoadingText", menu.loadingScreen.transform, "Loading...");
        }

        /// <summary>The objects that live across scenes; a second copy removes itself in Awake.</summary>
        static void Persistent()
        {
            Add<AdManager>("AdManager");
            var offers = Add<Offers>("Offers");
            offers.offerBigInfo = Resources.Load<OfferBig>("OfferBig");
            offers.offerEnergyInfo = Resources.Load<OfferEnergy>("OfferEnergy");
            Add<FacebookManager>("FacebookManager");
            Add<PushNotifications>("PushNotifications");
        }

    }
}
