// The two scenes as their scene files would build them: 0 "MainMenuScene" and 1 "Level_1_Scene". Each builder
// creates the objects with the game's components, sets their serialized fields (prefabs, assets from the data
// files, UI parts) and wires each button to the handler the scene gives it. Button objects carry unique names
// for the player's `tap` command.
using System.Collections.Generic;
using System.Linq;
using Ads;
using Assets;
using Assets.Scripts.Tools;
using EZCameraShake;
using GameControl;
using MenuScripts;
using Network;
using TMPro;
using Tutorial;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.ImageEffects;
using Utility;
using static Player.SceneKit;

namespace Player
{
    /// <summary>
    /// Builds each scene's object graph in code: Register hands two builder delegates to EngineHost
    /// under a scene index and name, and each builder creates GameObjects through the SceneKit
    /// helpers (Go, Add, Set, Get, Btn, On, Wire, Text, Img, Fill). Serialized fields are assigned
    /// by their string names, and button handlers are named as strings, so renaming a field or
    /// handler in a game class needs the matching string changed here. Creation order matters:
    /// earlier objects wake first, and each component gets its explicit Set calls before its Fill
    /// call. The level builder keeps its UI parts in locals, hands them to GameManager, and
    /// finishes by passing many of the same locals to BuildTutorial.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // Passes the builder method itself rather than its result, so registration creates no
            // objects.
            EngineHost.RegisterScene(0, "MainMenuScene", BuildMainMenu);
            EngineHost.RegisterScene(1, "Level_1_Scene", BuildLevel);
        }

        #region MainMenuScene

        /// <summary>
        /// Creation order is the wake order, so the components that outlive a scene load come
        /// first, then the popups, then the menu canvas that wires buttons to them.
        /// </summary>
        public static void BuildMainMenu()
        {
            // Kept across scenes (each destroys its later copy): created first, so they wake first. A button that
            // calls such a copy reaches the kept one (OnClick).
            Add<GameValues>(Go("GameValues", null, false));

            // The two sound prefabs are assets rather than live scene objects, so they have to be
            // in place before Fill and before any code plays a sound.
            AudioPlayer audio = Add<AudioPlayer>(Go("AudioPlayer", null, false));
            Set(audio, "bgSoundPrefabAS", SoundPrefab("BG Audio Source"));
            Set(audio, "sfxSoundPrefabAS", SoundPrefab("SFX Audio Source"));
            // The parameter fix-up below runs after Fill. The cast result's field is assigned
            // directly, which C# allows only for a class, so each change lands on the object the
            // AudioPlayer keeps.
            Fill(audio);
            foreach (string pars in new[] { "levelPars", "intenseSoundForLevelPars", "pauseMenuPars" })
                ((AudioPlayer.BGSoundPlayParameters)Get(audio, pars)).destroySoundOnSceneTransition = true;
            // Each clip is named after the field it fills, for example the field mainMenuAC gets a
            // clip also named mainMenuAC, all with the same 60f argument.
            foreach (string clip in new[] { "mainMenuAC", "levelAC", "intenseSoundForLevelAC", "pauseMenuAC" })
                Set(audio, clip, AudioClip.Create(clip, 60f));

            // Kept in locals because later buttons in this scene, and the credit buttons in
            // particular, wire their handlers straight to these components.
            AdsManager ads = Add<AdsManager>(Go("AdsManager", null, false));
            PlayGamesPlatformFunctions pgpf = Add<PlayGamesPlatformFunctions>(Go("PlayGamesPlatformFunctions", null, false));
            // The leaderboard ids are public members, so they are assigned directly rather than
            // through Set.
            pgpf.ClassicModeLeaderboardId = "classic_best_score";
            pgpf.ChallengeModeLeaderboardId = "challenge_highest_level";
            Purchaser purchaser = Add<Purchaser>(Go("Purchaser", null, false));
            Add<SaveProtector>(Go("SaveProtector", null, false));
            Add<FPSLimiter>(Go("FPSLimiter", null, false));
            Add<StartAppBackPlugin>(Go("StartAppBackPlugin", null, false));
            // Each scene builds its own EventSystem (the level builder adds another one), since
            // Unity UI buttons receive pointer events only through one.
            Add<EventSystem>(Go("EventSystem", null, false));

            // Debug window (kept across scenes), turned on so that its buttons can be used.
            GameObject debugRoot = Go("DebugWindow");
            Add<Canvas>(debugRoot);
            DebugWindow debug = Add<DebugWindow>(debugRoot);
            GameObject debugParent = Go("DebugWindowPanel", debugRoot.transform);
            Set(debug, "_debugWindowsParent", debugParent);
            Set(debug, "debugWindowText", Text("DebugText", debugParent.transform));
            Set(debug, "debugFieldRTr", Go("DebugField", debugParent.transform).transform);
            // Forced on through its private field so the Expand and Shrink buttons work without
            // any other switch.
            Set(debug, "_isTurnedOn", true);
            Btn("DebugExpand", debugParent.transform, "Expand", On(debug, "Expand"));
            Btn("DebugShrink", debugParent.transform, "Shrink", On(debug, "Shrink"));
            Fill(debug);

            // Popups are built before the menu canvas, so PopUpManager exists and wakes before
            // MenuController.
            BuildPopUps();

            // The menu.
            GameObject canvas = Go("MenuCanvas");
            Add<Canvas>(canvas);
            Transform c = canvas.transform;
            // MenuController sits on the canvas root, and every menu button below is wired to it
            // by handler name.
            MenuController menu = Add<MenuController>(canvas);
            Set(menu, "creditBalanceText", Text("CreditBalance", c, "0"));
            Btn("ClassicMode", c, "Classic mode", On(menu, "OnClassicModeBtn"));
            // The component keeps the GameObject rather than the Button, so it can show or hide
            // the whole control.
            Set(menu, "continueChallengeButton", Btn("ContinueChallenge", c, "Continue challenge", On(menu, "OnContinueChallengeBtn")).gameObject);

            // Two chapters. Only the second is marked as the last one.
            for (int ch = 1; ch <= 2; ch++)
            {
                GameObject chapterGo = Go("Chapter" + ch, c);
                ChapterValue chapter = Add<ChapterValue>(chapterGo);
                chapter.chapterNum = ch;
                chapter.IsLastChapter = ch == 2;
                GameObject panel = Go("Chapter" + ch + "Panel", chapterGo.transform);
                chapter.VisibleGameObject = new List<GameObject> { panel };
                chapter.UnlockObject = Text("Chapter" + ch + "Open", panel.transform, "Chapter " + ch).gameObject;
                chapter.LockObject = Text("Chapter" + ch + "Locked", panel.transform, "Chapter " + ch + " (locked)").gameObject;
                // The ChapterValue receives its own object's transform, not the panel's.
                Set(chapter, "_rectTransform", chapterGo.transform);
                for (int j = 0; j < GameValues.LevelsPerChapter; j++)
                {
                    // Level numbers run across chapters starting at 1. If LevelsPerChapter were
                    // 10, chapter 2 with j = 0 would give n = (2 - 1) * 10 + 0 + 1 = 11.
                    int n = (ch - 1) * GameValues.LevelsPerChapter + j + 1;
                    // The button handler gets the one-based n, while LevelValue.levelNum below is
                    // zero-based (n - 1). Level 1 is stored as 0.
                    Button b = Btn("Level" + n, panel.transform, "Level " + n, On(menu, "OnLevelBtn", n));
                    LevelValue level = Add<LevelValue>(b.gameObject);
                    level.levelNum = n - 1;
                    // isFirstLvl and isLastLvl describe the position within a chapter, so each
                    // chapter has its own first and last level.
                    level.isFirstLvl = j == 0;
                    level.isLastLvl = j == GameValues.LevelsPerChapter - 1;
                    // Only level 1 starts open. Any other level's open state has to come from the
                    // game's own code.
                    level.isLevelOpen = n == 1;
                    level.unlockObject = Text("Open", b.transform, "open").gameObject;
                    level.lockObject = Text("Locked", b.transform, "locked").gameObject;
                    // Calls Add on LevelsLst and, below, on menu.Chapters, so both lists must
                    // already exist when these objects are created, or these lines throw a
                    // NullReferenceException.
                    chapter.LevelsLst.Add(level);
                }
                menu.Chapters.Add(chapter);
            }
            // Created with the same flags that PopUp uses for its hidden popups, and handed to
            // MenuController as finalTextSlide.
            GameObject finalSlide = Go("FinalSlide", c, true, false);
            Text("FinalSlideText", finalSlide.transform, "All 20 levels completed!");
            Set(menu, "finalTextSlide", finalSlide);

            // Get-credits panel.
            Btn("GetCredits", c, "Get credits", On(menu, "OnGetCreditsBtn"));
            // The panel itself has no close logic. Both GetCredits and CloseCredits call
            // OnGetCreditsBtn with no argument, while the settings pair below passes true and
            // false.
            GameObject credits = Go("GetCreditsPanel", c, true, false);
            Set(menu, "getCreditsPanel", credits);
            GameObject videoPanel = Go("WatchVideoPanel", credits.transform);
            Add<VideoAdPanel>(videoPanel);
            // Rewarded-video and daily-reward buttons call AdsManager directly, bypassing
            // MenuController.
            Btn("WatchVideo", videoPanel.transform, "Watch a video (+5)", On(ads, "ShowRewardedUnityAd"));
            // Passed a null label because DailyRewardBtn adds its own texts to the button.
            DailyRewardBtn(Btn("DailyReward", credits.transform, null, On(ads, "ShowRewardedUnityAdDaily")));
            // Handler names are built from the amount, so Purchaser must have methods named
            // exactly Buy60creditsConsumable, Buy180creditsConsumable and Buy600creditsConsumable.
            foreach (int n in new[] { 60, 180, 600 })
                Btn("Buy" + n + "Credits", credits.transform, "Buy " + n + " credits", On(purchaser, "Buy" + n + "creditsConsumable"));
            Btn("CloseCredits", credits.transform, "Close", On(menu, "OnGetCreditsBtn"));

            // Settings panel.
            Btn("Settings", c, "Settings", On(menu, "OnSettingsBtn", true));
            GameObject settings = Go("SettingsPanel", c, true, false);
            Set(menu, "settingsPanel", settings);
            Transform s = settings.transform;
            Button mute = Btn("Mute", s, "Sound", On(menu, "OnMuteBtn"));
            // The muted marker is a child of the Mute button. The menu receives only its
            // GameObject.
            Set(menu, "muteOnIcon", Text("MuteOn", mute.transform, "(muted)").gameObject);
            // Sign-in goes straight to PlayGamesPlatformFunctions, while sign-out and both
            // leaderboards go through MenuController.
            Btn("SignIn", s, "Sign in", On(pgpf, "Auth"));
            Btn("SignOut", s, "Sign out", On(menu, "OnSignOutBtn"));
            Btn("ClassicLeaderboard", s, "Classic leaderboard", On(menu, "OnClassicLeaderboardBtn"));
            Btn("ChallengeLeaderboard", s, "Challenge leaderboard", On(menu, "OnChallengeLeaderboardBtn"));
            // This OpenUrl gets both store URIs. The rate popup's OpenUrl in BuildPopUps gets none
            // of these fields.
            OpenUrl url = Add<OpenUrl>(settings);
            Set(url, "_gameCenterUri", "https://apps.apple.com/app/id0000000000");
            Set(url, "_playMarketUri", "https://play.google.com/store/apps/details?id=com.example.blocks");
            Btn("RateGame", s, "Rate the game", On(url, "OpenUrlWithDependencyByPlatform"));
            Btn("CloseSettings", s, "Close", On(menu, "OnSettingsBtn", false));

            // The remove-ads button buys through Purchaser, and MenuController keeps its
            // GameObject.
            Set(menu, "removeAdsButton", Btn("RemoveAds", c, "Remove ads", On(purchaser, "BuyRemoveAdsNonConsumable")).gameObject);
            // Fill(menu) comes last, after every Set on MenuController.
            Fill(menu);
        }

        /// <summary>The popups' canvas: kept across scenes by PopUpManager (DontDestroyOnLoad).</summary>
        static void BuildPopUps()
        {
            GameObject root = Go("PopUps");
            Add<Canvas>(root);
            PopUpManager popUps = Add<PopUpManager>(root);
            // The object named for DontDestroyOnLoad is the popup canvas root itself, so every
            // popup child moves with it.
            Set(popUps, "_dontDestroyGameObject", root);
            Transform r = root.transform;

            // This popup and the ad-reward popup are built by hand rather than with PopUp: they
            // have no PopUpScript, and their buttons close them through PopUpManager handlers.
            GameObject noConnection = Go("NoConnectionPopUp", r, true, false);
            Text("NoConnectionText", noConnection.transform, "No internet connection");
            Btn("CloseNoInternetPopup", noConnection.transform, "OK", On(popUps, "CloseNoInternetPopup"));
            // The field name is spelled _noConnectionPupUp and must stay that way to match the
            // component's field.
            Set(popUps, "_noConnectionPupUp", noConnection);

            Set(popUps, "_purchaseFailedPopUp", PopUp("PurchaseFailedPopUp", r, "Purchase failed", "ClosePurchaseFailed"));
            GameObject rate = PopUp("RateTheGamePopUp", r, "Do you like the game? Rate it!", "CloseRateTheGame");
            OpenUrl url = Add<OpenUrl>(rate);
            // Two handlers are passed, the URL opener first and then the popup's own
            // AnimationEnded. GetComponent finds that PopUpScript because PopUp added it to the
            // object.
            Btn("RateNow", rate.transform, "Rate", On(url, "OpenUrlWithDependencyByPlatform"), On(rate.GetComponent<PopUpScript>(), "AnimationEnded"));
            Set(popUps, "_rateTheGamePopUp", rate);
            Set(popUps, "_challengeModeUnlock", PopUp("ChallengeUnlockPopUp", r, "Challenge mode unlocked!", "CloseChallengeUnlock"));

            GameObject reward = Go("WatchAdRewardPopUp", r, true, false);
            // The reward text starts empty, and PopUpManager holds it as _adPopupText.
            Set(popUps, "_adPopupText", Text("AdRewardText", reward.transform));
            Btn("CloseVideoRewardPopup", reward.transform, "OK", On(popUps, "CloseVideoRewardPopup"));
            Set(popUps, "_watchAdRewardPopUp", reward);
            // Fill comes after all Set calls on PopUpManager.
            Fill(popUps);
        }

        /// <summary>A hidden popup with a text and a close button (PopUpScript.AnimationEnded hides it).</summary>
        static GameObject PopUp(string name, Transform parent, string text, string closeButton)
        {
            // Every popup made here has a PopUpScript, so callers can look it up with
            // GetComponent, as the rate popup does.
            GameObject p = Go(name, parent, true, false);
            PopUpScript script = Add<PopUpScript>(p);
            // The text child is named after the popup plus "Text", for example
            // PurchaseFailedPopUpText.
            Text(name + "Text", p.transform, text);
            // The close button's name comes from the caller, so each popup's button name can
            // differ for tap.
            Btn(closeButton, p.transform, "OK", On(script, "AnimationEnded"));
            return p;
        }

        static GameObject SoundPrefab(string name)
        {
            // Does the same thing as Prefab without the delegate. The AudioSource is added before
            // MakeAsset turns the object into an asset.
            GameObject p = Go(name, null, false);
            Add<AudioSource>(p);
            EngineHost.MakeAsset(p);
            return p;
        }

        #endregion

        #region Level_1_Scene

        /// <summary>
        /// Builds the level in this order: manager, camera, field parents, HUD, controls, panels,
        /// GameManager's fields, then the tutorial.
        /// </summary>
        public static void BuildLevel()
        {
            // GameManager first: its Start (level set-up) runs before the others' Start.
            GameObject gmGo = Go("GameManager", null, false);
            GameManager gm = Add<GameManager>(gmGo);

            // Camera: the pivot in the middle of the field turns; the camera looks at the field.
            GameObject pivot = Go("CameraPivot", null, false);
            GameObject camGo = Go("Main Camera", pivot.transform, false);
            // The MainCamera tag is what Unity's Camera.main looks up.
            camGo.tag = "MainCamera";
            // Placed 9 up and 11 back from the pivot. LookAt takes a world point, so the camera
            // aims at the world origin.
            camGo.transform.localPosition = new Vector3(0, 9, -11);
            camGo.transform.LookAt(Vector3.zero);
            Add<Camera>(camGo);
            Add<CameraShaker>(camGo);
            CameraMovement cameraMovement = Add<CameraMovement>(camGo);
            Grayscale grayscale = Add<Grayscale>(camGo);
            // Starts disabled. GameManager gets the component as _grayscaleCameraEffect.
            grayscale.enabled = false;
            Add<EventSystem>(Go("EventSystem", null, false));

            // The field's 3D parents.
            Transform floor = Go("Floor", null, false).transform;
            Transform blocks = Go("Blocks", null, false).transform;
            Transform shadowBlocks = Go("ShadowBlocks", null, false).transform;
            Transform shadowBlocksTutorial = Go("ShadowBlocksForTutorial", null, false).transform;
            Transform fieldVisual = Go("FieldArrVisual", null, false).transform;
            GameObject shadowLayer = Go("ShadowLayer", null, false);

            // GameManager also receives this Canvas as MainCanvas.
            GameObject canvasGo = Go("MainCanvas");
            Canvas mainCanvas = Add<Canvas>(canvasGo);
            Transform c = canvasGo.transform;

            // Top: score, credits, speed, level, lives, limits, progress.
            RectTransform scoreLabel = Text("ScoreLabel", c, "Score").Rect();
            TextMeshProUGUI score = Text("Score", c, "0");
            // The number effect sits on the score text itself and is handed to GameManager as
            // _scoreNumberEffect.
            ChangeNumberEffect scoreEffect = Add<ChangeNumberEffect>(score.gameObject);
            Fill(scoreEffect);
            TextMeshProUGUI creditsText = Text("Credits", c, "0");
            Image speedImg = Img("SpeedLabel", c);
            TextMeshProUGUI speedText = Text("Speed", speedImg.transform, "0");
            GameObject levelPanel = Go("LevelPanel", c);
            TextMeshProUGUI levelNumber = Text("LevelNumber", levelPanel.transform);
            GameObject hpParent = Go("Lives", c);
            // Range(1, 5) yields 1 to 5, so five images named Life1 to Life5. The same list goes
            // to the fader, the blinker (first image) and GameManager.
            List<Image> hpImages = Enumerable.Range(1, 5).Select(i => Img("Life" + i, hpParent.transform)).ToList();
            ImageFader hpFader = Add<ImageFader>(hpParent);
            Set(hpFader, "_imageCache", hpImages.ToArray());
            // AutoActive is turned off, so this fader is driven by HealthBlinker, which holds it
            // as _fader.
            hpFader.AutoActive = false;
            HealthBlinker blinker = Add<HealthBlinker>(hpParent);
            Set(blinker, "_fader", hpFader);
            blinker.HpTargetImage = hpImages[0];
            Image blocksIcon = Img("BlocksLeftIcon", c);
            // The blocks-left and time-left texts each carry an AlertEffect and a CanvasGroup from
            // AlertText. The debug buttons below look up the blocks-left one.
            TextMeshProUGUI blocksLeft = AlertText("BlocksLeft", c);
            Image timeIcon = Img("TimeLeftIcon", c);
            TextMeshProUGUI timeLeft = AlertText("TimeLeft", c);
            GameObject progressBar = Go("ProgressBar", c);
            Image progressFill = Img("ProgressFill", progressBar.transform);
            Button pause = Btn("Pause", c, "Pause", On(gm, "PauseBtn"));
            Image watermarkImg = Img("Watermark", c);
            Watermark watermark = Add<Watermark>(watermarkImg.gameObject);
            watermarkImg.enabled = false;
            TickerManager ticker = Ticker("Ticker", c, false);

            // Block controls: rotate, move, drop, undo, the move slider, the choose menu.
            var rotate = new[] { "RotXPositive", "RotXNegative", "RotYPositive", "RotYNegative", "RotZPositive", "RotZNegative" }
                .Select(n => Btn(n, c, n, On(gm, n + "Btn"))).ToList();
            // The order is Front, Back, Left, Right. GameManager's buttons, arrows and tutorial
            // arrow lists are all built in this same order.
            var move = new[] { "MoveFront", "MoveBack", "MoveLeft", "MoveRight" }.Select(n => Btn(n, c, n, On(gm, n + "Btn"))).ToList();
            Button drop = Btn("Drop", c, "Drop", On(gm, "DropBlockBtn"));
            // Given no label because UndoButton needs its own Label child as _undoButtonText.
            Button undo = Btn("Undo", c, null, On(gm, "UndoBtn"));
            UndoButton undoScript = Add<UndoButton>(undo.gameObject);
            Set(undoScript, "_undoButton", undo);
            Set(undoScript, "_undoButtonText", Text("Label", undo.transform, "Undo"));
            // Colours are cast to Color32 because the fields take that type, and Set assigns them
            // by name.
            Set(undoScript, "_originalColor32", (Color32)Color.white);
            Set(undoScript, "_disabledColor32", (Color32)Color.gray);
            TextMeshProUGUI undoCount = Text("UndoCount", undo.transform);
            // GameManager never gets this RaycastMask. It is passed only to the tutorial as
            // _rkRaycastMask.
            RaycastMask undoMask = Add<RaycastMask>(undo.gameObject);

            Slider slider = Add<Slider>(Go("MoveBlockSlider", c));
            SliderZone sliderZone = Add<SliderZone>(slider.gameObject);
            GameObject handle = Go("SliderHandle", slider.transform);
            Add<Image>(handle);
            Animator handleAnimator = Add<Animator>(handle);
            SliderHandle sliderHandle = Add<SliderHandle>(handle);
            // The cast expects Go to have given the handle a RectTransform. Otherwise it throws
            // InvalidCastException.
            slider.handleRect = (RectTransform)handle.transform;
            Set(sliderHandle, "sliderHandleChildImage", Img("HandleImage", handle.transform));
            Set(sliderHandle, "area", Go("FillArea", slider.transform).transform);
            Set(sliderHandle, "scaleContainer", Go("Scale", slider.transform).transform);
            // The fill and scale-mark prefabs become assets, so SliderHandle can clone them at run
            // time rather than use them directly.
            Set(sliderHandle, "fillPrefab", Prefab(() => Img("SliderFill", null).gameObject));
            Set(sliderHandle, "scalePrefab", Prefab(() => Go("SliderScaleMark")));
            Set(sliderHandle, "enabledColor", Color.white);
            Set(sliderHandle, "disabledColor", Color.gray);
            Set(sliderHandle, "enabledBlockColor", Color.white);
            Set(sliderHandle, "disabledBlockColor", Color.gray);

            BlockSelectionTimer selectionTimer = Add<BlockSelectionTimer>(Go("BlockSelectionTimer", c));
            Set(selectionTimer, "fillImage", Img("BlockSelectionTimerFill", selectionTimer.transform));

            // The two spawn buttons are built by hand with an Image, a Button and a BtnSpawnScript
            // each, and carry no label. The tutorial indexes [0] and [1], so the loop must make at
            // least two.
            GameObject chooseMenu = Go("ChooseMenu", c, true, false);
            var spawnButtons = new List<Button>();
            for (int i = 1; i <= 2; i++)
            {
                GameObject b = Go("SpawnBlock" + i, chooseMenu.transform);
                Add<Image>(b);
                Button button = Add<Button>(b);
                BtnSpawnScript spawn = Add<BtnSpawnScript>(b);
                // Wire attaches a handler to a button that was not created through Btn. The
                // handler name is spelled SpawnOBject.
                Wire(button, On(spawn, "SpawnOBject"));
                spawnButtons.Add(button);
            }
            Button changeBlock = Btn("ChangeBlock", chooseMenu.transform, "Change blocks", On(gm, "ChangeBlockInChooseMenuBtn"));
            ChangeBlockButton changeBlockScript = Add<ChangeBlockButton>(changeBlock.gameObject);
            // ChangeBlockButton receives the same Button its GameObject holds. The tutorial later
            // gets this script as _shuffleButton.
            Set(changeBlockScript, "_button", changeBlock);

            // Level objective panel: shown by GameManager at a challenge level's start; a tap dismisses it.
            GameObject objectiveGo = Go("LevelObjective", c, true, false);
            LevelObjective objective = Add<LevelObjective>(objectiveGo);
            Add<Image>(objectiveGo);
            // The whole panel is a button, so a tap anywhere on it calls AnimationEnded.
            Wire(Add<Button>(objectiveGo), On(objective, "AnimationEnded"));
            Set(objective, "levelText", Text("ObjectiveLevel", objectiveGo.transform));
            Set(objective, "objectiveText", Text("ObjectiveText", objectiveGo.transform));
            // The two pattern assignments come after Fill and dereference
            // ObjectiveTextPars_limitByTime and ObjectiveTextPars_limitByBlocksCount, so both must
            // exist by then or a NullReferenceException follows.
            Fill(objective);
            // These are composite format strings with two slots, the score first and the limit
            // second, for example "Score {0} points with {1} blocks".
            objective.ObjectiveTextPars_limitByTime.ObjectiveTextPattern = "Score {0} points in {1}";
            objective.ObjectiveTextPars_limitByBlocksCount.ObjectiveTextPattern = "Score {0} points with {1} blocks";

            GameObject timerPopUp = Go("TimerPopUp", c, true, false);
            Text("TimerPopUpText", timerPopUp.transform, "Faster! From now on a block is chosen for you when the time runs out.");
            // Handlers are passed in order: GameManager records the popup as closed, then the
            // popup object is hidden.
            Btn("CloseTimerPopUp", timerPopUp.transform, "OK", On(gm, "SetTimerPopUpClosed"), On(timerPopUp, "SetActive", false));

            // Pause menu.
            GameObject pauseMenu = Go("PauseMenu", c, true, false);
            PauseMenuManager pmm = Add<PauseMenuManager>(pauseMenu);
            GameObject pauseFrame = Go("PauseFrame", pauseMenu.transform);
            Transform pf = pauseFrame.transform;
            Set(pmm, "creditBalanceText", Text("PauseCreditBalance", pf, "0"));
            var menuButtons = new List<Button>
            {
                Btn("Resume", pf, "Resume", On(gm, "ResumeBtn")),
                Btn("Save", pf, "Save", On(gm, "SaveBtn")),
                Btn("BackToMenu", pf, "Main menu", On(gm, "BackToMenuBtn")),
            };
            // Created now so the pause menu's Tutorial button can reference it. BuildTutorial
            // fills it in at the very end.
            GameObject tutorialGo = Go("Tutorial");   // built below; the pause menu's Tutorial button starts it
            TutorialScript tutorial = Add<TutorialScript>(tutorialGo);
            // Five handlers in order: GameManager's TutorialBtn, resume, activate the tutorial
            // object, mark the launch as UI-called, then launch. Activation comes before the two
            // tutorial calls.
            menuButtons.Add(Btn("Tutorial", pf, "Tutorial", On(gm, "TutorialBtn"), On(gm, "ResumeBtn"), On(tutorialGo, "SetActive", true),
                On(tutorial, "SetCalledByUi"), On(tutorial, "CallTutorialLaunch")));
            Btn("BuyCredits", pf, "Buy credits", On(pmm, "OnBuyCreditsBtn"));
            GameObject store = Go("PauseCreditsStore", pf);
            // A Y scale of 0 flattens the store to nothing. PauseMenuManager receives its
            // transform as creditsStoreRTr.
            store.transform.localScale = new Vector3(1, 0, 1);
            Set(pmm, "creditsStoreRTr", store.transform);
            foreach (int n in new[] { 60, 180, 600 })
                Set(pmm, "price" + n + "creditsText", Text("Price", Btn("PauseBuy" + n + "Credits", store.transform, n + " credits", On(pmm, "OnBuy" + n + "creditsBtn")).transform));
            Btn("PauseWatchVideo", store.transform, "Watch a video (+5)", On(pmm, "OnWatchRewardedAdBtn"));

            // Both confirmation popups are children of the pause menu, and GameManager receives
            // them directly.
            GameObject saved = Go("GameSavedPopUp", pauseMenu.transform, true, false);
            Text("GameSavedText", saved.transform, "Game saved");
            Btn("SavedToMenu", saved.transform, "Main menu", On(gm, "GiveUpBtn"));
            // Resuming from the saved popup hides the popup, shows the pause frame again, then
            // resumes.
            Btn("SavedResume", saved.transform, "Resume", On(saved, "SetActive", false), On(pauseFrame, "SetActive", true), On(gm, "ResumeBtn"));
            GameObject warning = Go("GameSavedWarningPopUp", pauseMenu.transform, true, false);
            Text("GameSavedWarningText", warning.transform, "The game is not saved");
            Btn("GiveUpWithSave", warning.transform, "Save and leave", On(gm, "GiveUpBtnWithSave"));
            Btn("GiveUpWithoutSave", warning.transform, "Leave without saving", On(gm, "GiveUpBtnWithoutSave"));
            // Cancel only restores the pause frame. Unlike SavedResume, it does not call
            // ResumeBtn.
            Btn("WarningCancel", warning.transform, "Cancel", On(warning, "SetActive", false), On(pauseFrame, "SetActive", true));

            // Debug menu: the game's handlers that only a scene or an animation calls.
            GameObject debugPanel = Go("DebugPanel", c, true, false);
            Transform d = debugPanel.transform;
            // The Debug button sits on the main canvas, outside the debug panel, so the panel can
            // be opened while it is hidden.
            Btn("DebugMenu", c, "Debug", On(debugPanel, "SetActive", true));
            foreach (string n in new[] { "RebuildFieldArrVisual", "ClearAllShadowBlockOnField", "MinusHpAnimPlay" }) Btn(n, d, n, On(gm, n));
            // Found with GetComponent because AlertText added the AlertEffect to the blocks-left
            // text.
            AlertEffect blocksAlert = blocksLeft.GetComponent<AlertEffect>();
            Btn("StartFadingEffect", d, "Blocks-left alert fade", On(blocksAlert, "StartFadingEffect"));
            Btn("StopFadingEffect", d, "Stop alert fade", On(blocksAlert, "StopFadingEffect"));
            Btn("CloseDebugMenu", d, "Close", On(debugPanel, "SetActive", false));

            // GameManager's serialized fields.
            gm.ClassicModeConfig = GameAssets.ClassicModeConfig;
            gm.ClassicFloorMaterial = GameAssets.Named("ClassicFloorMaterial");
            gm.Configs = GameAssets.LevelConfigs;
            gm._Materials = GameAssets.Materials;
            gm.blockPrefabs = GameAssets.BlockPrefabs;
            gm.GetBlockWeightsValueStart = GameAssets.StartWeights;
            gm.BlockWeightsValueDefault = GameAssets.DefaultWeights;
            Set(gm, "floorTilePrefab", GameAssets.FloorTilePrefab);
            Set(gm, "scoreEffectPrefab", ScoreEffectPrefab());
            // Builds the fields for combos 2, 3 and 4, for example
            // particlePrefabComboX2DestrouyedLayers (spelled that way). The copy n keeps each
            // lambda's value fixed, and Prefab runs the lambda right away.
            for (int i = 2; i <= 4; i++)
            {
                int n = i;
                Set(gm, "particlePrefabComboX" + n + "DestrouyedLayers", Prefab(() => { GameObject p = Go("ComboX" + n + "Particles", null, false); Add<ParticleSystem>(p); return p; }));
                Set(gm, "delayBeforeStartParticleEffectComboX" + n, 0.3f);
                Set(gm, "particleEffectDurationComboX" + n, 1.5f);
            }
            // The BlockSingle field gets a cube prefab whose material is the asset named
            // ShadowLayer.
            Set(gm, "BlockSingle", Prefab(() =>
            {
                GameObject p = Go("ShadowLayerCube", null, false);
                Add<MeshRenderer>(p).sharedMaterial = GameAssets.Named("ShadowLayer");
                return p;
            }));
            // Fifteen colours stepping from (0.1, 0.2, 0.45) at i = 0 to (0.52, 0.2, 0.17) at i =
            // 14: red adds 0.03 per step and blue loses 0.02.
            Set(gm, "backgroundColorListForClassicMode", Enumerable.Range(0, 15).Select(i => new Color(0.1f + i * 0.03f, 0.2f, 0.45f - i * 0.02f)).ToList());
            Set(gm, "_scoreNumberEffect", scoreEffect);
            Set(gm, "_timerPopUpGameObject", timerPopUp);
            Set(gm, "_speedLabelImg", speedImg);
            Set(gm, "_speedText", speedText);
            // ChooseMenu is set on the existing chooseMenuSetting object, so that object must
            // already exist.
            gm.chooseMenuSetting.ChooseMenu = chooseMenu;
            Set(gm, "scoreShiftForClassicMode", new Vector2(0, 60));
            Set(gm, "scoreNumber", score.Rect());
            Set(gm, "scoreLabel", scoreLabel);
            Set(gm, "FloorParent", floor);
            gm.buttons = move;
            // Each arrow is the Image on its move button. A button without an Image would leave a
            // null entry here.
            gm.arrows = move.Select(b => b.GetComponent<Image>()).ToList();
            // The tutorial's flashing arrows: hidden copies of the move buttons, shown by the slides that ask for a move.
            gm.buttonListForTutorialArrows = new[] { "MoveFront", "MoveBack", "MoveLeft", "MoveRight" }
                .Select(n => { Button b = Btn("Tutorial" + n, c, n, On(gm, n + "Btn")); b.gameObject.SetActive(false); return b; }).ToList();
            // Stored as FieldArrVisualParentTr. The RebuildFieldArrVisual debug button works on
            // what GameManager keeps there.
            gm.FieldArrVisualParentTr = fieldVisual;
            Set(gm, "pauseMenu", pauseMenu);
            Set(gm, "pauseFrame", pauseFrame);
            Set(gm, "cameraEffects", cameraMovement);
            gm.BlockParent = blocks;
            gm.CountOfBlocksImg = blocksIcon;
            gm.CountOfBlocks = blocksLeft;
            gm.EndTimeImage = timeIcon;
            gm.EndTime = timeLeft;
            gm.LevelNumber = levelNumber;
            gm.HpImagesParent = hpParent;
            gm.HpImages = hpImages;
            gm.MainCanvas = mainCanvas;
            // Both end-of-level canvases are built now as assets, and GameManager gets their
            // Canvas components.
            gm.NextLevelCanvasPrefab = NextLevelCanvasPrefab();
            gm.GameOverCanvasPrefab = GameOverCanvasPrefab();
            gm.GameSavedPopUp = saved;
            gm.GameSavedWarningPopUp = warning;
            Set(gm, "_grayscaleCameraEffect", grayscale);
            gm.Watermark = watermark;
            // GameManager keeps the spawn buttons' GameObjects, while the tutorial below gets the
            // Button components.
            gm.SpawnButtons = spawnButtons.Select(b => b.gameObject).ToList();
            Set(gm, "progressBarFillImg", progressFill);
            Set(gm, "blockSelectionTimer", selectionTimer);
            Set(gm, "levelObjective", objective);
            gm._Credits = creditsText;
            gm.UndoCountText = undoCount;
            Set(gm, "cameraPivot", pivot);
            Set(gm, "shadowBlockParent", shadowBlocks);
            Set(gm, "shadowBlockParentForTutorial", shadowBlocksTutorial);
            Set(gm, "menuButtonList", menuButtons);
            gm.MoveBlockSlider = slider;
            gm.SliderHandle = sliderHandle;
            gm.SliderZone = sliderZone;
            gm.ParentForShadowLayer = shadowLayer;
            // Fill(gm) comes after every direct and Set assignment on GameManager.
            Fill(gm);

            // Runs after GameManager's Fill and passes the real controls, so the tutorial works on
            // the same buttons, slider and pivot that GameManager holds.
            BuildTutorial(tutorial, gm, pivot, drop, undo, undoScript, undoMask, changeBlock, changeBlockScript, spawnButtons, slider, handleAnimator);
        }

        /// <summary>A text with a CanvasGroup and AlertEffect (the limits GameManager makes pulse).</summary>
        static TextMeshProUGUI AlertText(string name, Transform parent)
        {
            TextMeshProUGUI t = Text(name, parent);
            // C# evaluates left to right, so the AlertEffect is added before the CanvasGroup,
            // which is then assigned as its _currentGroup.
            Set(Add<AlertEffect>(t.gameObject), "_currentGroup", Add<CanvasGroup>(t.gameObject));
            return t;
        }

        /// <summary>
        /// An extension method, allowed because Scenes is a top-level static class. The cast throws
        /// InvalidCastException if the transform is not a RectTransform.
        /// </summary>
        static RectTransform Rect(this Component c) => (RectTransform)c.transform;

        /// <summary>Puts the game's DailyRewardButton (the once-a-day rule and its "(Redeemed)" text) on a button.</summary>
        static void DailyRewardBtn(Button daily)
        {
            // The menu and the game-over screen both use this. All texts and the icon are children
            // of the given button, and the colours are set before Fill.
            DailyRewardButton dailyReward = Add<DailyRewardButton>(daily.gameObject);
            Set(dailyReward, "_dailyText", Text("DailyText", daily.transform, "Daily reward +25"));
            Set(dailyReward, "_dailyRewardText", Text("DailyRewardText", daily.transform));
            Set(dailyReward, "_videoIcon", Img("VideoIcon", daily.transform));
            Set(dailyReward, "_initialDailyTextColor", Color.white);
            Set(dailyReward, "_initialRedeemTextColor", Color.yellow);
            Set(dailyReward, "_initialVideoIconColor", Color.white);
            Fill(dailyReward);
        }

        /// <summary>
        /// The level's top ticker passes false, and the game-over ticker passes true.
        /// </summary>
        static TickerManager Ticker(string name, Transform parent, bool afterGameOver)
        {
            GameObject go = Go(name, parent);
            TickerManager ticker = Add<TickerManager>(go);
            ticker.EvenAfterGameOver = afterGameOver;
            // Child names come from the given name, so Ticker gives TickerPanel and TickerText,
            // and GameOverTicker gives GameOverTickerPanel.
            GameObject tickerObject = Go(name + "Panel", go.transform, true, false);
            Set(ticker, "_tickerGameObject", tickerObject.transform);
            Set(ticker, "_tickerMeshProUgui", Text(name + "Text", tickerObject.transform));
            Set(ticker, "_animationDuration", 2f);
            Set(ticker, "_fadeInDuration", 0.2f);
            Set(ticker, "_fadeOutDuration", 0.3f);
            Set(ticker, "_fadeOutDurationDelay", 1.5f);
            Fill(ticker);
            return ticker;
        }

        /// <summary>Builds a prefab (an asset: no messages, kept across scene loads).</summary>
        static GameObject Prefab(System.Func<GameObject> make)
        {
            // make runs once, immediately, and the result is turned into an asset before it is
            // returned.
            GameObject p = make();
            EngineHost.MakeAsset(p);
            return p;
        }

        static GameObject ScoreEffectPrefab() => Prefab(() =>
        {
            GameObject root = Go("ScoreEffect", null, false);
            ScoreEffect effect = Add<ScoreEffect>(root);
            GameObject canvas = Go("ScoreCanvas", root.transform, true, false);
            Add<Canvas>(canvas);
            // The billboard is on the canvas, not the root, so only the score text turns to face
            // the camera.
            Add<CameraFacingBillboard>(canvas);
            Mask mask = Add<Mask>(Go("ScoreMask", canvas.transform));
            // Reads the Canvas back with GetComponent because Add's result was not kept.
            Set(effect, "scoreCanvas", canvas.GetComponent<Canvas>());
            Set(effect, "scoreMask", mask);
            Set(effect, "scoreText", Text("ScoreEffectText", mask.transform));
            Set(effect, "scoreTmpParentTr", canvas.transform);
            // The particle system is a sibling of the canvas under the root.
            Set(effect, "particle", Add<ParticleSystem>(Go("ScoreParticles", root.transform, false)));
            return root;
        });

        static Canvas NextLevelCanvasPrefab()
        {
            // Unlike the score prefab, the whole tree is built as ordinary objects and turned into
            // an asset only at the end, after its buttons are wired.
            GameObject root = Go("NextLevelCanvas");
            Canvas canvas = Add<Canvas>(root);
            NextLevelController controller = Add<NextLevelController>(root);
            GameObject screen = Go("NextLevelScreen", root.transform);
            Set(controller, "screenCG", Add<CanvasGroup>(screen));
            Text("NextLevelText", screen.transform, "Level complete!");
            Btn("NextLevel", screen.transform, "Next level", On(controller, "OnNextLevelBtn"));
            Btn("NextLevelMainMenu", screen.transform, "Main menu", On(controller, "OnMainMenuBtn"));
            EngineHost.MakeAsset(root);
            // Returns the Canvas, since GameManager's NextLevelCanvasPrefab field holds a Canvas
            // rather than a GameObject.
            return canvas;
        }

        static Canvas GameOverCanvasPrefab()
        {
            GameObject root = Go("GameOverCanvas");
            Canvas canvas = Add<Canvas>(root);
            GraphicRaycaster raycaster = Add<GraphicRaycaster>(root);
            Animator animator = Add<Animator>(root);
            GameOverManager gom = Add<GameOverManager>(root);
            Transform r = root.transform;
            // The canvas, raycaster and animator are on the root and assigned as public fields.
            // The hide clip is a new AnimationClip named HideGameOverCanvas with length 0.5f.
            gom.MainCanvas = canvas;
            gom.CanvasRaycaster = raycaster;
            gom.GameOverCanvasAnimator = animator;
            gom.HideGOCClip = new AnimationClip { name = "HideGameOverCanvas", length = 0.5f };
            gom.BackGround = Img("Background", r);
            TextMeshProUGUI title = Text("GameOverTitle", r, "Game over");
            TextFader fader = Add<TextFader>(title.gameObject);
            Set(fader, "_texts", new TMP_Text[] { title });
            Set(gom, "_textFaders", new[] { fader });

            GameObject cont = Go("Continue", r);
            Set(gom, "_continueButtonCG", Add<CanvasGroup>(cont));
            Button pay = Btn("PayToContinue", cont.transform, "Continue", On(gom, "OnPayToContinueBtn"));
            Set(gom, "payToContinueBtn", pay);
            Set(gom, "_timerImage", Img("Timer", pay.transform));
            Set(gom, "necessaryPaymentText", Text("NecessaryPayment", pay.transform));
            // Makes one cost text per GameOverReason value, named "Cost " plus the value, so each
            // new enum member gets its own GameOverPayment automatically.
            foreach (GameOverReason reason in System.Enum.GetValues(typeof(GameOverReason)))
                Set(Add<GameOverPayment>(Text("Cost " + reason, cont.transform).gameObject), "gameOverReason", reason);

            GameObject normal = Go("NormalButtons", r, true, false);
            Set(gom, "normalBtnsGO", normal);
            Transform n = normal.transform;
            Btn("GoToMainMenu", n, "Main menu", On(gom, "GoToMainMenuBtn"));
            Btn("GameOverLeaderboard", n, "Leaderboard", On(gom, "OnLeaderboardPress"));
            Btn("GameOverCredits", n, "Credits", On(gom, "ToggleCreditsPanel"));
            // Here the daily reward goes through GameOverManager, while the menu's daily button
            // calls AdsManager directly.
            DailyRewardBtn(Btn("GameOverDailyReward", n, null, On(gom, "ShowDailyRewardAdBtn")));
            Btn("GameOverWatchVideo", n, "Watch a video (+5)", On(gom, "OnWatchRewardedAdBtn"));

            GameObject store = Go("GameOverCreditsStore", r);
            Set(gom, "creditsStoreRTr", store.transform);
            Set(gom, "creditBalanceText", Text("GameOverCreditBalance", store.transform, "0"));
            // k is used because n already names the NormalButtons transform. For 60 this sets
            // price60creditsText and wires OnBuy60creditsBtn.
            foreach (int k in new[] { 60, 180, 600 })
                Set(gom, "price" + k + "creditsText", Text("Price", Btn("GameOverBuy" + k + "Credits", store.transform, k + " credits", On(gom, "OnBuy" + k + "creditsBtn")).transform));
            Set(gom, "_ticker", Ticker("GameOverTicker", r, true));
            Fill(gom);
            // MakeAsset comes last, after Fill(gom) and the ticker are in place.
            EngineHost.MakeAsset(root);
            return canvas;
        }

        #endregion

        #region Tutorial

        /// <summary>The tutorial canvas. Its references to the game's controls point to the real ones; its own
        /// slides are texts (what each slide asks of the player) and blank parts.</summary>
        static void BuildTutorial(TutorialScript tut, GameManager gm, GameObject pivot, Button drop, Button undo, UndoButton undoScript,
            RaycastMask undoMask, Button changeBlock, ChangeBlockButton changeBlockScript, List<Button> spawnButtons, Slider slider, Animator handleAnimator)
        {
            // The tutorial object was created in BuildLevel. It gets its own Canvas here, and
            // every slide part becomes its child.
            Add<Canvas>(tut.gameObject);
            Transform t = tut.transform;
            Set(tut, "_dropButton", drop);
            Set(tut, "_respawnButton", changeBlock);
            Set(tut, "_shuffleButton", changeBlockScript);
            Set(tut, "_undoButton", undo);
            Set(tut, "_rkRaycastMask", undoMask);
            Set(tut, "_undoButtonScript", undoScript);
            // Indexes [0] and [1], so BuildLevel must create at least two spawn buttons.
            Set(tut, "_firstBlockButton", spawnButtons[0]);
            Set(tut, "_secondBlockButton", spawnButtons[1]);
            Set(tut, "_firstBlockInChooseWindow", spawnButtons[0].gameObject);
            Set(tut, "_secondBlockInChooseWindow", spawnButtons[1].gameObject);
            Set(tut, "sliderParent", slider.gameObject);
            Set(tut, "sliderHandleFlashingAnimation", handleAnimator);
            Set(tut, "_mainCameraPivotGameObject", pivot);
            Set(tut, "blockPrefabsForTutorial", GameAssets.TutorialBlockPrefabs);

            // Slides' shapes and targets on the classic 5x5 field (spawn column 2,2).
            Set(tut, "_firstBlockTypeCB", "L_Shape_13");
            Set(tut, "_secondBlockTypeCB", "T_Shape_31");
            Set(tut, "_firstBlockTypeCOMPLETE", "S_Shape_h1");
            Set(tut, "_secondBlockTypeCOMPLETE", "L_Shape_112");
            Set(tut, "_firstBlockForSlide8", "Tripod_13");
            Set(tut, "_secondBlockForSlide8", "Single");
            Set(tut, "_firstBlockTypeFinishedSlide", "T_Shape_31");
            Set(tut, "_secondBlockTypeFinishedSlide", "L_Shape_13");
            Set(tut, "_targetPosSlide3", new V3Int(3, 0, 1));
            Set(tut, "_targetPositionOfShadowBlockPointerOneMore", new V3Int(3, 0, 2));
            Set(tut, "_targetPosSlide11", new V3Int(2, 0, 3));
            Set(tut, "_pinkSquareSpawnPosition", new V3Int(3, 14, 3));
            Set(tut, "_cameraAngleOnClassicStartVector3", new Vector3(0, 0, 0));
            Set(tut, "_dragTranslationSpeed", 150f);
            Set(tut, "_expectedSwipeForwardReturnState", "Right");
            Set(tut, "_expectedSwipeBackwardReturnState", "Left");
            Set(tut, "_finalChallengeTutorialSlide", "ChallengeModeUi");
            Set(tut, "_slideAppearDuration", 0.3f);
            Set(tut, "_slideMoveSpeed", 2000f);
            Set(tut, "_slideAppearScale", Vector3.one);
            Set(tut, "_slideDisappearScale", Vector3.zero);
            Set(tut, "_updateInterval", 0.1f);
            Set(tut, "_moveActionDelay", 0.1f);
            Set(tut, "_challengeRulesStepWaitTime", 0.3f);
            Set(tut, "_challengeRulesOnCompleteWaitTime", 1f);
            Set(tut, "_uiHighlightOnStepWaitTime", 1f);

            // What each slide shows.
            var texts = new Dictionary<string, string>
            {
                { "_bottomTextCB", "Tap the first block to choose it" }, { "_middleTextCB", "Choose a block" },
                { "_topTextRB", "Rotate the block" }, { "_bottomTextRB", "Use the rotate buttons" },
                { "_topTextMB", "Move the block over its shadow mark" }, { "_textHintMove", "Move and rotate the block to the mark" },
                { "_textHintDrop", "Now drop it" }, { "_bottomTextHintDrop", "Slide it down or tap Drop" },
                { "_middleTextComplete", "Choose the second block" }, { "_topTextHINT", "Hint" },
                { "_middleTextAdvMoves", "Choose a block for an advanced move" }, { "_topTextDragging", "Swipe left and up to turn the view" },
                { "_textFillEmptySpaces", "Fill the empty spaces" }, { "_topBannerText", "" }, { "_middleBannerText", "" }, { "_bottomBannerText", "" },
            };
            // Each key is both the field name and the child's name. The text starts hidden, and
            // the three banner texts start empty.
            foreach (var kv in texts) Set(tut, kv.Key, Hidden(Text(kv.Key, t, kv.Value).gameObject));
            var slides = new Dictionary<string, string>
            {
                { "_slide11Objects", "Move the block to the marked place" }, { "_slide12Objects", "Drop it" },
                { "_slide15Objects", "Slide it down and drop it" }, { "_slide16Objects", "Move the block forward" },
                { "_slide17Objects", "Undo your last move" }, { "_slide18Objects", "Change the offered blocks" },
            };
            // Each slide field takes an array, so every slide starts as a one-element array
            // holding its hidden text.
            foreach (var kv in slides) Set(tut, kv.Key, new[] { Hidden(Text(kv.Key, t, kv.Value).gameObject) });
            // Slide 16 has its own arrow to move the block forward; slide 17 shows the undo button.
            GameObject front = Btn("TutorialSlideMoveFront", t, "MoveFront", On(gm, "MoveFrontBtn")).gameObject;
            front.SetActive(false);
            // Reads back the single text stored above and replaces the array with that text plus
            // the hidden forward-move button.
            Set(tut, "_slide16Objects", new[] { ((GameObject[])Get(tut, "_slide16Objects"))[0], front });
            // Slide 17's second object is the live undo button from the HUD, not a copy.
            Set(tut, "_slide17Objects", new[] { ((GameObject[])Get(tut, "_slide17Objects"))[0], undo.gameObject });

            GameObject last = Go("TutorialLastSlide", t, true, false);
            Text("TutorialLastSlideText", last.transform, "Well done! Now play.");
            // Both this Play button and TutorialStartGame call StartGameAfterCompleteTutorial.
            Set(tut, "_tutorialPlayButton", Btn("TutorialPlay", last.transform, "Play", On(tut, "StartGameAfterCompleteTutorial")));
            Set(tut, "_lastSlideObjects", new[] { last });

            // The handler is named KillScriptWitout. The tutorial receives the skip button's
            // transform, not the Button.
            Button skip = Btn("TutorialSkip", t, "Skip tutorial", On(tut, "KillScriptWitout"));
            Set(tut, "_tutorialSkipButton", skip.transform);
            GameObject startGame = Btn("TutorialStartGame", t, "Start game", On(tut, "StartGameAfterCompleteTutorial")).gameObject;
            // Two empty objects and the start-game button form the array stored as
            // _needToBeDisabledGameObjectsArray.
            Set(tut, "_needToBeDisabledGameObjectsArray", new[] { Go("_needToBeDisabled0", t), Go("_needToBeDisabled1", t), startGame });

            // Challenge tutorial: an entry menu, rule slides turned by the left and right buttons, a play button.
            GameObject challengeMenu = Go("ChallengeTutorialMenu", t, true, false);
            Text("ChallengeTutorialMenuText", challengeMenu.transform, "Challenge mode: learn the rules?");
            Btn("StartChallengeTutorial", challengeMenu.transform, "Show me", On(tut, "StartChallengeModeTutorial"));
            Set(tut, "_challengeMenu", challengeMenu);
            GameObject slideParent = Go("TutorialSlides", t, true, false);
            Add<Image>(slideParent);
            Set(tut, "_slideParentRectTransform", slideParent.transform);
            // Re-pointing t places the left, right and play buttons under the slide parent. t is
            // reset to the tutorial's transform afterwards.
            t = slideParent.transform;
            // Both arrows first call ChangeAllButonsInteractable(false), then UiControlButtonClick
            // with 0 (left) or 2 (right), then DestroyArrows or GoOnLastSlide.
            Button left = Btn("TutorialLeft", t, "<", On(tut, "ChangeAllButonsInteractable", false), On(tut, "UiControlButtonClick", 0), On(tut, "DestroyArrows"));
            Button right = Btn("TutorialRight", t, ">", On(tut, "ChangeAllButonsInteractable", false), On(tut, "UiControlButtonClick", 2), On(tut, "GoOnLastSlide"));
            // The ImageFade is added and filled on the right arrow only.
            Add<ImageFade>(right.gameObject);
            Fill(right.GetComponent<ImageFade>());
            Set(tut, "_uiControlLeftButton", left);
            Set(tut, "_uiControlRightButton", right);
            // Starts hidden. When used, it sets GameManager's challenge-tutorial flag before
            // starting the game.
            GameObject play = Btn("ChallengeTutorialPlay", t, "Play", On(gm, "SetChallengeModeTutorialToTrue"), On(tut, "StartGameAfterCompleteTutorial")).gameObject;
            play.SetActive(false);
            Set(tut, "_challengeBtnPlay", play);
            t = tut.transform;
            // Five rule texts, the first empty, one for each of the five challenge slides that
            // Fill is asked to create below.
            string[] rules = { "", "Fill the floor's coloured cells with blocks of the same colour", "Each wrong colour costs a life", "Reach the score before the blocks or the time run out", "Watch the score, the lives and the limit at the top" };
            // Each pair names an array or list field and the element count Fill is given for it.
            // The loop below relies on _challengeSlidesArray holding at least rules.Length
            // entries.
            Fill(tut, ("_lighersClassesList", 6), ("_challengeSlidesArray", 5), ("_slidesArray", 10), ("_challengeRulesShapeClassArray", 3),
                ("_slideParentDestinationTransformsArray", 4), ("_uiHighlightTargetsList", 2), ("_uiClassicHighlightTargetsList", 2));
            // Read as a non-generic IList, and each element's SlideGameObject is read by name, so
            // only the field name is relied on here.
            var slideList = (System.Collections.IList)Get(tut, "_challengeSlidesArray");
            for (int i = 0; i < rules.Length; i++)
            {
                var slide = (GameObject)Get(slideList[i], "SlideGameObject");
                Text("RuleText", slide.transform, rules[i]);
                slide.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the same object, so it can wrap a creation call inline, as the tutorial texts
        /// do.
        /// </summary>
        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        #endregion
    }
}
