/*
 * Runs one block-stacking puzzle scene. It picks a level config (the classic-mode config, or a
 * numbered challenge config), builds a 3D cell grid, floor tiles and a hidden shadow layer, and
 * then drives play with two coroutines. GameFlowCoroutine drops the current block one layer every
 * MoveBlockTime seconds. WaitForBlockPlacing offers choose-menu blocks, waits for the chosen block
 * to settle, clears full layers, adds score, switches music and checks win or loss before looping.
 * Shared state such as fieldArr, currentBlock, isBlockSpawned, blockSpawnIsAllowed and the
 * destroyed-layer counter links those loops with the button handlers for moving, rotating,
 * dropping, undoing and refreshing. Progress is written to and restored from per-mode GameProgress
 * save data, and the static Instance lets other scripts reach the active manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Blocks;
using DG.Tweening;
using EZCameraShake;
using MenuScripts;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;
using System.Linq;
using Ads;
using Utility;
using Watermarks;
using GameAnalyticsSDK;
using UI_Signals;
using UnityStandardAssets.ImageEffects;

namespace GameControl
{
    /// <summary>
    /// Scene-wide controller reached through the static Instance. It owns the field grid, the
    /// floor, the choose menu, scoring, music fades, saving and game-over or next-level
    /// transitions. Most of its state is plain fields that its coroutines and UI callbacks read and
    /// write in a fixed order, so changing when a flag is set can stall or skip one of the play
    /// loops.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Fog colour applied once in Start, only when the loaded challenge level's ChapterNumber
        /// equals chapterNumberToReskin.
        /// </summary>
        [Header("Sam Edition")]
        [SerializeField] private Color colorToReskinChapter;
        [SerializeField] private int chapterNumberToReskin;
        /// <summary>
        /// Classic-mode fog colours, indexed by destroyed layers divided by four and capped at
        /// index 14. The list needs at least 15 entries once 56 layers are reached; with fewer
        /// entries the per-frame lookup fails when a high band is reached.
        /// </summary>
        [SerializeField] private List<Color> backgroundColorListForClassicMode;
        
        #region Declaration

        #region Singleton

        /// <summary>
        /// Set by the first manager to run Awake; a later duplicate destroys its own GameObject
        /// instead of replacing it.
        /// </summary>
        public static GameManager Instance;

        #endregion

        #region Classic mode setting
        /// <summary>
        /// Used instead of a numbered config when IsClassicMode is set. Start forces its isCanMove
        /// to true and keeps its BlockSecOnLayerMoveTime as the base drop interval.
        /// </summary>
        [Header("Classic mode setting")]
        public LevelConfig ClassicModeConfig;
        /// <summary>
        /// Assigned to every floor tile in classic mode, where tiles are not painted with level
        /// colours.
        /// </summary>
        public Material ClassicFloorMaterial;

        #endregion

        #region Config & Configs

        /// <summary>
        /// Backing field of LevelConfig, filled in Start from Configs or ClassicModeConfig. Every
        /// grid size, height and colour read in this class comes from it.
        /// </summary>
        [SerializeField] private LevelConfig levelConfig;
        /// <summary>
        /// Formatted with configCnt to find a challenge config by asset name. For example,
        /// configCnt 3 gives "Level Config 3", which must equal a config's name in Configs exactly.
        /// </summary>
        [SerializeField] private string levelConfigNamePattern = "Level Config {0}";

        public List<LevelConfig> Configs = new List<LevelConfig>();

        /// <summary>
        /// Static, so it keeps its value across scene reloads. It picks the challenge config in
        /// Start and is written into the challenge save.
        /// </summary>
        public static int configCnt;

        #endregion

        #region Materials
        
        /// <summary>
        /// Template materials. Callers pass them through GetMaterialInstance so that tweens and
        /// emission changes act on per-template clones rather than on the template assets.
        /// </summary>
        public Materials _Materials = new Materials();

        #endregion

        #region Block

        /// <summary>
        /// Prefab catalogue searched by BlockType. SpawnSingleBlock and SpawnShadowBlock use
        /// Enumerable.Single, so each type they look up must appear exactly once or they throw.
        /// SetWeightsToBlocks writes new weights into these prefab objects every turn.
        /// </summary>
        public List<Blocks.Block> blockPrefabs;

        /// <summary>
        /// Instantiated once per scored block; the prefab must carry a ScoreEffect component.
        /// </summary>
        [SerializeField] private GameObject scoreEffectPrefab;

        #endregion

        #region FloorTile

        [SerializeField] private GameObject floorTilePrefab;
        /// <summary>
        /// Played by the Score setter with the new value before the value is stored.
        /// </summary>
        [SerializeField] private ChangeNumberEffect _scoreNumberEffect;

        #endregion

        /// <summary>
        /// Shown by ShowTimerPopUpCor after a layer-clearing animation has finished.
        /// </summary>
        [SerializeField] private GameObject _timerPopUpGameObject;
        /// <summary>
        /// Written into and read from the classic save; SetTimerPopUpClosed sets it.
        /// </summary>
        internal bool TimerPopUpClosed;
        [SerializeField] private int _scoreMultiplier;
        /// <summary>
        /// Destroyed-layer count at which the timer pop-up is shown, once for each upward crossing
        /// of this value.
        /// </summary>
        [SerializeField] private int _speedPopUpToViewCount = 10;
        
        #region Speed Score(Mode Rabbit)
        /// <summary>
        /// Speed label and counter are hidden in challenge mode; _speedText shows
        /// DestroyedLayersAmount on every set.
        /// </summary>
        [Header("Speed")]
        [SerializeField] private Image _speedLabelImg;
        [SerializeField] private TextMeshProUGUI _speedText;
        /// <summary>
        /// Recomputed on every DestroyedLayersAmount set as value &gt;= threshold. The pop-up
        /// therefore fires only on the set that first reaches the threshold, and resetting the
        /// count to zero rearms it.
        /// </summary>
        private bool _speedPopUpViewed = false;
        #endregion

        #region ChooseMenuSetting
        /// <summary>
        /// Supplies the initial X rotation, the scale and the ChooseMenu object that SpawnBlock
        /// applies to each menu block.
        /// </summary>
        public ChooseMenuSetting chooseMenuSetting = new ChooseMenuSetting();
        #endregion

        #region Layers, credits & alerts settings
        /// <summary>
        /// Layer names passed to LayerMask.NameToLayer when blocks, floor tiles and menu blocks are
        /// created; a name missing from the project's layer list yields -1.
        /// </summary>
        public Layers layers = new Layers();
        /// <summary>
        /// Credit costs checked and charged by UndoBtn and ChangeBlockInChooseMenuBtn.
        /// </summary>
        public DecreaseCreditsValues decreaseCreditsValues = new DecreaseCreditsValues();
        /// <summary>
        /// Thresholds read by the CntOfBlocks and LevelTimeLeft setters to start or stop their
        /// label's scaling alert.
        /// </summary>
        public AlertSettings AlertSettings = new AlertSettings();
        #endregion

        #region Animations

        /// <summary>
        /// Offset ranges, random duration ranges, glow powers and delays for every material-offset
        /// animation, read under short prefixes such as BDD, D1 to D3, NL and HD.
        /// </summary>
        public AnimationsSetting animationsSetting = new AnimationsSetting();

        public float HpDisappearTime = 0.5f;
        
        /// <summary>
        /// Tween durations for a block part that falls by one to four layers after a clear; a part
        /// falling five or more layers is moved in the grid but gets no tween.
        /// </summary>
        [Header("Animations Durations for Move Block Part")]
        [SerializeField] private float DurationOfAnimationMoveBlockPartDescent1 = 0.1f;
        [SerializeField] private float DurationOfAnimationMoveBlockPartDescent2 = 0.2f;
        [SerializeField] private float DurationOfAnimationMoveBlockPartDescent3 = 0.3f;
        [SerializeField] private float DurationOfAnimationMoveBlockPartDescent4 = 0.4f;

        #endregion

        #region Particle effects

        /// <summary>
        /// Effects for clearing two, three or four layers at once; a single cleared layer uses none
        /// of them.
        /// </summary>
        [SerializeField] private GameObject particlePrefabComboX2DestrouyedLayers;
        [SerializeField] private GameObject particlePrefabComboX3DestrouyedLayers;
        [SerializeField] private GameObject particlePrefabComboX4DestrouyedLayers;

        /// <summary>
        /// Seconds ParticleEffectForDestroyedLayer waits before spawning the matching effect.
        /// </summary>
        [SerializeField] private float delayBeforeStartParticleEffectComboX2;
        [SerializeField] private float delayBeforeStartParticleEffectComboX3;
        [SerializeField] private float delayBeforeStartParticleEffectComboX4;

        /// <summary>
        /// Lifetime passed to Destroy for the spawned effect.
        /// </summary>
        [SerializeField] private float particleEffectDurationComboX2;
        [SerializeField] private float particleEffectDurationComboX3;
        [SerializeField] private float particleEffectDurationComboX4;

        #endregion

        #region Vibration

        /// <summary>
        /// Each vibration lasts vibrateTimeInMS; the loop then waits vibrate plus sleep time in
        /// seconds. For example 50 ms and 150 ms give a 0.2 s step.
        /// </summary>
        [SerializeField] private long vibrateTimeInMS;
        [SerializeField] private long sleepBetweenVibrationInMS;

        #endregion

        #region Settings

        /// <summary>
        /// Added once in Start to the score number and label anchored positions in classic mode,
        /// where the level and progress UI is hidden.
        /// </summary>
        [SerializeField] private Vector2 scoreShiftForClassicMode;
        [SerializeField] private RectTransform scoreNumber;
        [SerializeField] private RectTransform scoreLabel;

        [SerializeField] private Transform FloorParent;

        /// <summary>
        /// While true, GameFlowCoroutine and SpawnBlocks wait, PauseBtn does nothing, and the
        /// application pause and focus handlers return early. It is restored from save data on
        /// load.
        /// </summary>
        internal bool GameOverRunning;

        /// <summary>
        /// Inputs to the block scale computed in Start; see the worked example there.
        /// </summary>
        [SerializeField] private float fieldSize = 7f;
        [SerializeField] private float heightLimitForScaleFactorEqualToOne = 10;
        [SerializeField] private float maxBlockPartScale = 1.0f;


        #endregion

        #region Arrows
        
        /// <summary>
        /// Move arrows faded and button groups toggled together by ArrowOn and ArrowOff.
        /// </summary>
        public List<Image> arrows = new List<Image>();
        public List<Button> buttons = new List<Button>();
        public List<Button> buttonListForTutorialArrows = new List<Button>();

        #endregion

        #region Floor

        /// <summary>
        /// In classic mode, once the destroyed-layer count is above this value the drop interval
        /// stops shrinking.
        /// </summary>
        [Header("Dropping Speed")]
        [SerializeField] private int countOfDestroyedLayersToStopIncreaseDroppingSpeed = 35;

        /// <summary>
        /// Computed once in Start, then used both as the spacing between floor and shadow-layer
        /// cells and as their uniform scale.
        /// </summary>
        private float blockPartScaleFactor;
        private Vector3 blockPartScaleFactorV3;

        /// <summary>
        /// Indexed [row, column]. GenerateFloor fills it, and cells whose level height is
        /// FLOOR_NULL stay null.
        /// </summary>
        internal FloorTile[,] floorArr;

        #endregion

        #region Block Manipulation
        
        /// <summary>
        /// True while the player's block is in play. WaitForBlockPlacing clears it after placement
        /// and UndoBtn clears it on undo; GameFlowCoroutine only moves a block while it is true.
        /// </summary>
        internal bool isBlockSpawned = false;

        /// <summary>
        /// Parent for the debug cubes built by RebuildFieldArrVisual.
        /// </summary>
        public Transform FieldArrVisualParentTr;
        /// <summary>
        /// Indexed [X row, Y layer, Z column]. A column whose level height is FLOOR_NULL holds null
        /// at every Y; other cells hold a CellStructure, which may or may not contain a block part.
        /// </summary>
        private CellStructure[,,] fieldArr;
        /// <summary>
        /// Level height codes read from IntLevelList. FLOOR_NULL (0) marks no floor; a value v
        /// spawns prebuilt cubes for Y below v - FLOOR_0_CUBE, so 1 means bare floor and 3 means
        /// cubes at Y 0 and 1.
        /// </summary>
        public static readonly int FLOOR_NULL;
        public static readonly int FLOOR_0_CUBE = 1;
        public static readonly int FLOOR_1_CUBE = 2;
        public static readonly int FLOOR_2_CUBE = 3;

        /// <summary>
        /// The falling or placed block that the move, rotate, drop and undo buttons act on.
        /// </summary>
        internal Blocks.Block currentBlock;
        /// <summary>
        /// Preview copy built by SpawnShadowBlock and destroyed at placement or undo.
        /// </summary>
        internal Blocks.Block shadowBlock;

        internal V3Int spawnShadowBlockPos;

        /// <summary>
        /// Set by SpawnChooseMenuBlocks; while true SpawnBlocks offers no new menu. UndoBtn clears
        /// it after destroying the menu blocks.
        /// </summary>
        internal bool chooseMenuIsActive = false;

        #endregion

        #region Sounds

        /// <summary>
        /// levelAS is created in Start; intenseAS is created on first need; pauseMenuAS exists only
        /// while the pause menu is open.
        /// </summary>
        [HideInInspector] public AudioSource levelAS;
        [HideInInspector] public AudioSource pauseMenuAS;
        [HideInInspector] public AudioSource intenseAS;

        /// <summary>
        /// Remembers that classic intense music was faded out by PauseBtn, so ResumeBtn fades it
        /// back in instead of the level track.
        /// </summary>
        private bool intenseASPlay;

        #endregion

        #region PauseSetting

        /// <summary>
        /// The pause menu is shown by PauseBtn; the pause frame is hidden when a save or warning
        /// pop-up replaces it.
        /// </summary>
        [SerializeField] private GameObject pauseMenu;
        [SerializeField] private GameObject pauseFrame;

        [SerializeField] internal CameraMovement cameraEffects;

        private bool isPaused;

        #endregion

        #region Destroy Layers

        /// <summary>
        /// Until _turns reaches this value, inverted prefabs are excluded from the random pick and
        /// the start weight file is applied.
        /// </summary>
        [SerializeField] private int _turnsCountWithoutInverted = 5;

        /// <summary>
        /// True from a full layer being found until the falling animation ends.
        /// </summary>
        [HideInInspector] public bool destroyedLayersIsActiveNow;

        #endregion

        #region DefaultLevelsSetting
        
        /// <summary>
        /// Number of FLOOR_NULL columns, counted at layer 0 by the init and restore methods. The
        /// full-layer test subtracts it. Those methods only add to it, so each scene must build its
        /// field once.
        /// </summary>
        internal int CountOfEmptyCells = 0;

        public Transform BlockParent;


        public Image CountOfBlocksImg;
        public TextMeshProUGUI CountOfBlocks;

        public Image EndTimeImage;
        public TextMeshProUGUI EndTime;

        /// <summary>
        /// Backing field of CntOfBlocks; only challenge levels without a timer set it.
        /// </summary>
        private int cntOfBlocks;
        /// <summary>
        /// Stops the countdown in Update; set when time runs out so that game over fires once.
        /// </summary>
        public bool stopTime = false;
        /// <summary>
        /// CntOfBlocks at or below this value counts as few moves left for the intense-music
        /// switch.
        /// </summary>
        [SerializeField] private int countOfBlocksLeftToChangeSoundOnMoreIntense = 5;
        /// <summary>
        /// In classic mode, a stack taller than this many layers switches to intense music and
        /// shows the shadow layer.
        /// </summary>
        [SerializeField] private int maxCountLayersToMakeSoundIntense = 7;
        public TextMeshProUGUI LevelNumber;
        public GameObject HpImagesParent;

        public AnimationCurve hpCurva;

        /// <summary>
        /// Bonus added once per placement by how many layers it cleared; clearing five or more adds
        /// no bonus.
        /// </summary>
        [SerializeField] private int bonusScoreFor1Layer = 10000;
        [SerializeField] private int bonusScoreFor2Layer = 25000;
        [SerializeField] private int bonusScoreFor3Layer = 40000;
        [SerializeField] private int bonusScoreFor4Layer = 60000;

        /// <summary>
        /// Alert flags, so the scaling effect is started once on crossing down to the threshold and
        /// stopped once on crossing back above it.
        /// </summary>
        private bool timeAlertIsAlreadyStarted;
        private bool blocksAlertIsAlreadyStarted;

        /// <summary>
        /// Cached result of LessThan5MoveLeft, refreshed by ToggleChallengeIntenseMusic and
        /// UndoBtn.
        /// </summary>
        [HideInInspector] public bool lessThan5StepLeft;

        #region MainCanvas setting
        [Header("MainCanvas setting")]
        public Canvas MainCanvas;
        /// <summary>
        /// Instantiated at most once each. GoGameOver and GoNextLevel refuse to proceed when the
        /// other canvas already exists.
        /// </summary>
        public Canvas NextLevelCanvasPrefab;
        public Canvas GameOverCanvasPrefab;

        /// <summary>
        /// Shown by SaveBtn and BackToMenuBtn respectively, each in place of the pause frame.
        /// </summary>
        public GameObject GameSavedPopUp;
        public GameObject GameSavedWarningPopUp;
        #endregion

        #region GrayScaleEffect

        /// <summary>
        /// Enabled when the game-over canvas is first created.
        /// </summary>
        [SerializeField] internal Grayscale _grayscaleCameraEffect;

        #endregion

        #region Watermark

        [Header("Watermark")]
        public Watermark Watermark;

        #endregion

        #endregion

        #region Lists

        /// <summary>
        /// Only the first two entries receive blocks. Each entry must have a BtnSpawnScript on
        /// itself or a parent, and saved block lists are matched to buttons by this order.
        /// </summary>
        public List<UnityEngine.GameObject> SpawnButtons = new List<UnityEngine.GameObject>();

        /// <summary>
        /// Every single cube created by SpawnSingleBlock is added here. Challenge mode re-checks
        /// each listed block's placement after layers fall, and BlocksFalling moves those that
        /// cannot sort.
        /// </summary>
        public List<Blocks.Block> BlockList = new List<Blocks.Block>();
        /// <summary>
        /// Life icons; SetHP makes the first hp entries opaque and the rest transparent.
        /// </summary>
        public List<Image> HpImages = new List<Image>();

        #endregion
        
        #region UI Elements

        /// <summary>
        /// Challenge progress toward ScoreToNextLevel, animated by ChangeProgressBarFillAmount and
        /// saved as a raw fill amount.
        /// </summary>
        [SerializeField] private Image progressBarFillImg;
        [SerializeField] private float progressBarFillDuration = 1.0f;

        /// <summary>
        /// Started after each menu spawn; when it expires, OnBlockSelectionTimerFinished picks the
        /// first button.
        /// </summary>
        [SerializeField] private BlockSelectionTimer blockSelectionTimer;
        [SerializeField] private LevelObjective levelObjective;

        #endregion

        #region Credits & Energy

        public TextMeshProUGUI _Credits;
        /// <summary>
        /// Shows remaining undos, updated by the UndoUsesAmount setter.
        /// </summary>
        public TMP_Text UndoCountText;

        #endregion

        #region Other
        /// <summary>
        /// Percent used to change the classic drop interval; see the worked numbers in Start and
        /// DestroyLayer.
        /// </summary>
        public float PercentOfDecreaseTime = 5f;
        /// <summary>
        /// Static mode flags set before this scene loads. IsGameLoad makes Start rebuild from save
        /// data instead of the level config.
        /// </summary>
        public static bool IsClassicMode;
        public static bool IsGameLoad;

        /// <summary>
        /// Seconds GameFlowCoroutine waits between one-layer drops. It is set in Start or from the
        /// classic save, and in classic mode shrinks as layers clear.
        /// </summary>
        internal float MoveBlockTime;
        /// <summary>
        /// Classic base interval, restored when the first layer of a classic game is cleared.
        /// </summary>
        private float classicBaseMoveBlockTime;
        /// <summary>
        /// Number of undos allowed until ResetUndoCharges is called.
        /// </summary>
        public int UndoMaxUsesAmount = 5;
        [Header("Refresh Time Actiom")]
        public int CountOfDestroyLayersForStopDecreaseRefreshTime = 70;
        
        /// <summary>
        /// In tutorial, credits are not charged, menu blocks always take rotation 3, and
        /// WaitForBlockPlacing only keeps spawning menus.
        /// </summary>
        [HideInInspector] public bool TutorialStart = false;

        #region IsAnimationOfDestroyLayersEnd
        public float TimeOfRefreshAfterStopDecreaseRefreshTime = 2f;

        #endregion

        [HideInInspector] public bool TutorialChallangeStart = false;
        [HideInInspector] public bool IsTutorialActiveNow;


        #region CameraPivot

        /// <summary>
        /// Its transform is kept as StartCameraTransform in Start.
        /// </summary>
        [SerializeField] private GameObject cameraPivot;

        #endregion

        #endregion

        #region Movement

        /// <summary>
        /// Set by DropBlockBtn. In classic mode the block-down animation at placement plays only
        /// when the block was not dropped, since DropBlockBtn already plays it; it is reset every
        /// turn.
        /// </summary>
        private bool DropBlockBtnPressed = false;
        /// <summary>
        /// Top layer of the last placed block plus one, written after each placement and compared
        /// against maxHighOfBlock by HighestBlockIndex.
        /// </summary>
        private int currentHighBlock;
        /// <summary>
        /// Tracked stack height behind HighestBlockIndex; it is also written directly by the
        /// setter, save restore and undo recounts.
        /// </summary>
        private int maxHighOfBlock;
        /// <summary>
        /// Layers cleared by the current placement. It is set just before the music toggles read
        /// HighestBlockIndex and zeroed at the end of the turn.
        /// </summary>
        private int layersClearedThisTurn;

        /// <summary>
        /// When set, the next placement forces HighestBlockIndex to 5 and clears the flag.
        /// </summary>
        [HideInInspector] public bool IsDestroy5LevelOnBottom = false;
        [HideInInspector] public Transform StartCameraTransform;

        /// <summary>
        /// Parents for shadow blocks; ClearAllField empties the first, ClearAllShadowBlockOnField
        /// the second.
        /// </summary>
        [SerializeField] private Transform shadowBlockParent;
        [SerializeField] private Transform shadowBlockParentForTutorial;

        #endregion

        #region Camera Shake Effect

        /// <summary>
        /// Influence vectors for the first camera shake; ShakeCamera negates both for the mirrored
        /// second shake.
        /// </summary>
        [Header("Camera Shake Effect")]
        [SerializeField] private Vector3 posInf;
        [SerializeField] private Vector3 rotInf;

        [SerializeField] private float magnitude = 1f;
        [SerializeField] private float roughness = 1f;
        [SerializeField] private float fadeIn = 0.1f;
        [SerializeField] private float fadeOut = 2f;

        #endregion

        #region Dropping Speed

        /// <summary>
        /// False while a layer-clearing animation runs. It gates the timer pop-up and the
        /// pause-menu buttons.
        /// </summary>
        [HideInInspector] public bool IsAnimationOfDestroyLayersEnd = true;
        /// <summary>
        /// Cleared when a full layer is found or an undo happens; SpawnBlocks waits until
        /// BlocksAndBlockPartsFalling_v2 sets it true again.
        /// </summary>
        private bool blockSpawnIsAllowed = true;

        #endregion

        #region LevelsSetting

        public int LostGamesCount { get { return _lostGamesCount; } }
        /// <summary>
        /// Fires CriticalHp when the value becomes exactly 1 and HpRestored for any other value,
        /// including 0 and the initial level HP.
        /// </summary>
        public int HP
        {
            get { return _hp; }
            set
            {
                _hp = value;

                if (_hp == 1)
                {
                    UI.UISignals.CriticalHp.Fire();
                }
                else
                {
                    UI.UISignals.HpRestored.Fire();
                }
            }
        }

        /// <summary>
        /// Only this class can change the score; each change plays the number effect before the
        /// value is stored.
        /// </summary>
        internal int Score
        {
            get { return _score; }
            private set
            {
                _scoreNumberEffect.PlayNumberEffect(value);
                _score = value;
            }
        }

        /// <summary>
        /// Updates the label and the low-blocks alert. With startAlertBlocksAmount 5, going from 6
        /// to 5 starts the scaling effect, and an undo back to 6 stops it.
        /// </summary>
        public int CntOfBlocks
        {
            get
            {
                return cntOfBlocks;
            }

            set
            {
                if (blocksAlertIsAlreadyStarted)
                {
                    if (value > AlertSettings.startAlertBlocksAmount)
                    {
                        AlertEffect alert = CountOfBlocks.GetComponent<AlertEffect>();
                        alert.StopScalingEffect();
                        blocksAlertIsAlreadyStarted = false;
                    }
                }
                else
                {
                    if (value <= AlertSettings.startAlertBlocksAmount)
                    {
                        AlertEffect alert = CountOfBlocks.GetComponent<AlertEffect>();
                        alert.StartScalingEffect();
                        blocksAlertIsAlreadyStarted = true;
                    }
                }

                CountOfBlocks.text = value.ToString();
                cntOfBlocks = value;
            }

        }

        /// <summary>
        /// Same alert logic as CntOfBlocks against startAlertTimeInSec; the visible time text is
        /// written by Update, not here.
        /// </summary>
        public float LevelTimeLeft
        {
            get
            {
                return levelTimeLeft;
            }

            set
            {
                if (timeAlertIsAlreadyStarted)
                {
                    if (value > AlertSettings.startAlertTimeInSec)
                    {
                        AlertEffect alert = EndTime.GetComponent<AlertEffect>();
                        alert.StopScalingEffect();
                        timeAlertIsAlreadyStarted = false;
                    }
                }
                else
                {
                    if (value <= AlertSettings.startAlertTimeInSec)
                    {
                        AlertEffect alert = EndTime.GetComponent<AlertEffect>();
                        alert.StartScalingEffect();
                        timeAlertIsAlreadyStarted = true;
                    }
                }
                levelTimeLeft = value;
            }
        }
        
        public float BlockPartScaleFactor
        {
            get
            {
                return blockPartScaleFactor;
            }
        }

        public Vector3 BlockPartScaleFactorV3
        {
            get
            {
                return blockPartScaleFactorV3;
            }
        }

        /// <summary>
        /// The label shows remaining uses: with UndoMaxUsesAmount 5 and 2 used it shows 3.
        /// </summary>
        public int UndoUsesAmount { get => undoUsesAmount; private set
            { 
                UndoCountText.text = (UndoMaxUsesAmount - value).ToString();
                undoUsesAmount = value; 
            } 
        }

        public Canvas GameOverCanvas { get => gameOverCanvas; set => gameOverCanvas = value; }
        public Canvas NextLevelCanvas { get => nextLevelCanvas; set => nextLevelCanvas = value; }
        
        #endregion

        #region StartUndoAnimations
        /// <summary>
        /// Made non-interactive while a layer-clearing animation runs, checked when the game is
        /// paused.
        /// </summary>
        [Header("Buttons in menu pop up which need to disable and enable in certain time")]
        [SerializeField] private List<Button> menuButtonList = new List<Button>();
        

        #endregion

        #region Moving block camera follow & UI slider

        /// <summary>
        /// Shows block height: maxValue is the level Height, and the value tracks the y index of
        /// the current block's lowest part.
        /// </summary>
        [Header("Move Block Slider To Bottom")]
        public Slider MoveBlockSlider;
        public SliderHandle SliderHandle;
        public SliderZone SliderZone;
        internal float OldSliderValue;

        /// <summary>
        /// Set by ShiftPlacedBlock when the placement delay ends; it breaks GameFlowCoroutine's
        /// inner loop so that the loop can wait for the next block.
        /// </summary>
        private bool _blockFixed = false;

        #endregion
        
        #region BlockWeights

        /// <summary>
        /// Weight files applied by SetWeightsToBlocks: the start file for the first turns, then the
        /// default file.
        /// </summary>
        [Header("Block weights files")]
        public BlockWeightsValue GetBlockWeightsValueStart;
        public BlockWeightsValue BlockWeightsValueDefault;

        /// <summary>
        /// Prefabs offered in the current menu round. SwapBlocks moves them to _previousPrefabs,
        /// and the next round excludes those.
        /// </summary>
        private readonly HashSet<Blocks.Block> _currentPrefabs = new HashSet<Blocks.Block>();
        private readonly HashSet<Blocks.Block> _previousPrefabs = new HashSet<Blocks.Block>();
        /// <summary>
        /// Menu block instances of the current round; cleared by SwapBlocks, read by the
        /// duplicate-type rule and PickClassicColor.
        /// </summary>
        private readonly List<Blocks.Block> _spawnedBlocks = new List<Blocks.Block>();

        #endregion

        #region materialInstance

        /// <summary>
        /// Maps each template material to its single runtime clone, filled lazily by
        /// GetMaterialInstance.
        /// </summary>
        public Dictionary<UnityEngine.Material, UnityEngine.Material> materialInstances = new Dictionary<UnityEngine.Material, UnityEngine.Material>();

        #endregion

        #region DictionaryForRandBlocks
		
        // Used SortedList for better performance of getting single pair on single index
        // [1] - probability, [2] - block prefab
        private readonly SortedList<float, Blocks.Block> _sortedProbabilities = new SortedList<float, Blocks.Block>();

        #endregion
        
        #region ShadowLayer

        /// <summary>
        /// Grid of single cubes at the level's top height, faded in when the stack gets high and
        /// hidden otherwise.
        /// </summary>
        [Header("Shadow Layer")]
        public GameObject ParentForShadowLayer;

        /// <summary>
        /// Prefab copied once per floor cell by InitShadowLayer.
        /// </summary>
        [SerializeField] private GameObject BlockSingle;

        /// <summary>
        /// Seconds for shadow-layer fades; the fade-out also waits this long before hiding the
        /// parent.
        /// </summary>
        [SerializeField] private float durationOfFadeShadowLayer = 1f;

        #endregion


        #region DestroyLayer

        #region Blocks and block parts falling

        /// <summary>
        /// DropBlockBtn skips the block-down animation when either flag is set; both are cleared
        /// after each placement.
        /// </summary>
        internal bool layerDestroyed = false;
        internal bool hpDeducted = false;

        #endregion

        #endregion

        #region BG Sound fade in/out
        /// <summary>
        /// Fade step settings. With step 0.1, sleep 0.1, min 0 and max 1, a fade takes about ten
        /// steps, roughly one second of real time.
        /// </summary>
        [Header("BG Sound fade in/out")]
        [SerializeField] private float stepToFadeInOut = 0.1f;
        [SerializeField] private float sleepFadeInOut = 0.1f;
        [SerializeField] private float minVolumeOfFadeOut = 0f;
        [SerializeField] private float maxVolumeOfFadeIn = 1f;

        #endregion

        #region private fields
        
        /// <summary>
        /// Backing fields for the properties above.
        /// </summary>
        private int _lostGamesCount;
        private int _hp; 
        private int _score;

        private float levelTimeLeft;

        private int undoUsesAmount;

        private Canvas gameOverCanvas;
        private Canvas nextLevelCanvas;

        /// <summary>
        /// Texture offset accumulated every frame for the idle animation.
        /// </summary>
        private float _offset;
        /// <summary>
        /// Idle emission level; PlayIdleAnim raises it to 5, then lowers it to 0, and repeats.
        /// </summary>
        private float power = 0;
        private bool powerFalling = false;
        private bool strenghtFlag = false;

        /// <summary>
        /// Lazily created clone of the idle animation material.
        /// </summary>
        private Material idleAnimMatInst;
        
        private int destroyedLayersAmount = 0;

        /// <summary>
        /// Handles of running fade coroutines, one pair per music source, so a new fade can stop
        /// the old one.
        /// </summary>
        private Coroutine _fadeInCorLevelAS = null;
        private Coroutine _fadeOutCorLevelAS = null;
        private Coroutine _fadeInCorIntenseAS = null;
        private Coroutine _fadeOutCorIntenseAS = null;

        /// <summary>
        /// Incremented once per placement, decremented by undo and restored from save. It controls
        /// inverted-block exclusion and the weight file choice.
        /// </summary>
        private int _turns;

        private WaitForSeconds _blockNotFixedDelay;

        /// <summary>
        /// Keeps OnShadowLayer and OffShadowLayer from starting the same fade twice.
        /// </summary>
        private bool shadowLayerIsActiveNow = false;

        /// <summary>
        /// Becomes true at the first menu spawn of a loaded game. Until then SpawnBlock reuses
        /// saved prefabs, rotations and colours; afterwards it rolls new ones.
        /// </summary>
        internal bool FirstLaunchAfterLoading = false;

        #endregion

        #region Properties

        public LevelConfig LevelConfig
        {
            get
            {
                return levelConfig;
            }
            set
            {
                levelConfig = value;
            }
        }

        public CellStructure[,,] FieldArr
        {
            get
            {
                return fieldArr;
            }
            private set
            {
                fieldArr = value;
            }
        }

        /// <summary>
        /// Reading this property changes state. When currentHighBlock is higher, it becomes the new
        /// maximum. Otherwise every read subtracts layersClearedThisTurn again. For example, with
        /// max 6 and 2 destroyed, the first read gives 4 and the second gives 2. Read it once per
        /// decision.
        /// </summary>
        public int HighestBlockIndex
        {
            get
            {
                if (currentHighBlock > maxHighOfBlock)
                {
                    maxHighOfBlock = currentHighBlock;
                    return currentHighBlock;
                }
                else
                {
                    // layersClearedThisTurn is zeroed at the end of each placement cycle, so
                    // repeated reads between cycles are stable only after that reset.
                    maxHighOfBlock -= layersClearedThisTurn;
                    return maxHighOfBlock;
                }
            }
            set
            {
                maxHighOfBlock = value;
            }
        }

        /// <summary>
        /// Compares the remaining block count with countOfBlocksLeftToChangeSoundOnMoreIntense.
        /// </summary>
        public bool LessThan5MoveLeft
        {
            get
            {
                return CntOfBlocks <= countOfBlocksLeftToChangeSoundOnMoreIntense;
            }
        }

        /// <summary>
        /// Setting it updates the speed text and may start the timer pop-up coroutine. DestroyLayer
        /// increments it by one per full layer.
        /// </summary>
        public int DestroyedLayersAmount
        {
            get => destroyedLayersAmount;
            private set
            {
                _speedText.text = value.ToString();
                destroyedLayersAmount = value;

                if (value >= _speedPopUpToViewCount && !_speedPopUpViewed && !GameValues.PopUpShowing)
                {
                    StartCoroutine(ShowTimerPopUpCor());
                }

                _speedPopUpViewed = value >= _speedPopUpToViewCount;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// First makes every icon transparent, then shows the first hp icons. For example, hp 2
        /// shows HpImages[1] and HpImages[0]; hp must not exceed the number of icons.
        /// </summary>
        public void SetHP(int hp)
        {
            HP = hp;

            HpImages.ForEach(hpImage => hpImage.DOFade(0, 0));
            for (int i = hp - 1; i >= 0; i--)
            {
                HpImages[i].DOFade(1, 0);
            }
        }

        #region Weights

        /// <summary>
        /// Set to exact blocks the weights from file
        /// </summary>
        private void SetWeightsToBlocks(BlockWeightsValue blockWeightsValue)
        {
            // For every prefab, every parameter entry of the same type writes its weight, so when
            // a type appears twice the last entry wins. Prefabs with no entry keep their previous
            // weight.
            foreach (Blocks.Block block in blockPrefabs)
            {
                blockWeightsValue.ParametersList.ForEach(x =>
                {
                    if (block.BlockType == x.Type)
                        block.BlockRandomizeWeight = x.Weight;
                });
            }
        }

        #endregion
        
        #region StartStopUndoRefreshDropTime
        /// <summary>
        /// Enables every listed menu button only when no layer-clearing animation is running.
        /// </summary>
        private void CheckMenuButtonsWhenInPause()
        {
            menuButtonList.ForEach(btn =>
            {
                if (!IsAnimationOfDestroyLayersEnd) btn.interactable = false;
                else btn.interactable = true;
            });
        }
        #endregion

        /// <summary>
        /// Adds rather than assigns; on load, _turns starts at zero, so adding the saved turn
        /// restores it.
        /// </summary>
        public void ChangeTurnsValue(int value)
        {
            _turns += value;
        }

        public void SetTimerPopUpClosed()
        {
            TimerPopUpClosed = true;
        }

        private void ActivateTimerPopUp()
        {
            _timerPopUpGameObject.SetActive(true);
        }

        #region Destroy Layers

        /// <summary>
        /// Also rearms the timer pop-up, because the setter recomputes _speedPopUpViewed from zero.
        /// </summary>
        public void SetDestroyLayersAmountToZero() {
            DestroyedLayersAmount = 0;
            blockSelectionTimer.gameObject.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Waits for any running layer-clear animation to finish before showing the pop-up.
        /// </summary>
        private IEnumerator ShowTimerPopUpCor()
        {
            yield return new WaitUntil(() => IsAnimationOfDestroyLayersEnd);
            ActivateTimerPopUp();
        }

        /// <summary>
        /// Runs before Start, so material clones exist before any field or floor object is built.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            
            Instance = this;
            CreateMaterialInstancesForAllSceneRenderers();

            // Reports a progression start to GameAnalytics each time a manager is accepted as
            // Instance.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
        }

        private void ChangeLightingColor(Color color)
        {
            RenderSettings.fogColor = color;
        }

        /// <summary>
        /// Challenge-only fog change; classic mode changes fog every frame instead.
        /// </summary>
        private void ReskinBackgroundInChapter()
        {
            if (levelConfig.ChapterNumber == chapterNumberToReskin)
            {
                ChangeLightingColor(colorToReskinChapter);
            }
        }
        
        /// <summary>
        /// Picks one colour per band of four destroyed layers: 0 to 3 give index 0, 13 gives index
        /// 3, and 56 or more stay at index 14. It is called every frame from Update.
        /// </summary>
        private void ReskinBackroundInClassicMode()
        {
            if (!IsClassicMode)
            {
                return;
            }
            
            if (DestroyedLayersAmount >= 0 && DestroyedLayersAmount < 4)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[0]);
            }

            else if (DestroyedLayersAmount >= 4 && DestroyedLayersAmount < 8)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[1]);
            }

            else if (DestroyedLayersAmount >= 8 && DestroyedLayersAmount < 12)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[2]);
            }

            else if (DestroyedLayersAmount >= 12 && DestroyedLayersAmount < 16)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[3]);
            }

            else if (DestroyedLayersAmount >= 16 && DestroyedLayersAmount < 20)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[4]);
            }

            else if (DestroyedLayersAmount >= 20 && DestroyedLayersAmount < 24)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[5]);
            }

            else if (DestroyedLayersAmount >= 24 && DestroyedLayersAmount < 28)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[6]);
            }

            else if (DestroyedLayersAmount >= 28 && DestroyedLayersAmount < 32)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[7]);
            }

            else if (DestroyedLayersAmount >= 32 && DestroyedLayersAmount < 36)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[8]);
            }

            else if (DestroyedLayersAmount >= 36 && DestroyedLayersAmount < 40)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[9]);
            }

            else if (DestroyedLayersAmount >= 40 && DestroyedLayersAmount < 44)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[10]);
            }

            else if (DestroyedLayersAmount >= 44 && DestroyedLayersAmount < 48)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[11]);
            }

            else if (DestroyedLayersAmount >= 48 && DestroyedLayersAmount < 52)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[12]);
            }

            else if (DestroyedLayersAmount >= 52 && DestroyedLayersAmount < 56)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[13]);
            }

            else if (DestroyedLayersAmount >= 56)
            {
                ChangeLightingColor(backgroundColorListForClassicMode[14]);
            }
        }

        /// <summary>
        /// Destroy is deferred until the end of the frame, so childCount and the index stay valid
        /// while this loop runs.
        /// </summary>
        public void ClearAllShadowBlockOnField()
        {
            for (int i = 0; i < shadowBlockParentForTutorial.childCount; i++)
            {
                Destroy(shadowBlockParentForTutorial.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Sets the challenge tutorial flag, which is not read inside this class.
        /// </summary>
        public void SetChallengeModeTutorialToTrue()
        {
            TutorialChallangeStart = true;
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Order matters here: the config must be chosen before the scale, the field, the floor
            // and the slider are built, and the coroutines are started last, once all state
            // exists.
            IsAnimationOfDestroyLayersEnd = true;
	        StartCameraTransform = cameraPivot.transform;
            Time.timeScale = 1;
            ArrowOff();
            _Credits.text = GameValues.Credits.ToString();

            if (!IsClassicMode)
            {
                // Finds the challenge config named by the pattern and configCnt. If none matches,
                // the scene returns to the main menu and the rest of Start is skipped.
                LevelConfig = Configs.FirstOrDefault(lc => lc.name == string.Format(levelConfigNamePattern, configCnt.ToString()));

                if (LevelConfig == null)
                {
                    SceneManager.LoadScene("MainMenuScene");
                    return;
                }
                
                ReskinBackgroundInChapter();
                // The tutorial stops the fall in this shared config; a new game falls again.
                LevelConfig.isCanMove = true;
                
                LevelNumber.text = LevelConfig.LevelNumber.ToString();

                // Timed levels hide the block counter and start the countdown; counted levels hide
                // the timer.
                if (LevelConfig.UseTime)
                {
                    CountOfBlocksImg.gameObject.SetActive(false);
                    CountOfBlocks.gameObject.SetActive(false);

                    LevelTimeLeft = LevelConfig.TimeForGameOver;
                }
                else
                {
                    EndTimeImage.gameObject.SetActive(false);
                    EndTime.gameObject.SetActive(false);
                }

                _speedLabelImg.gameObject.SetActive(false);
                _speedText.gameObject.SetActive(false);
            }
            else
            {
                // Classic mode hides lives, timer, counter, level number and progress bar, and
                // shifts the score UI instead.
                LevelConfig = ClassicModeConfig;
                LevelConfig.isCanMove = true;
                classicBaseMoveBlockTime = LevelConfig.BlockSecOnLayerMoveTime;
                
                EndTimeImage.gameObject.SetActive(false);
                EndTime.gameObject.SetActive(false);
                CountOfBlocksImg.gameObject.SetActive(false);
                CountOfBlocks.gameObject.SetActive(false);
                HpImagesParent.SetActive(false);
                LevelNumber.gameObject.transform.parent.gameObject.SetActive(false);
                progressBarFillImg.transform.parent.gameObject.SetActive(false);

                scoreNumber.anchoredPosition += scoreShiftForClassicMode;
                scoreLabel.anchoredPosition += scoreShiftForClassicMode;
            }

            // Sized rows by columns from the level config.
            floorArr = new FloorTile[LevelConfig.FloorRowCount, LevelConfig.FloorColCount];
                       
            // Example: fieldSize 7 on a 5 by 7 floor gives 7 / 7 = 1.0. A Height of 20 with limit
            // 10 clamps it to 0.5, and maxBlockPartScale 1 leaves 0.5. Taller or wider levels
            // therefore get smaller cubes.
            int maxFloorSize = Mathf.Max(levelConfig.FloorRowCount, levelConfig.FloorColCount);

            blockPartScaleFactor = fieldSize / maxFloorSize;

            blockPartScaleFactor = Mathf.Clamp(blockPartScaleFactor, 0, heightLimitForScaleFactorEqualToOne / levelConfig.Height);
            blockPartScaleFactor = Mathf.Clamp(blockPartScaleFactor, 0, maxBlockPartScale);

            blockPartScaleFactorV3 = new Vector3(blockPartScaleFactor, blockPartScaleFactor, blockPartScaleFactor);

            // The level track fades in from minVolumeOfFadeOut through the level-source fade
            // handles.
            levelAS = AudioPlayer.Instance.PlayBGSound_Level();

            StartFadeInOutWithBGSound(levelAS, true, true);

            blockSelectionTimer.Init(levelConfig.blockSelectionTimeParametersUsed);

            // Restore branch. The property setters run here, so labels, alerts and the speed
            // pop-up update as if the values had been reached in play. The field is restored
            // before the music check reads the stack height.
            if (IsGameLoad)
            {
                Debug.Log("Load level " + LevelConfig.LevelNumber);
                Debug.Log(levelConfig.FloorRowCount + " x " + levelConfig.FloorColCount);

                if (IsClassicMode)
                {
                    UndoUsesAmount = GameProgress.SaveDataClassicMode.UndoUsesAmount;
                    MoveBlockTime = GameProgress.SaveDataClassicMode.MoveBlockTime;
                    Score = Convert.ToInt32(GameProgress.SaveDataClassicMode.Score);
                    DestroyedLayersAmount = GameProgress.SaveDataClassicMode.DestroyedLayersAmount;
                    HighestBlockIndex = GameProgress.SaveDataClassicMode.HighestBlockIndex;
                    GameOverRunning = GameProgress.SaveDataClassicMode.GameOverRunning;
                    ChangeTurnsValue(GameProgress.SaveDataClassicMode.Turn);
                    TimerPopUpClosed = GameProgress.SaveDataClassicMode.TimerPopUpClosed;
                    // Rebuilds the field and floor from save data; the restored HighestBlockIndex
                    // is then used by the music check.
                    InitClassicModeLoadingLevel();
                    ToggleClassicIntenseMusic();
                }
                else
                {
                    UndoUsesAmount = GameProgress.SaveDataChallengeMode.UndoUsesAmount;
                    MoveBlockTime = LevelConfig.BlockSecOnLayerMoveTime;
                    SetHP(GameProgress.SaveDataChallengeMode.HP);
                    CntOfBlocks = GameProgress.SaveDataChallengeMode.CountOfBlocks;
                    Score = Convert.ToInt32(GameProgress.SaveDataChallengeMode.Score);
                    progressBarFillImg.fillAmount = GameProgress.SaveDataChallengeMode.ProgressBarFillImg;
                    HighestBlockIndex = GameProgress.SaveDataChallengeMode.HighestBlockIndex;
                    GameOverRunning = GameProgress.SaveDataChallengeMode.GameOverRunning;
                    ChangeTurnsValue(GameProgress.SaveDataChallengeMode.Turn);
                    InitChallengeModeLoadingLevel();
                    ToggleChallengeIntenseMusic();
                }
                // Menu block parameters are restored after the field; the first menu spawn uses
                // them because FirstLaunchAfterLoading is still false.
                RestoreCurrentBlocksInChooseMenu();
                RestorePreviousBlocksInChooseMenu();
            }
            else
            {
                Debug.Log("Starting level " + LevelConfig.LevelNumber);
                Debug.Log(levelConfig.FloorRowCount + " x " + levelConfig.FloorColCount);

                // New-game branch: score zero, base drop interval from the config.
                Score = 0;
                MoveBlockTime = LevelConfig.BlockSecOnLayerMoveTime;
                
                
                if (IsClassicMode)
                {
                    // Classic starts half a decrease step slower: 1.0 s with 5 percent gives 1.0 +
                    // 1.0 * 5 / 100 / 2 = 1.025 s. The first cleared layer resets it to the base.
                    MoveBlockTime += MoveBlockTime * PercentOfDecreaseTime / 100 / 2;
                    DestroyedLayersAmount = 0;
                }
                else
                {
                    // Challenge values come straight from the config; the objective panel is set
                    // up for either a timed or a block-limited goal.
                    HP = LevelConfig.HP;
                    CntOfBlocks = LevelConfig.MaxCountOfBlocks;
                    progressBarFillImg.fillAmount = 0;
                    
                    if (levelConfig.UseTime)
                        levelObjective.Init_limitedByTime(levelConfig.ScoreToNextLevel, levelConfig.TimeForGameOver);
                    else
                        levelObjective.Init_limitedByBlocksCount(levelConfig.ScoreToNextLevel, levelConfig.MaxCountOfBlocks);
                }

                // Builds the field with prebuilt cubes, the floor and the shadow layer.
                InitLevel();
            }

            _blockNotFixedDelay = new WaitForSeconds(levelConfig.BlockDelayWhenInPlaceMoveTime);
            // Each scene load starts the lost-games counter from zero.
            ResetLostCount();
            InitMoveBlockSlider();

            // One coroutine moves the falling block, the other runs the turn cycle; they
            // coordinate through isBlockSpawned, _blockFixed and currentBlock.
            StartCoroutine(GameFlowCoroutine());
            StartCoroutine(WaitForBlockPlacing());

            Watermark.WatermarkCondition();
        }

        #region Get Block By Block Type

        /// <summary>
        /// Get block by type of block in collection of prefabs
        /// </summary>
        /// <param name="blockType"></param>
        /// <returns></returns>
        private Blocks.Block GetBlockPrefabByBlockType(BlockType blockType)
        {
            // Returns the first prefab with the requested type, or null when none matches;
            // restored menu parameters then carry a null prefab.
            foreach (var block in blockPrefabs)
            {
                if (block.BlockType == blockType)
                    return block;
            }

            return null;
        }

        #endregion

        #region Methods to work with slider (camera follow & UI)

        /// <summary>
        /// Puts the slider at full height with the handle disabled, ready for the next block.
        /// </summary>
        private void InitMoveBlockSlider()
        {
            SetStartValueOfSlider();
            SetMaxValueToSlider();
            ResetSliderValue();
        }

        /// <summary>
        /// Moves the slider to the y index of the block's lowest part and remembers it in
        /// OldSliderValue.
        /// </summary>
        private void SliderFollowBlock()
        {
            if (currentBlock == null) return;

            MoveBlockSlider.value = currentBlock.GetLowestBlockPart().GetGlobalIndex().y;
            OldSliderValue = MoveBlockSlider.value;
        }

        /// <summary>
        /// Also disables the handle and sets its enabled colours through the SliderHandle on the
        /// handle rect.
        /// </summary>
        private void SetStartValueOfSlider()
        {
            if (LevelConfig == null) return;
            OldSliderValue = LevelConfig.Height;
            MoveBlockSlider.handleRect.GetComponent<SliderHandle>().DisableSlider();
            MoveBlockSlider.handleRect.GetComponent<SliderHandle>().SetToEnableColorBlocks();
        }

        private void SetMaxValueToSlider()
        {
            if (LevelConfig == null) return;
            MoveBlockSlider.maxValue = LevelConfig.Height;
        }

        private void ResetSliderValue()
        {
            if (LevelConfig == null) return;
            MoveBlockSlider.value = LevelConfig.Height;
        }

        /// <summary>
        /// Called after every placement and undo to return the slider to the top.
        /// </summary>
        public void SliderInStartPosition()
        {
            SetStartValueOfSlider();
            ResetSliderValue();
        }
        #endregion

        // Update is called once per frame
        private void Update()
        {
            // Idle glow runs every frame, before the null-config check.
            PlayIdleAnim();
        
            if (LevelConfig == null) // this is when all game levels are ended. We are returning to Main Menu
            {
                SceneManager.LoadScene("MainMenuScene");
                return;
            }

            // Classic fog colour is re-evaluated every frame from the destroyed-layer count.
            ReskinBackroundInClassicMode();

            // Countdown runs only on timed challenge levels while stopTime is false. For example,
            // 75.4 s left shows "01:15".
            if (LevelConfig.UseTime && !IsClassicMode && !stopTime)
            {
                
                LevelTimeLeft -= Time.deltaTime;

                TimeSpan t = TimeSpan.FromSeconds(LevelTimeLeft);
                EndTime.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

                // Setting stopTime first keeps later frames from calling GoGameOver again.
                if (LevelTimeLeft <= 0)
                {
                    stopTime = true;
                    GoGameOver(true);
                }
            }
        }


        #region Create material instances and material methods

        /// <summary>
        /// Gives every renderer already in the scene clones of its materials, so later animation of
        /// a template's clone affects every renderer that uses that template, while the template
        /// asset stays unchanged.
        /// </summary>
        private void CreateMaterialInstancesForAllSceneRenderers()
        {
            Renderer[] allRenderers = FindObjectsOfType<Renderer>();

            foreach (Renderer rend in allRenderers)
            {
                CreateMaterialInstance(rend);
            }
        }

        /// <summary>
        /// Passes the text to the ticker signal; DecreaseCredits uses it to report credit changes.
        /// </summary>
        public void SendTextToTicker(string text) {
            TickerManager.SendTicker.Fire(text);
        }

        /// <summary>
        /// Renderer.sharedMaterials returns a copy of the array, so the edited array must be
        /// assigned back for the swap to take effect.
        /// </summary>
        private void CreateMaterialInstance(Renderer rend)
        {
            Material[] sharedMaterials = rend.sharedMaterials;

            for (int i = 0; i < sharedMaterials.Length; i++)
            {
                sharedMaterials[i] = GetMaterialInstance(sharedMaterials[i]);
            }

            rend.sharedMaterials = sharedMaterials;
        }

        /// <summary>
        /// One clone per template, created on first request and reused afterwards; everything that
        /// animates a template therefore shares the same clone.
        /// </summary>
        public Material GetMaterialInstance(Material sMat)
        {
            Material material;

            // No material, no instance: the callers fall back when they get null.
            if (sMat == null) return null;

            // create material instance if not created already
            if (!materialInstances.TryGetValue(sMat, out material))
            {
                materialInstances.Add(sMat, material = Instantiate(sMat));
            }

            return material;
        }

        /// <summary>
        /// Debug view: one orange cube per occupied cell, shifted 10 units along X so that it sits
        /// beside the real field. Old cubes are destroyed first.
        /// </summary>
        public void RebuildFieldArrVisual()
        {
            for (int i = 0; i < FieldArrVisualParentTr.childCount; i++)
            {
                Destroy(FieldArrVisualParentTr.GetChild(i).gameObject);
            }

            for (int Y = 0; Y < fieldArr.GetLength(1); Y++)
            {
                for (int X = 0; X < fieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < fieldArr.GetLength(2); Z++)
                    {
                        if (fieldArr[X, Y, Z] != null && fieldArr[X, Y, Z].GetCell() != null)
                        {
                            GameObject blockPart = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            blockPart.GetComponent<Renderer>().material = GetMaterialInstance(_Materials._Orange);
                            blockPart.transform.position = new Vector3(X - 10, Y, Z);
                            blockPart.transform.SetParent(FieldArrVisualParentTr);
                        }
                    }
                }
            }
        }
        #endregion

        #region Arrows off/on
        
        /// <summary>
        /// Disables every control button and fades the arrows out over 0.5 s.
        /// </summary>
        public void ArrowOff()
        {
            buttons.ForEach(button =>
            {
                button.interactable = false;
            });
            arrows.ForEach(image =>
            {
                image.DOFade(0, 0.5f);
            });
        }

        public void ArrowOn()
        {
            buttons.ForEach(button =>
            {
                button.interactable = true;
            });
            arrows.ForEach(image =>
            {
                image.DOFade(1, 0.5f);
            });
        }
        #endregion

        #region PlayingAnimations

        /// <summary>
        /// Created on first use because Update may run before anything else requests the clone.
        /// </summary>
        private Material IdleAnimMatInst 
        {
            get {
                if (idleAnimMatInst == null)
                {
                    idleAnimMatInst = GetMaterialInstance(_Materials.IdleAnimation);
                }
                return idleAnimMatInst;
            } 
        }

        /// <summary>
        /// Adds a random offset each frame and moves the emission between 0 and 5. Once power
        /// reaches 5 it only falls, and reaching 0 clamps it and lets it rise again.
        /// </summary>
        private void PlayIdleAnim()
        {
            _offset += Random.Range(animationsSetting.Idl_minRndOffset, animationsSetting.Idl_maxRndOffset);
            IdleAnimMatInst.DOOffset(new Vector2(0, _offset), 0f);//MAIN BLOCK IDLE ANIM

            //MAIN OFFSET CONTROL
            if (!powerFalling)
            {
                power += Random.Range(animationsSetting.Idl_minRndMKGlowPower, animationsSetting.Idl_maxRndMKGlowPower);
            }
            
            IdleAnimMatInst.SetFloat("_Emission", power);
            
            if (power >= 5.0f)
            {
                powerFalling = true;
            }
            if (powerFalling)
            {
                power -= Random.Range(animationsSetting.Idl_minRndMKGlowPower, animationsSetting.Idl_maxRndMKGlowPower);
            }
            
            if(power <= 0)
            {
                power = 0;
                powerFalling = false;
            }
        }

        /// <summary>
        /// Tweens the clone's texture offset to endValue; the glow powers are only applied when
        /// isHaveShader is true, and MKGlowStrenght is not used.
        /// </summary>
        public void PlayAnimation(Material anim, Vector2 endValue, float duration, bool isHaveShader, float MKGlowPower = 0.0f, float MKGlowStrenght = 0.0f, float delay = 0)
        {
            Material animInst = GetMaterialInstance(anim);
            // The offset goes back to zero after the tween, so the next play starts from the same
            // place. A shader material glows while the tween runs.
            animInst.DOOffset(endValue, duration)
                .OnStart(() => { if (isHaveShader) animInst.SetFloat("_Emission", MKGlowPower); })
                .OnComplete(() => { animInst.mainTextureOffset = Vector2.zero; if (isHaveShader) animInst.SetFloat("_Emission", 0); })
                .SetDelay(delay);
        }
        #endregion

        /// <summary>
        /// Writes the save of the current mode only.
        /// </summary>
        public void Save()
        {
            if (IsClassicMode)
                SaveClassicMode();
            else
                SaveChallengeMode();
        }

        public void SaveBtn()
        {
            Save();
            pauseFrame.SetActive(false);
            GameSavedPopUp.SetActive(true);
        }

        /// <summary>
        /// Reading HighestBlockIndex here also applies the getter's adjustment to maxHighOfBlock.
        /// </summary>
        private void SaveClassicMode()
        {
            GameProgress.SaveDataClassicMode.GameOverRunning = GameOverRunning;
            GameProgress.SaveDataClassicMode.TimerPopUpClosed = TimerPopUpClosed;
            GameProgress.SaveDataClassicMode.HighestBlockIndex = HighestBlockIndex;
            GameProgress.SaveDataClassicMode.DestroyedLayersAmount = DestroyedLayersAmount;
            GameProgress.SaveDataClassicMode.MoveBlockTime = MoveBlockTime;
            GameProgress.SaveDataClassicMode.Score = Score;
            GameProgress.SaveDataClassicMode.UndoUsesAmount = UndoUsesAmount;
            GameProgress.SaveDataClassicMode.Turn = _turns;
            GameProgress.SaveDataClassicMode.CurrentBlocks = new List<BlockInformationClassicMode>();
            GameProgress.SaveDataClassicMode.PreviousBlocks = new List<BlockInformationClassicMode>();

            // Both lists are rebuilt from the buttons in order, skipping buttons without a prefab.
            // The restore methods index these lists by button order.
            SpawnButtons.ForEach(btn =>
            {
                BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                if (curr_btn_script.LastTurnRandBlockPars != null && curr_btn_script.LastTurnRandBlockPars.BlockPrefab != null)
                    GameProgress.SaveDataClassicMode.PreviousBlocks.Add(new BlockInformationClassicMode(curr_btn_script.LastTurnRandBlockPars.BlockPrefab.BlockType,
                                                                                curr_btn_script.LastTurnRandBlockPars.RndRotY));
                if (curr_btn_script.CurrentRandBlockPars != null && curr_btn_script.CurrentRandBlockPars.BlockPrefab != null)
                    GameProgress.SaveDataClassicMode.CurrentBlocks.Add(new BlockInformationClassicMode(curr_btn_script.CurrentRandBlockPars.BlockPrefab.BlockType,
                                                                                curr_btn_script.CurrentRandBlockPars.RndRotY));
            });

            // Saves only settled blocks; the block still falling is not stored.
            StoreFieldBeforeSaveGame(ref GameProgress.SaveDataClassicMode.CellInformationArr);

            GameProgress.SaveClassicMode();

            Debug.Log("Save Classic Mode");
        }

        /// <summary>
        /// Challenge saves also keep lives, block count, progress fill, configCnt and floor
        /// colours.
        /// </summary>
        private void SaveChallengeMode()
        {
            GameProgress.SaveDataChallengeMode.GameOverRunning = GameOverRunning;
            GameProgress.SaveDataChallengeMode.HighestBlockIndex = HighestBlockIndex;
            GameProgress.SaveDataChallengeMode.Score = Score;
            GameProgress.SaveDataChallengeMode.UndoUsesAmount = UndoUsesAmount;
            GameProgress.SaveDataChallengeMode.Turn = _turns;
            GameProgress.SaveDataChallengeMode.ConfigCnt = configCnt;
            GameProgress.SaveDataChallengeMode.CountOfBlocks = CntOfBlocks;
            GameProgress.SaveDataChallengeMode.HP = HP;
            GameProgress.SaveDataChallengeMode.ProgressBarFillImg = progressBarFillImg.fillAmount;
            GameProgress.SaveDataChallengeMode.CurrentBlocks = new List<BlockInformationChallengeMode>();
            GameProgress.SaveDataChallengeMode.PreviousBlocks = new List<BlockInformationChallengeMode>();

            SpawnButtons.ForEach(btn =>
            {
                BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                if (curr_btn_script.LastTurnRandBlockPars != null && curr_btn_script.LastTurnRandBlockPars.BlockPrefab != null)
                    GameProgress.SaveDataChallengeMode.PreviousBlocks.Add(new BlockInformationChallengeMode(curr_btn_script.LastTurnRandBlockPars.BlockPrefab.BlockType,
                                                                                curr_btn_script.LastTurnRandBlockPars.Color));
                if (curr_btn_script.CurrentRandBlockPars != null && curr_btn_script.CurrentRandBlockPars.BlockPrefab != null)
                    GameProgress.SaveDataChallengeMode.CurrentBlocks.Add(new BlockInformationChallengeMode(curr_btn_script.CurrentRandBlockPars.BlockPrefab.BlockType,
                                                                                curr_btn_script.CurrentRandBlockPars.Color));
            });

            StoreFieldBeforeSaveGame(ref GameProgress.SaveDataChallengeMode.CellInformationArr);

            StoreFloorBeforeSaveGame(ref GameProgress.SaveDataChallengeMode.FloorInformationArr);

            GameProgress.SaveChallengeMode();

            Debug.Log("Save Challenge Mode");
        }

        /// <summary>
        /// A tile whose colour is None, or a cell with no tile, stays null; GenerateFloor reads
        /// null back as None.
        /// </summary>
        private void StoreFloorBeforeSaveGame(ref CellInformation[,] floorInformationArr)
        {
            floorInformationArr = new CellInformation[levelConfig.FloorRowCount, levelConfig.FloorColCount];

            for (int X = 0; X < levelConfig.FloorRowCount; X++)
            {
                for (int Z = 0; Z < levelConfig.FloorColCount; Z++)
                {
                    if (floorArr[X, Z] != null && floorArr[X, Z].Color != COLORS.None)
                    {
                        floorInformationArr[X, Z] = new CellInformation(new V3Int(X, 0, Z), floorArr[X, Z].Color);
                    }
                }
            }
        }

        /// <summary>
        /// Same dimensions as InitFieldArray. Only parts of blocks marked InPlace are stored, and
        /// only their colour and index, so loading rebuilds each of them as a single cube.
        /// </summary>
        private void StoreFieldBeforeSaveGame(ref CellInformation[,,] cellInformationArr)
        {
            cellInformationArr = new CellInformation[LevelConfig.FloorRowCount, LevelConfig.Height + LevelConfig.SpaceBetweenBlockAndUpperLimit + Blocks.Block.MAX_BLOCK_LENGTH, LevelConfig.FloorColCount];

            for (int Y = 0; Y < FieldArr.GetLength(1); Y++)
            {
                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        if (fieldArr[X, Y, Z] != null && fieldArr[X, Y, Z].GetCell() != null && fieldArr[X, Y, Z].GetCell().Block.InPlace)
                        {
                            cellInformationArr[X, Y, Z] = new CellInformation(new V3Int(X, Y, Z), fieldArr[X, Y, Z].GetCell().Block.Color);
                        }
                        else
                        {
                            cellInformationArr[X, Y, Z] = null;
                        }
                    }
                }
            }
        }

        #region Restore blocks in choose menu when load

        /// <summary>
        /// Saved entries are matched to buttons by position, so the saved list needs an entry for
        /// every button. Classic entries keep the rotation with no colour; challenge entries keep
        /// the colour with rotation -1.
        /// </summary>
        private void RestoreCurrentBlocksInChooseMenu()
        {
            int cnt = 0;

            if (IsClassicMode)
            {
                if (GameProgress.SaveDataClassicMode.CurrentBlocks.Count <= 0) return;

                foreach (var btn in SpawnButtons)
                {
                    BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                    Blocks.Block blockPrefab = GetBlockPrefabByBlockType(GameProgress.SaveDataClassicMode.CurrentBlocks[cnt].BlockType);
                    int rndRotY = GameProgress.SaveDataClassicMode.CurrentBlocks[cnt].RandRotY;
                    COLORS color = COLORS.None;

                    curr_btn_script.CurrentRandBlockPars = new RandBlockParameters(blockPrefab, rndRotY, color);

                    cnt++;
                }
            }
            else
            {
                if (GameProgress.SaveDataChallengeMode.CurrentBlocks.Count <= 0) return;

                foreach (var btn in SpawnButtons)
                {
                    BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                    Blocks.Block blockPrefab = GetBlockPrefabByBlockType(GameProgress.SaveDataChallengeMode.CurrentBlocks[cnt].BlockType);
                    int rndRotY = -1;
                    COLORS color = GameProgress.SaveDataChallengeMode.CurrentBlocks[cnt].Color;

                    curr_btn_script.CurrentRandBlockPars = new RandBlockParameters(blockPrefab, rndRotY, color);

                    cnt++;
                }
            }
        }

        /// <summary>
        /// Same matching as RestoreCurrentBlocksInChooseMenu, but fills each button's previous-turn
        /// parameters used by undo.
        /// </summary>
        private void RestorePreviousBlocksInChooseMenu()
        {
            int cnt = 0;

            if (IsClassicMode)
            {
                if (GameProgress.SaveDataClassicMode.PreviousBlocks.Count <= 0) return;

                foreach (var btn in SpawnButtons)
                {
                    BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                    Blocks.Block blockPrefab = GetBlockPrefabByBlockType(GameProgress.SaveDataClassicMode.PreviousBlocks[cnt].BlockType);
                    int rndRotY = GameProgress.SaveDataClassicMode.PreviousBlocks[cnt].RandRotY;
                    COLORS color = COLORS.None;

                    curr_btn_script.LastTurnRandBlockPars = new RandBlockParameters(blockPrefab, rndRotY, color);

                    cnt++;
                }
            }
            else
            {
                if (GameProgress.SaveDataChallengeMode.PreviousBlocks.Count <= 0) return;

                foreach (var btn in SpawnButtons)
                {
                    BtnSpawnScript curr_btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

                    Blocks.Block blockPrefab = GetBlockPrefabByBlockType(GameProgress.SaveDataChallengeMode.PreviousBlocks[cnt].BlockType);
                    int rndRotY = -1;
                    COLORS color = GameProgress.SaveDataChallengeMode.PreviousBlocks[cnt].Color;

                    curr_btn_script.LastTurnRandBlockPars = new RandBlockParameters(blockPrefab, rndRotY, color);

                    cnt++;
                }
            }
        }
        #endregion

        /// <summary>
        /// Order matters: the field must exist before the floor and the shadow layer are laid out
        /// over it.
        /// </summary>
        private void InitLevel()
        {
            InitFieldArray();
            GenerateFloor();
            InitShadowLayer();
        }

        /// <summary>
        /// Restore variants rebuild the field from save data and then lay out the floor and shadow
        /// layer the same way as a new level.
        /// </summary>
        private void InitClassicModeLoadingLevel()
        {
            RestoreFieldAfterLoadGame(GameProgress.SaveDataClassicMode.CellInformationArr);
            GenerateFloor();
            InitShadowLayer();
        }

        private void InitChallengeModeLoadingLevel()
        {
            RestoreFieldAfterLoadGame(GameProgress.SaveDataChallengeMode.CellInformationArr);
            GenerateFloor();
            InitShadowLayer();
        }

        /// <summary>
        /// Layers form the outer loop, so each empty column is counted only once, at layer 0. Every
        /// saved cell is rebuilt as a single cube of its saved colour.
        /// </summary>
        private void RestoreFieldAfterLoadGame(CellInformation[,,] cellInformationArr)
        {
            FieldArr = new CellStructure[LevelConfig.FloorRowCount, LevelConfig.Height + LevelConfig.SpaceBetweenBlockAndUpperLimit + Blocks.Block.MAX_BLOCK_LENGTH, LevelConfig.FloorColCount];

            for (int layer = 0; layer < FieldArr.GetLength(1); layer++)
            {
                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        int floorHeight = LevelConfig.IntLevelList[X].List[Z];

                        if (floorHeight == FLOOR_NULL)
                        {
                            if (layer == 0)
                            {
                                CountOfEmptyCells++;
                            }

                            continue;
                        }

                        FieldArr[X, layer, Z] = new CellStructure();

                        if (cellInformationArr[X, layer, Z] != null)
                            SpawnSingleBlock(cellInformationArr[X, layer, Z].Position, cellInformationArr[X, layer, Z].Color);
                    }
                }
            }
        }

        /// <summary>
        /// Height of the grid is level height plus headroom plus the longest block length, so a
        /// block can spawn above the stack without leaving the array.
        /// </summary>
        private void InitFieldArray()
        {
            FieldArr = new CellStructure[LevelConfig.FloorRowCount, LevelConfig.Height + LevelConfig.SpaceBetweenBlockAndUpperLimit + Blocks.Block.MAX_BLOCK_LENGTH, LevelConfig.FloorColCount];

            for (int X = 0; X < FieldArr.GetLength(0); X++)
            {
                for (int Y = 0; Y < FieldArr.GetLength(1); Y++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        int floorHeight = LevelConfig.IntLevelList[X].List[Z];

                        if (floorHeight == FLOOR_NULL)
                        {
                            if (Y == 0)
                            {
                                CountOfEmptyCells++;
                            }

                            continue;
                        }

                        FieldArr[X, Y, Z] = new CellStructure();

                        // Floor code 3 gives cubes at Y 0 and 1 with the config colour of that
                        // column; code 1 leaves the column empty.
                        if (Y < floorHeight - FLOOR_0_CUBE)
                            SpawnSingleBlock(new V3Int(X, Y, Z), LevelConfig.ColorsMatrix[X].List[Z]);
                    }
                }
            }
        }

        /// <summary>
        /// Each prebuilt or restored cell becomes its own single-cube block, already in place and
        /// listed in BlockList.
        /// </summary>
        private void SpawnSingleBlock(V3Int spawnIndex, COLORS color)
        {
            Blocks.Block block = Instantiate(blockPrefabs.Single(prefab => prefab.BlockType == BlockType.Single));
            block.InitializeBlockParts(false);

            foreach (BlockPart bp in block.blockParts)
            {
                bp.gameObject.layer = LayerMask.NameToLayer(layers.BlockLayer);
            }

            BlockList.Add(block);
            block.PutIntoFieldStartPos(spawnIndex, false);
            block.Color = color;
            block.PaintBlock(color);
            block.transform.parent = BlockParent;

            block.InPlace = true;
        }

        /// <summary>
        /// Removes settled blocks and shadow blocks; Destroy is deferred, so index iteration stays
        /// valid.
        /// </summary>
        public void ClearAllField()
        {
            for (int i = 0; i < BlockParent.transform.childCount; i++)
            {
                Destroy(BlockParent.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < shadowBlockParent.transform.childCount; i++)
            {
                Destroy(shadowBlockParent.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Centres the grid on the origin. With 5 rows and scale 1, the first row sits at x = 0 -
        /// 2.5 + 0.5 = -2 and the last at 2. Empty cells still advance localZ so that columns stay
        /// aligned.
        /// </summary>
        private void GenerateFloor()
        {
            float startX = 0;
            
            for (var i = 0; i < levelConfig.FloorRowCount; i++)
            {
                float localZ = 0;
                
                for (var j = 0; j < levelConfig.FloorColCount; j++)
                {
                    if (LevelConfig.IntLevelList[i].List[j] == FLOOR_NULL)
                    {
                        localZ += BlockPartScaleFactor;
                        continue;
                    }

                    Vector3 position = new Vector3(startX - levelConfig.FloorRowCount * BlockPartScaleFactor / 2 + BlockPartScaleFactor / 2, 0,
                        localZ - levelConfig.FloorColCount * BlockPartScaleFactor / 2 + BlockPartScaleFactor / 2);

                    GameObject tile = Instantiate(floorTilePrefab,
                        position,
                        floorTilePrefab.transform.rotation,
                        FloorParent);

                    tile.transform.localScale = blockPartScaleFactorV3;

                    FloorTile floorTile = tile.GetComponent<FloorTile>();
                    tile.gameObject.layer = LayerMask.NameToLayer(layers.FloorLayer);

                    localZ += BlockPartScaleFactor; 
                    
                    if (!IsClassicMode)
                    {
                        // On load the tile colour comes from the saved floor, so cleared colours
                        // persist; a tile saved with no colour has no entry. On a new level it comes
                        // from the config matrix.
                        if (IsGameLoad)
                        {
                            floorTile.Paint(GameProgress.SaveDataChallengeMode.FloorInformationArr[i, j]?.Color ?? COLORS.None);
                        }
                        else
                        {
                            floorTile.Paint(levelConfig.ColorsMatrix[i].List[j]);
                        }
                    }
                    else
                    {
                        tile.GetComponent<MeshRenderer>().material = ClassicFloorMaterial;
                    }

                    floorArr[i, j] = floorTile;
                }

                startX += BlockPartScaleFactor;
            }
        }

        /// <summary>
        /// Outer loop waits for game over to clear and for a block to spawn, then the inner loop
        /// moves it down one layer per MoveBlockTime until ShiftPlacedBlock sets _blockFixed.
        /// </summary>
        private IEnumerator GameFlowCoroutine()
        {
            int id = 0;
            while (this.IsActive())
            {
                while (GameOverRunning)
                    yield return null;

                // Wait until block is spawned
                while (!isBlockSpawned)
                    yield return null;

                _blockFixed = false;
                while (this.IsActive())
                {
                    // Moves only while the config allows falling; the tutorial can stop falling
                    // through isCanMove.
                    if (currentBlock && isBlockSpawned && LevelConfig.isCanMove && !currentBlock.InPlace)
                    {
                        Debug.Log("MOVE " + id);
                        if (currentBlock.Move(new V3Int(0, -1, 0), true))
                            SliderFollowBlock();
                        // When the block cannot go lower it is marked in place at once, without
                        // waiting, and the next pass waits in the else branch until _blockFixed.
                        if (!currentBlock.BlockCanBeMoved(new V3Int(0, -1, 0)))
                            currentBlock.InPlace = true;
                        else
                            yield return new WaitForSeconds(MoveBlockTime);
                    }
                    else
                    {
                        if (_blockFixed) break;
                        yield return null;
                    }
                }

                id++;
                yield return null;
            }
        }


        /// <summary>
        /// The block must stay in place for the full BlockDelayWhenInPlaceMoveTime. If the player
        /// moves it so that it is no longer in place, the timer restarts.
        /// </summary>
        private IEnumerator ShiftPlacedBlock()
        {
            float timer = 0;
            while (timer < levelConfig.BlockDelayWhenInPlaceMoveTime)
            {
                yield return null;
                timer += Time.deltaTime;

                if (!currentBlock.InPlace)
                    timer = 0;
            }
            
            _blockFixed = true;
            ArrowOff();
        }

        /// <summary>
        /// One pass of this loop is one turn: offer blocks, wait for placement, settle, clear
        /// layers, score, update music and goals, then prepare weights for the next turn.
        /// </summary>
        private IEnumerator WaitForBlockPlacing()
        {
            while (this.IsActive())
            {
                // Wait until blocks are dropping
                yield return SpawnBlocks();

                // In tutorial dont go further
                if (TutorialStart)
                {
                    yield return null;
                    continue;
                }

                while (currentBlock == null)
                {
                    yield return null;
                }

                // Wait until current block is in place
                while (!isBlockSpawned || !currentBlock.InPlace || currentBlock.DestroyAnimStarted())
                {
                    yield return null;
                }

                // Block placement
                yield return ShiftPlacedBlock();

                // Clearing isBlockSpawned here makes GameFlowCoroutine wait for the next block.
                isBlockSpawned = false;
                AudioPlayer.Instance.PlaySound_BlockTakesItsPlace();

                // Disable block control
                currentBlock.EnableCollider(false);
                currentBlock.EnableMeshRenderer(true);

                // Destroy shadow block
                if (shadowBlock)
                    Destroy(shadowBlock.gameObject);

                // Analyze block placement
                if (!IsClassicMode)
                    currentBlock.CheckBlockPlacement();

                // Layers destroy and calculate
                int previousDestroyedLayersAmount = DestroyedLayersAmount;

                yield return DestroyLayer();

                int destroyedCount = DestroyedLayersAmount - previousDestroyedLayersAmount;

                // Bonus goes by this placement's cleared count, for example two layers add
                // bonusScoreFor2Layer.
                SumTotalScoreForDestoyedLayer(destroyedCount);

                // Add score for placed block
                // WARNING!!! Именно ЗДЕСЬ а не перед Destroy Layer
                // Так как после выполнения DestroyLayer() величина HighestBlockIndex(maxHighOfBlock) может различатся
                // На 1 по отношению до DestroyLayer или после для Хай блоков
                BlockPart highestPart = currentBlock.GetHighestBlockPart();

                if (!currentBlock.ScoreIsCounted && !currentBlock.BlockIsAboveLimit)
                {
                    AddScore(highestPart);
                }
                // Height bookkeeping: currentHighBlock is the highest part's y plus one, for
                // example y 4 gives 5, and a block with no parts left counts as 1.
                layerDestroyed = false;
                hpDeducted = false;
                // Set just before the music toggles read HighestBlockIndex, so the getter
                // subtracts this turn's cleared layers; it is zeroed at the end of the turn.
                layersClearedThisTurn = destroyedCount;
                currentHighBlock = highestPart == null ? 1 : highestPart.GetGlobalIndex().y + 1;

                if (IsDestroy5LevelOnBottom)
                {
                    HighestBlockIndex = 5;
                    IsDestroy5LevelOnBottom = false;
                }

                // Animations
                if (IsClassicMode)
                {
                    if (!DropBlockBtnPressed)
                    {
                        AnimationsSetting _as = animationsSetting;
                        PlayAnimation(_Materials.BlockDownAnim, 
                        new Vector2(_as.BDD_minOffset, _as.BDD_maxOffset), 
                        Random.Range (_as.BDD_minRndDuration, _as.BDD_maxRndDuration), 
                        true, 
                        _as.BDD_MK_Glow_Power, 
                        _as.BDD_MK_Glow_Tex_Strength);
                    }

                    ToggleClassicIntenseMusic();
                }
                else
                {
                    ToggleChallengeIntenseMusic();

                    ChangeProgressBarFillAmount();

                    // Win and loss checks can both run in one turn; GoGameOver and GoNextLevel
                    // each stop if the other canvas already exists.
                    if (Score >= LevelConfig.ScoreToNextLevel)
                        GoNextLevel();

                    if (HP <= 0)
                        GoGameOver(isTimeOut: false, isLifeEnded: true);

                    if (!LevelConfig.UseTime && CntOfBlocks <= 0)
                        GoGameOver(isTimeOut: false, isBlocksOver: true);
                }

                // A block ending above the limit loses any score it was given, then ends the game.
                if (currentBlock.BlockIsAboveLimit)
                {
                    if (currentBlock.ScoreIsCounted)
                        Instance.Score -= currentBlock.GetScore();
                    
                    GoGameOver(isTimeOut: false, isBlockAboveBorder: true);
                }



                // Prepare next iteration
                DropBlockBtnPressed = false;
                // Zeroing here keeps later reads of HighestBlockIndex from subtracting this turn's
                // cleared layers again.
                layersClearedThisTurn = 0;

                _turns++;
                SliderInStartPosition();

                // First turns use the start weights; from _turnsCountWithoutInverted on, the
                // default weights apply.
                if (_turns >= _turnsCountWithoutInverted)
                {
                    SetWeightsToBlocks(BlockWeightsValueDefault);
                }
                else
                {
                    SetWeightsToBlocks(GetBlockWeightsValueStart);// Weights from file BigPrepare
                }
            }
        }

        /// <summary>
        /// Waits while a layer clear or undo has blocked spawning or the game is over, and opens a
        /// menu only when none is showing and no block is in play.
        /// </summary>
        private IEnumerator SpawnBlocks()
        {
            while (!blockSpawnIsAllowed || GameOverRunning)
                yield return null;

            if (!chooseMenuIsActive && !isBlockSpawned)
            {
                //When layers destroyed we move blocks on the floor
                if (destroyedLayersIsActiveNow)
                {
                    // Wait until falling done (blocks wait in chooseMenu)
                    while (!destroyedLayersIsActiveNow)
                        yield return null;

                    SpawnChooseMenuBlocks(false, false, null, null);
                }
                //Start of game we spawn new blocks
                else
                {
                    SpawnChooseMenuBlocks();
                }
            }
        }

        /// <summary>
        /// Adds the block's score, stores it through GameOverManager and marks the block so that
        /// undo or the above-limit check can take it back. The score effect appears over the block
        /// at the height of its highest part.
        /// </summary>
        private void AddScore(BlockPart highestPart)
        {
            Score += currentBlock.GetScore();
            GameOverManager.SaveScores(Score);
            currentBlock.ScoreIsCounted = true;
            ScoreEffect scoreEffect = Instantiate(scoreEffectPrefab).GetComponent<ScoreEffect>();
            Vector3 pos = Vector3.zero;
            foreach (BlockPart part in currentBlock.blockParts)
            {
                if (part != null)
                {
                    pos += part.transform.position;
                }
            }
            
            Vector3 showPos = pos / currentBlock.blockParts.Length;
            if (highestPart != null)
            {
                showPos.y = highestPart.transform.position.y;
            }
            scoreEffect.Init(showPos, currentBlock.GetScore());
        }

        /// <summary>
        /// Reads HighestBlockIndex once for its side effect and result, then compares the tracked
        /// height. With threshold 7, a height of 8 shows the shadow layer and crossfades to intense
        /// music.
        /// </summary>
        private void ToggleClassicIntenseMusic()
        {
            bool atOrBelowIntenseHeight = HighestBlockIndex <= maxCountLayersToMakeSoundIntense;
            
            if (maxHighOfBlock > maxCountLayersToMakeSoundIntense)
            {
                OnShadowLayer();

                if (intenseAS == null)
                {
                    intenseAS = AudioPlayer.Instance.PlayBGSound_Intense();

                    StartFadeInOutWithBGSound(intenseAS, true, false);
                    StartFadeInOutWithBGSound(levelAS, false, true);
                }
                else if (intenseAS.volume == 0f || _fadeOutCorIntenseAS != null)
                {
                    StartFadeInOutWithBGSound(intenseAS, true, false);
                    StartFadeInOutWithBGSound(levelAS, false, true);
                }
            }
            else
            {
                OffShadowLayer();

                if (atOrBelowIntenseHeight)
                {
                    if (intenseAS != null)
                    {
                        StartFadeInOutWithBGSound(intenseAS, false, false);
                    }

                    // Level music is faded back in only if it was silent or fading out.
                    if (levelAS.volume == 0f || _fadeOutCorLevelAS != null)
                    {
                        StartFadeInOutWithBGSound(levelAS, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Shadow layer appears when the stack is within three layers of the top: with Height 12,
        /// from height 10. Intense music depends on blocks left, not on height.
        /// </summary>
        private void ToggleChallengeIntenseMusic()
        {
            if (HighestBlockIndex > LevelConfig.Height - 3)
            {
                OnShadowLayer();
            }
            else
            {
                OffShadowLayer();
            }

            lessThan5StepLeft = LessThan5MoveLeft;

            if (lessThan5StepLeft)
            {
                if (intenseAS == null)
                {
                    intenseAS = AudioPlayer.Instance.PlayBGSound_Intense();

                    StartFadeInOutWithBGSound(intenseAS, true, false);
                    StartFadeInOutWithBGSound(levelAS, false, true);
                }
                else if (intenseAS.volume == 0f || _fadeOutCorIntenseAS != null)
                {
                    StartFadeInOutWithBGSound(intenseAS, true, false);
                    StartFadeInOutWithBGSound(levelAS, false, true);
                }
            }
        }

        #region ShadowLayer methods

        /// <summary>
        /// Activates the parent first, because GetComponentsInChildren skips inactive children.
        /// </summary>
        public void OnShadowLayer()
        {
            if (!shadowLayerIsActiveNow)
            {
                ParentForShadowLayer.SetActive(true);
                MeshRenderer[] shadowLayerAndShadowBlocks = ParentForShadowLayer.GetComponentsInChildren<MeshRenderer>();
                FadeInShadowLayer(shadowLayerAndShadowBlocks);
                shadowLayerIsActiveNow = true;
            }
        }

        /// <summary>
        /// Hides the parent only after the fade time has passed.
        /// </summary>
        public void OffShadowLayer()
        {
            if (shadowLayerIsActiveNow)
            {
                MeshRenderer[] shadowLayerAndShadowBlocks = ParentForShadowLayer.GetComponentsInChildren<MeshRenderer>();
                StartCoroutine(FadeOutShadowLayer(shadowLayerAndShadowBlocks));
                shadowLayerIsActiveNow = false;
            }
        }

        /// <summary>
        /// Renderer.material gives each renderer its own material, so these fades do not touch the
        /// template material.
        /// </summary>
        private void FadeInShadowLayer(MeshRenderer[] renderers)
        {
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.material.DOFade(0.25f, durationOfFadeShadowLayer);
            }
        }

        private IEnumerator FadeOutShadowLayer(MeshRenderer[] renderers)
        {
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.material.DOFade(0f, durationOfFadeShadowLayer);
            }

            yield return new WaitForSeconds(durationOfFadeShadowLayer);

            ParentForShadowLayer.SetActive(false);
        }

        /// <summary>
        /// Same layout as GenerateFloor, placed at y = Height in the parent's local space, one cube
        /// per floor cell; it starts hidden.
        /// </summary>
        private void InitShadowLayer()
        {
            float startX = 0;

            for (var i = 0; i < levelConfig.FloorRowCount; i++)
            {
                float localZ = 0;

                for (var j = 0; j < levelConfig.FloorColCount; j++)
                {
                    if (LevelConfig.IntLevelList[i].List[j] == FLOOR_NULL)
                    {
                        localZ += BlockPartScaleFactor;
                        continue;
                    }

                    Vector3 position = new Vector3(startX - levelConfig.FloorRowCount * BlockPartScaleFactor / 2 + BlockPartScaleFactor / 2, LevelConfig.Height, localZ - levelConfig.FloorColCount * BlockPartScaleFactor / 2 + BlockPartScaleFactor / 2);

                    GameObject block = Instantiate(BlockSingle, ParentForShadowLayer.transform);
                    block.transform.localPosition = position;
                    block.transform.localScale = blockPartScaleFactorV3;

                    localZ += BlockPartScaleFactor;
                    
                }

                startX += BlockPartScaleFactor;
            }

            ParentForShadowLayer.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Fill is score over target, clamped to 0..1. For example 3000 of 10000 tweens the bar to
        /// 0.3.
        /// </summary>
        private void ChangeProgressBarFillAmount()
        {
            float toFill = Mathf.Clamp01((float)Score / LevelConfig.ScoreToNextLevel);
            DOTween.To(() => progressBarFillImg.fillAmount, x => progressBarFillImg.fillAmount = x, toFill, progressBarFillDuration);
        }

        #region GameOver
        
        /// <summary>
        /// Several reasons can be flagged in one call, and each flagged reason is reported. Every
        /// call counts a lost game, even when the canvas already exists.
        /// </summary>
        public void GoGameOver(bool isTimeOut = true, bool isBlockAboveBorder = false, bool isBlocksOver = false, bool isLifeEnded = false)
        {
            if (nextLevelCanvas != null)
            {
                Debug.Log("<color=red>Disabled game over canvas instantiating because next level canvas is already instantiated</color>");
                return;
            }


            AudioPlayer.Instance.PlaySound_GameOverPopup();

            // Stores the final score under the "score" key in PlayerPrefs.
            PlayerPrefs.SetInt("score", Score);
            
            if (gameOverCanvas == null)
            {
                gameOverCanvas = Instantiate(GameOverCanvasPrefab);
                _grayscaleCameraEffect.enabled = true;
            }

            IncreaseGameLostCount();

            GameOverManager gameOverManager = gameOverCanvas.GetComponentInChildren<GameOverManager>();

            if (isTimeOut)
                gameOverManager.Time_Out();

            if (isBlockAboveBorder)
                gameOverManager.Block_Above_Border();

            if (isBlocksOver)
                gameOverManager.Blocks_Over();

            if (isLifeEnded)
                gameOverManager.Life_Ended();

        }

        #endregion

        #region NextLevel

        /// <summary>
        /// Lost-games count is reset before checking for a game-over canvas.
        /// </summary>
        private void GoNextLevel()
        {
            ResetLostCount();

            if (gameOverCanvas != null)
            {
                Debug.Log("<color=red>Disabled next level canvas instantiating because game over canvas is already instantiated</color>");
                return;
            }

            AudioPlayer.Instance.PlaySound_LevelComplete();

            if (nextLevelCanvas == null)
            {
                nextLevelCanvas = Instantiate(NextLevelCanvasPrefab);
            }
            
            NextLevelController nextLvlController = nextLevelCanvas.GetComponentInChildren<NextLevelController>();
            Material nextLvlAnimMatInst = GetMaterialInstance(_Materials.NextLevelAnim);
            
            // With a next-level material clone, the menu fades in when the offset tween completes;
            // without one, the main canvas is hidden and the menu fades in at once.
            if (nextLvlAnimMatInst)
            {
                AnimationsSetting _as = animationsSetting;
                nextLvlAnimMatInst.DOOffset(new Vector2(_as.NL_minOffset, _as.NL_maxOffset), Random.Range(_as.NL_minRndDuration, _as.NL_maxRndDuration))
                            .OnStart(()=> {
                                nextLvlAnimMatInst.SetFloat("_Emission", _as.NL_MK_Glow_Power);
                            })
                            .OnComplete(()=>{
                                nextLvlAnimMatInst.SetFloat("_Emission", 0);
                                nextLvlController.FadeIn();
                            })
                            .SetDelay(_as.NL_delay);
            }
            else
            {
                MainCanvas.gameObject.SetActive(false);
                nextLvlController.FadeIn();
            }
        }

        #endregion

        #region BlockSelectionTimer

        /// <summary>
        /// When selection time runs out, the block of the first button is spawned for the player.
        /// </summary>
        private void OnBlockSelectionTimerFinished()
        {
            SpawnButtons[0].GetComponentInParent<BtnSpawnScript>().SpawnOBject();
        }
        #endregion

        #region Layers
        
        public void ResetLostCount()
        {
            _lostGamesCount = 0;
        }

        private void IncreaseGameLostCount()
        {
            _lostGamesCount++;
        }

        #endregion

        #region Destroy Layer

        //Destroy Layers
        public IEnumerator DestroyLayer()
        {
            // layerParts gathers the parts of one layer at a time and is cleared after each layer, so
            // a full layer never counts parts from another layer.
            List<BlockPart> layerParts = new List<BlockPart>();
            // Scans layers bottom-up. A layer is full when its parts equal rows times columns
            // minus empty columns: a 5 by 5 floor with 3 empty columns needs 22 parts.
            List<int> destroyLayerNumbers = new List<int>();

            for (var i = 0; i < FieldArr.GetLength(1); i++)
            {
                for (int j = 0; j < FieldArr.GetLength(0); j++)
                {
                    for (int k = 0; k < FieldArr.GetLength(2); k++)
                    {
                        if ((FieldArr[j, i, k] != null) && (FieldArr[j, i, k].GetCell() != null))
                        {
                            layerParts.Add(FieldArr[j, i, k].GetCell());

                        }
                    }
                    
                }
                if (layerParts.Count == FieldArr.GetLength(0) * FieldArr.GetLength(2) - CountOfEmptyCells)
                {
                    // Each full layer adds one to the counter, flags the clear and marks the
                    // animation as running; the counter setter may queue the timer pop-up.
                    DestroyedLayersAmount++;
                    layerDestroyed = true;
                    destroyedLayersIsActiveNow = true;
                    IsAnimationOfDestroyLayersEnd = false;
                    
                    AudioPlayer.Instance.PlaySound_LayerClearing();

                    //Destroy layer
                    List<BlockPart> partsToDestroy = new List<BlockPart>();
                    // Every part of the layer costs its block one child and allows that block's
                    // remaining parts to fall, then plays its destroy animation.
                    foreach (var item in layerParts)
                    {
                        item.Block.countOfChild--;
                        item.Block.CanSort = true;
                        item.ResetBlockPartFromFieldArr(item.Block.FieldIndex);
                        partsToDestroy.Add(item);
                    }
                    partsToDestroy.ForEach(part => part.DestroyAnim());

                    // Destroy animation
                    AnimationsSetting _as = animationsSetting;
                    if (_Materials.Destroy1Anim)
                    {
                        PlayAnimation(_Materials.Destroy1Anim, 
                        new Vector2(_as.D1_minOffset, _as.D1_maxOffset), 
                        Random.Range(_as.D1_minRndDuration, _as.D1_maxRndDuration), 
                        false,
                        0f,
                        0f,
                        _as.D1_delay);
                    }

                    if (_Materials.Destroy2Anim)
                    {
                        PlayAnimation(_Materials.Destroy2Anim, 
                        new Vector2(_as.D2_minOffset, _as.D2_maxOffset), 
                        Random.Range(_as.D2_minRndDuration, _as.D2_maxRndDuration), 
                        true, 
                        _as.D2_MK_Glow_Power, 
                        _as.D2_MK_Glow_Tex_Strength, 
                        _as.D2_delay);
                    }

                    // Indices are recorded in ascending order; the falling step counts how many of
                    // them lie below each layer.
                    destroyLayerNumbers.Add(i);
                    
                    // Blocks the next menu spawn until the falling step finishes.
                    blockSpawnIsAllowed = false;

                    Material destr3AnimMatInst = GetMaterialInstance(_Materials.Destroy3Anim);

                    if (destr3AnimMatInst)
                    {
                        destr3AnimMatInst.DOOffset(new Vector2(_as.D3_minOffset, _as.D3_maxOffset), Random.Range(_as.D3_minRndDuration, _as.D3_maxRndDuration))
                            .OnStart(()=> {
                                destr3AnimMatInst.SetFloat("_Emission", _as.D3_MK_Glow_Power);
                            })
                            .OnComplete(()=> {
                                destr3AnimMatInst.SetFloat("_Emission", 0f);
                            })
                            .SetDelay(_as.D3_delay);
                    }

                    #region Dropping speed increase for classic mode
                    // Classic speed-up per cleared layer. With base 1.0 s and 5 percent: first
                    // layer 1.0, second 0.95, third 0.9025. Above
                    // countOfDestroyedLayersToStopIncreaseDroppingSpeed the interval stays
                    // unchanged.
                    if(IsClassicMode)
                    {
                        if (DestroyedLayersAmount > countOfDestroyedLayersToStopIncreaseDroppingSpeed) MoveBlockTime = MoveBlockTime * 1f;
                        else if (DestroyedLayersAmount == 1) MoveBlockTime = classicBaseMoveBlockTime;
                        else if (DestroyedLayersAmount > 1)
                        {
                            MoveBlockTime -= (MoveBlockTime * ((PercentOfDecreaseTime) / 100));
                        }
                    }
                    #endregion
                }

                layerParts.Clear();
            }

            // Falling starts after the third destroy animation's delay plus its longest possible
            // duration.
            yield return StartCoroutine(BlocksAndBlockPartsFalling_v2(destroyLayerNumbers, animationsSetting.D3_delay + animationsSetting.D3_maxRndDuration));
        }

        /// <summary>
        /// With no cleared layers it only re-allows spawning. Otherwise it waits for the destroy
        /// animation, then shifts every cell down by the number of cleared layers below it.
        /// </summary>
        private IEnumerator BlocksAndBlockPartsFalling_v2(List<int> destroyLayerNumbers, float delay)
        {
            if (destroyLayerNumbers.Count == 0)
            {
                blockSpawnIsAllowed = true;
                yield break;
            }

            // More than one cleared layer gives a single vibration, unless muted.
            if (destroyLayerNumbers.Count > 1)
            {
                StartCoroutine(VibrateCertainNumberTimes(1, GameValues.Mute));
            }


            yield return new WaitForSeconds(delay);

            // Starts at layer 1 because layer 0 has nothing below it. With cleared layers 2 and 5,
            // layer 3 falls one step and layer 6 two steps. Going bottom-up means the target cells
            // have already been moved or cleared.
            for (int Y = 1; Y < FieldArr.GetLength(1); Y++)
            {
                int descent = 0;
                destroyLayerNumbers.ForEach(dln =>
                {
                    if (Y > dln)
                    {
                        descent++;
                    }
                });

                if (descent == 0)
                {
                    continue;
                }

                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        if (fieldArr[X, Y, Z] == null)
                        {
                            continue;
                        }

                        int newLayer = Y - descent;
                        fieldArr[X, newLayer, Z] = fieldArr[X, Y, Z];
                        // Source cell becomes an empty cell, so a shifted column leaves empty
                        // space behind.
                        fieldArr[X, Y, Z] = new CellStructure();

                        BlockPart bp = fieldArr[X, newLayer, Z].Part;

                        if (bp == null)
                        {
                            continue;
                        }


                        // Part's offset within its block is lowered by the same step, then it
                        // tweens to the new index using the duration for that step count.
                        V3Int localIndex = bp.IndexOffset;
                        localIndex.y -= descent;
                        bp.IndexOffset = localIndex;

                        switch (descent) {
                            case 1:
                                bp.PutBlockDOTWEEN(DurationOfAnimationMoveBlockPartDescent1);
                                break;
                            case 2:
                                bp.PutBlockDOTWEEN(DurationOfAnimationMoveBlockPartDescent2);
                                break;
                            case 3:
                                bp.PutBlockDOTWEEN(DurationOfAnimationMoveBlockPartDescent3);
                                break;
                            case 4:
                                bp.PutBlockDOTWEEN(DurationOfAnimationMoveBlockPartDescent4);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // We do it because blocks hanging in the air after layer destroyed
            if (!IsClassicMode)
            {
                // Challenge blocks are re-checked after the shift, because parts of a block may
                // now hang with space under them.
                foreach (var block in BlockList)
                {
                    block.CheckBlockPlacement(true);
                }
            }

            // Top layer of every floor column is reset to empty cells after the shift.
            for (int X = 0; X < FieldArr.GetLength(0); X++)
            {
                for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                {
                    int floorHeight = LevelConfig.IntLevelList[X].List[Z];
                    if (floorHeight == FLOOR_NULL)
                    {
                        continue;
                    }

                    fieldArr[X, FieldArr.GetLength(1) - 1, Z] = new CellStructure();
                }
            }


            //Particle Effect for destroy layer
            StartCoroutine(ParticleEffectForDestroyedLayer(destroyLayerNumbers.Count));

            //Camera shake
            if (destroyLayerNumbers.Count > 1)
            {
                yield return StartCoroutine(ShakeCamera());
            }
            
            // Clearing these allows the pop-up, the menu buttons and the next spawn again.
            IsAnimationOfDestroyLayersEnd = true;
            destroyedLayersIsActiveNow = false;
            blockSpawnIsAllowed = true;

        }

        /// <summary>
        /// Alternates part falls and whole-block falls until a pass moves no whole block.
        /// </summary>
        private void BlocksAndBlockPartsFalling()
        {
            bool atLeastOneBlockFell;

            do
            {
                BlockPartsFalling();
                BlocksFalling(out atLeastOneBlockFell);
            } while (atLeastOneBlockFell);

            DestroyLayer();
        }

        #region Set total score for destroyed layers
        /// <summary>
        /// Five or more layers at once fall into the default case and add nothing.
        /// </summary>
        private void SumTotalScoreForDestoyedLayer(int destroyedCount)
        {
            switch (destroyedCount)
            {
                case 1:
                    Score += bonusScoreFor1Layer;
                    break;
                case 2:
                    Score += bonusScoreFor2Layer;
                    break;
                case 3:
                    Score += bonusScoreFor3Layer;
                    break;
                case 4:
                    Score += bonusScoreFor4Layer;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Vibration processing
        /// <summary>
        /// Vibrates two, three or four times to match the cleared count; other counts do nothing.
        /// </summary>
        private void VibrateEffectForDestroyedLayer(int destroyedCount)
        {
            switch (destroyedCount)
            {
                case 2:
                    StartCoroutine(VibrateCertainNumberTimes(2, GameValues.Mute));
                    break;
                case 3:
                    StartCoroutine(VibrateCertainNumberTimes(3, GameValues.Mute));
                    break;
                case 4:
                    StartCoroutine(VibrateCertainNumberTimes(4, GameValues.Mute));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Waits the per-combo delay, spawns the effect and schedules its destruction; one layer or
        /// more than four spawns nothing.
        /// </summary>
        private IEnumerator ParticleEffectForDestroyedLayer(int destroyedCount)
        {
            GameObject particleEffect = null;
            switch (destroyedCount)
            {
                case 2:
                    if (particleEffect == null)
                    {
                        yield return new WaitForSeconds(delayBeforeStartParticleEffectComboX2);
                        particleEffect = Instantiate(particlePrefabComboX2DestrouyedLayers);
                        Destroy(particleEffect, particleEffectDurationComboX2);
                    }
                    break;
                case 3:
                    if (particleEffect == null)
                    {
                        yield return new WaitForSeconds(delayBeforeStartParticleEffectComboX3);
                        particleEffect = Instantiate(particlePrefabComboX3DestrouyedLayers);
                        Destroy(particleEffect, particleEffectDurationComboX3);
                    }
                    break;
                case 4:
                    if (particleEffect == null)
                    {
                        yield return new WaitForSeconds(delayBeforeStartParticleEffectComboX4);
                        particleEffect = Instantiate(particlePrefabComboX4DestrouyedLayers);
                        Destroy(particleEffect, particleEffectDurationComboX4);
                    }
                    break;
                default:
                    break;
            }
            yield break;
        }

        /// <summary>
        /// Each step waits vibration plus pause in seconds, for example (150 + 50) / 1000 = 0.2 s.
        /// When muted, nothing vibrates and the coroutine ends at once.
        /// </summary>
        private IEnumerator VibrateCertainNumberTimes(int numberOfVibrate, bool isMuted)
        {
            if (!isMuted)
            {
                int i = 0;
                while (i < numberOfVibrate)
                {
                    VibratorWrapper.Vibrate(vibrateTimeInMS);
                    float sleepTime = sleepBetweenVibrationInMS + vibrateTimeInMS;
                    sleepTime /= 1000;

                    yield return new WaitForSeconds(sleepTime);

                    i++;
                }
            }
        }
        #endregion

        #region Camera Shake
        /// <summary>
        /// Two shakes in a row, the second with negated influences, each waited on until inactive;
        /// then the camera returns to its start pose.
        /// </summary>
        private IEnumerator ShakeCamera()
        {
            CameraShakeInstance shake = CameraShaker.Instance.ShakeOnce(magnitude, roughness, fadeIn, fadeOut);
            shake.PositionInfluence = posInf;
            shake.RotationInfluence = rotInf;

            yield return new WaitUntil(() => shake.CurrentState == CameraShakeState.Inactive);

            CameraShakeInstance mirroredShake = CameraShaker.Instance.ShakeOnce(magnitude, roughness, fadeIn, fadeOut);
            mirroredShake.PositionInfluence = -1.0f * posInf;
            mirroredShake.RotationInfluence = -1.0f * rotInf;

            yield return new WaitUntil(() => mirroredShake.CurrentState == CameraShakeState.Inactive);

            CameraShaker.Instance.ReturnCameraToStartPositionAndRotation();
        }
        #endregion

        /// <summary>
        /// Only parts whose block can sort move. Each part drops one cell at a time while the cell
        /// below is empty, stopping at an occupied cell or a missing column. Going bottom-up lets
        /// lower parts settle before the parts above them are checked.
        /// </summary>
        public void BlockPartsFalling()
        {
            for (int Y = 0; Y < FieldArr.GetLength(1); Y++)
            {
                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        CellStructure cs = fieldArr[X, Y, Z];
                        if (cs == null)
                        {
                            continue;
                        }

                        BlockPart bp = fieldArr[X, Y, Z].GetCell();
                        if (fieldArr[X, Y, Z].GetCell() == null)
                        {
                            continue;
                        }

                        //in CheckBlockPlacement a bug is cached (if we put a block into not possible place but accidently it
                        // in place we will never fall it down, because  we put it CanSort = false.)
                        if (!fieldArr[X, Y, Z].GetCell().Block.CanSort)
                        {
                            continue;
                        }
                        
                        for (int i = Y - 1; i >= 0; i--)
                        {
                            CellStructure csDown = fieldArr[X, i, Z];
                            if (csDown == null)
                            {
                                break;
                            }

                            BlockPart bpDown = fieldArr[X, i, Z].GetCell();
                            if (bpDown == null)
                            {
                                bp.ResetBlockPartFromFieldArr(bp.Block.FieldIndex);
                                fieldArr[X, i, Z].Part = bp;

                                V3Int localIndex = bp.IndexOffset;
                                localIndex.y--;
                                bp.IndexOffset = localIndex;

                                bp.PutBlockPartIntoIndexPosition();
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks that cannot sort fall as a whole. Any such block moving sets the flag that makes
        /// BlocksAndBlockPartsFalling run another pass.
        /// </summary>
        private void BlocksFalling(out bool atLeastOneBlockFell)
        {
            atLeastOneBlockFell = false;
            List<Blocks.Block> blocksCantSort = BlockList.Where(b => !b.CanSort).ToList();

            foreach (var block in blocksCantSort)
            {
                var moveDown = new V3Int(0, -1, 0);
                while (block.BlockCanBeMoved(moveDown))
                {                    
                    atLeastOneBlockFell = true;
                    block.Move(moveDown, true);
                }
            }
        }

        #endregion

        #region essential methods

        /// <summary>
        /// Flags choose the variant. For Blue, Green, Red and Yellow exactly one flag must be true,
        /// for example (false, true, false) gives chooseBlue. Other colours have no floor variant
        /// and return the plain one whenever simpleBlock is true. Any other combination, or an
        /// unlisted colour, returns null.
        /// </summary>
        public Material GetMaterial(COLORS color, bool simpleBlock = true, bool chooseBlock = false, bool floorBlock = false)
        {
            switch (color)
            {
                case COLORS.Blue:
                    {
                        if (simpleBlock && !chooseBlock && !floorBlock) return _Materials._blue;
                        else if (!simpleBlock && chooseBlock && !floorBlock) return _Materials.chooseBlue;
                        else if (!simpleBlock && !chooseBlock && floorBlock) return _Materials.floorBlue;
                        break;
                    }

                case COLORS.Green:
                    {
                        if (simpleBlock && !chooseBlock && !floorBlock) return _Materials._green;
                        else if (!simpleBlock && chooseBlock && !floorBlock) return _Materials.chooseGreen;
                        else if (!simpleBlock && !chooseBlock && floorBlock) return _Materials.floorGreen;
                        break;
                    }

                case COLORS.Red:
                    {
                        if (simpleBlock && !chooseBlock && !floorBlock) return _Materials._red;
                        else if (!simpleBlock && chooseBlock && !floorBlock) return _Materials.chooseRed;
                        else if (!simpleBlock && !chooseBlock && floorBlock) return _Materials.floorRed;
                        break;
                    }

                case COLORS.Yellow:
                    {
                        if (simpleBlock && !chooseBlock && !floorBlock) return _Materials._yellow;
                        else if (!simpleBlock && chooseBlock && !floorBlock) return _Materials.chooseYellow;
                        else if (!simpleBlock && !chooseBlock && floorBlock) return _Materials.floorYellow;
                        break;
                    }

                case COLORS.Brown:
                {
                    if (simpleBlock) return _Materials._Brown;
                    else if (chooseBlock && !floorBlock) return _Materials.chooseBrown;
                    break;
                }

                case COLORS.Orange:
                    {
                        if (simpleBlock) return _Materials._Orange;
                        else if (chooseBlock && !floorBlock) return _Materials.chooseOrange;
                        break;
                    }

                case COLORS.Pink:
                    {
                        if (simpleBlock) return _Materials._Pink;
                        else if (chooseBlock && !floorBlock) return _Materials.choosePink;
                        break;
                    }

                case COLORS.Purple:
                    {
                        if (simpleBlock) return _Materials._Purple;
                        else if (chooseBlock && !floorBlock) return _Materials.choosePurple;
                        break;
                    }

                case COLORS.Turquoise:
                    {
                        if (simpleBlock) return _Materials._Turquoise;
                        else if (chooseBlock && !floorBlock) return _Materials.chooseTurquoise;
                        break;
                    }

                case COLORS.Black:
                    {
                        if (simpleBlock) return _Materials._Black;
                        else if (chooseBlock && !floorBlock) return _Materials.chooseBlack;
                        break;
                    }

                default:
                    return null;
            }

            return null;
        }

        // Can be used from BtnSpawnScript.cs and GM
        public void SpawnChooseMenuBlocks(bool fromLastTurn = false, bool afterRefreshOrUndoBtn = false, Blocks.Block needBlockPrefabBtn1 = null,
            Blocks.Block needBlockPrefabBtn2 = null)
        {
            // Refresh and undo pass true to skip the respawn sound.
            if (!afterRefreshOrUndoBtn)
                AudioPlayer.Instance.PlaySound_BlocksRespawn();

            // Only buttons 0 and 1 receive blocks, each with its own forced prefab if given.
            for (int i = 0; i < SpawnButtons.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        SpawnBlock(SpawnButtons[i], fromLastTurn, needBlockPrefabBtn1);
                        break;
                    case 1:
                        SpawnBlock(SpawnButtons[i], fromLastTurn, needBlockPrefabBtn2);
                        break;
                    default:
                        break;
                }
            }

            // Rotates this round's prefabs into the exclusion set for the next round and clears
            // the round lists; it must run after both buttons are filled.
            SwapBlocks();

            if (IsGameLoad)
                FirstLaunchAfterLoading = true;

            chooseMenuIsActive = true;

            // Selection time depends on how many layers have been destroyed; the timer calls
            // OnBlockSelectionTimerFinished when it expires.
            float selectionTime = levelConfig.blockSelectionTimeParameters.GetSelectionTime(destroyedLayersAmount);
            blockSelectionTimer.StartTimer(selectionTime, OnBlockSelectionTimerFinished, true);
        }

        /// <summary>
        /// Prefab source, in order: a forced prefab, the button's previous-turn prefab for undo,
        /// the saved prefab on the first spawn after loading, otherwise a weighted random pick.
        /// </summary>
        private void SpawnBlock(GameObject btn, bool fromLastTurn = false, Blocks.Block needBlockPrefab = null)
        {
            BtnSpawnScript btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];

            RandBlockParameters pastRandBlockPars = btn_script.LastTurnRandBlockPars;
            RandBlockParameters currRandBlockPars = btn_script.CurrentRandBlockPars;

            Blocks.Block blockPrefab;

            if (!fromLastTurn && needBlockPrefab == null)
            {
                if (IsGameLoad && !FirstLaunchAfterLoading)
                    blockPrefab = currRandBlockPars.BlockPrefab;
                else
                    blockPrefab = PickWeightedRandomBlockPrefab();

                currRandBlockPars.BlockPrefab = blockPrefab;
            }
            else if (needBlockPrefab != null)
            {
                blockPrefab = needBlockPrefab;
            }
            else
            {
                blockPrefab = pastRandBlockPars.BlockPrefab;
                currRandBlockPars.BlockPrefab = pastRandBlockPars.BlockPrefab;
            }

            Blocks.Block block = Instantiate(blockPrefab);
            _currentPrefabs.Add(blockPrefab);
            btn_script.SpawnPrefab = blockPrefab;

            block.InitializeBlockParts(true);

            // Do it for the tutorial <Choose menu block will be always 1 position from 4>
            if (!fromLastTurn)
            {
                // First spawn after loading reuses the saved rotation; otherwise the rotation is
                // random in 0..3, or fixed at 3 in the tutorial.
                if (IsGameLoad && !FirstLaunchAfterLoading)
                    block.rndRotY = currRandBlockPars.RndRotY;
                else
                    block.rndRotY = !TutorialStart ? Random.Range(0, 4) : 3;

                currRandBlockPars.RndRotY = block.rndRotY;
            }
            else
            {
                block.rndRotY = pastRandBlockPars.RndRotY;
                currRandBlockPars.RndRotY = pastRandBlockPars.RndRotY;
            }

            // Challenge colours come from the level's random colour or from saved or previous-turn
            // values; classic colours depend on rotation.
            if (!IsClassicMode)
            {
                if (!fromLastTurn)
                {
                    if (IsGameLoad && !FirstLaunchAfterLoading)
                        block.Color = currRandBlockPars.Color;
                    else
                        block.Color = LevelConfig.GetRandColor();

                    currRandBlockPars.Color = block.Color;
                }
                else
                {
                    block.Color = pastRandBlockPars.Color;
                    currRandBlockPars.Color = pastRandBlockPars.Color;
                }
            }
            else
            {
                PickClassicColor(block);
            }

            // Added after the colour is chosen, so PickClassicColor for button 1 compares against
            // button 0's block.
            _spawnedBlocks.Add(block);

            block.isChooseMenuBlock = true;
            btn_script.Block = block;

            foreach (var bp in block.blockParts)
            {
                bp.PaintBlockPart(GetMaterialInstance(GetMaterial(block.Color, false, true)));
                bp.gameObject.layer = LayerMask.NameToLayer(layers.ChooseMenuLayer);
            }

            Transform blockTran = block.transform;

            blockTran.SetParent(btn.transform);

            blockTran.localRotation = Quaternion.Euler(chooseMenuSetting.InitRotX, 0, 0);

            float angle = 0;

            // Rotations 0 and 2 turn the menu block 135 degrees, and 1 and 3 turn it -135 degrees,
            // around its centre's up axis.
            switch (block.rndRotY)
            {
                case 0:
                case 2:
                    angle = 135;
                    break;
                case 1:
                case 3:
                    angle = -135;
                    break;
                default:
                    break;
            }
            blockTran.RotateAround(block.centerOfBlock.transform.position, block.centerOfBlock.transform.up, angle);

            blockTran.localScale = new Vector3(chooseMenuSetting.scaleForPortraitOrientation, chooseMenuSetting.scaleForPortraitOrientation,
                chooseMenuSetting.scaleForPortraitOrientation);

            // Shifts the block so that its centre object lands on the button's position.
            blockTran.position = btn.transform.position +
                            (blockTran.position - block.centerOfBlock.position);

            chooseMenuSetting.ChooseMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// Picks random block prefab (type) with weights.
        /// 1) Each block in collection has fixed weight, the bigger weight it has - the more it will be probability to randomly pick it
        /// 2) Ignores blocks that cannot be used as currently spawned (INVERTED till X turn; SQUARE, T-Shape when already exist)
        ///
        /// [1] Takes all weights for the list and count total.
        /// then using Unity's UnityEngine.Random we generate number from 0 - TOTAL_SUMM, that will be our point where the iteration should stop
        /// Example:
        ///     (totalSum = 67) - full sum of all weights from weightsList = 3, 5, 10, 20, 25, 5
        ///     (rand = Random(0, totalSum)) - suppose we rolled exact 15 number of totalSum = 67
        ///     so from our example we need iterate on array sum of all the weights which includes our rolled [rand]
        ///     so till [25] (ignore last [5]) for example [index of 25] and use that index in BlockCollection - 0 based
        /// </summary>
        /// <returns></returns>
        private Blocks.Block PickWeightedRandomBlockPrefab()
        {
            // Cumulative keys: weights 3, 5 and 10 give keys 3, 8 and 18, and a roll of 7.2
            // returns the second prefab. Excluded prefabs add no key. A zero weight after another
            // prefab repeats a key, which SortedList.Add rejects with an exception.
            _sortedProbabilities.Clear();

            // Хотел вначале просто заюзать List из методов Where, но блоки нужно добавлять постепенно, для разного веса
            // Если заюзать Where, то результат будет один заход - два, чтобы блоки высчитывались в разном соотношении
            // + Where() создаст пачку аллоков в памяти (хотя на старте)
            float probSum = 0;
            foreach (Blocks.Block prefab in blockPrefabs)
            {
                if (!CanUseBlockAsRandomSpawned(prefab)) continue;
                probSum += prefab.BlockRandomizeWeight;
                _sortedProbabilities.Add(probSum, prefab);
            }

            // [2]
            // [0] = Range[totalWeight > 0 && totalWeight < <see cref="_totalWeight"/>]
            // [1] = The index of block which range [0] - index of block: Range(0, <see cref="Blocks.Block.randomizeWeight"/>) <>
            //            Range(<see cref="Blocks.Block.randomizeWeight"/>, (<see cref="Blocks.Block.randomizeWeight"/> + NextAdded<<see cref="Blocks.Block.randomizeWeight"/>>)) etc...
            float rand = Random.Range(0, probSum);
            foreach (var pair in _sortedProbabilities)
            {
                if (rand <= pair.Key) return pair.Value;
            }

            // [3]
            Debug.LogError("GM:: SpawnBlock() - Unable to pick random block prefab for some reason");
            // Reached when no key is at least the roll, including when every prefab was excluded
            // and the list is empty.
            return null;
        }

        /// <summary>
        /// Base colour comes from the rotation. If the previous menu block this round has the same
        /// colour and both are L or Z shapes, red and yellow, and green and blue, swap.
        /// </summary>
        private void PickClassicColor(Blocks.Block block)
        {
            // Пытается подобрать цвет относительно того как он может встать при спавне

            block.Color = block.GetBlockColorByRotY();

            Blocks.Block lastSpawnedBlock = _spawnedBlocks.FirstOrDefault();

            if (lastSpawnedBlock != null
                && block.Color == lastSpawnedBlock.Color
                && (BlockTypeExt.OneOfTheTypes(block, BlockTypeExt.AllLZShapes))
                && BlockTypeExt.OneOfTheTypes(lastSpawnedBlock, BlockTypeExt.AllLZShapes))
                switch (lastSpawnedBlock.Color)
                {
                    case COLORS.Red: block.Color = COLORS.Yellow; break;
                    case COLORS.Green: block.Color = COLORS.Blue; break;
                    case COLORS.Blue: block.Color = COLORS.Green; break;
                    case COLORS.Yellow: block.Color = COLORS.Red; break;
                }

            block.PaintBlock();
        }

        /// <summary>
        /// This method uses in <see cref="PickWeightedRandomBlockPrefab"/> method
        /// Checks block prefab parameters (inverted, exist of similar spawned blocks etc.) and return margin - can use block for random generation or not
        /// </summary>
        /// <param name="prefab"></param>
        private bool CanUseBlockAsRandomSpawned(Blocks.Block prefab)
        {
            // [1]
            if (_turns < _turnsCountWithoutInverted && prefab.IsInverted) return false;

            // [2]
            if (_previousPrefabs.Contains(prefab)) return false;

            // [3]
            foreach (Blocks.Block spawned in _spawnedBlocks) if (spawned.BlockType == prefab.BlockType) return false;

            // [4]
            if (BlockTypeExt.OneOfTheTypes(prefab.BlockType, BlockTypeExt.AllTShapes) && AlreadyContainsAnyFrom(BlockTypeExt.AllTShapes))
                return false;

            // [5]
            if (BlockTypeExt.OneOfTheTypes(prefab.BlockType, BlockTypeExt.Squares224) && AlreadyContainsAnyFrom(BlockTypeExt.Squares224))
                return false;

            // Reached only when the turn, previous-round, same-type, T-shape and square rules all
            // allow the prefab.
            return true;
        }

        /// <summary>
        /// Looks only at prefabs already offered this round, so button 1 cannot get a second
        /// T-shape or square after button 0 got one.
        /// </summary>
        private bool AlreadyContainsAnyFrom(BlockType[] excluded)
        {
            foreach (Blocks.Block spawned in _currentPrefabs)
                foreach (BlockType type in excluded)
                    if (spawned.BlockType == type)
                        return true;

            return false;
        }

        /// <summary>
        /// After the swap, the prefabs just offered are excluded from the next menu round.
        /// </summary>
        private void SwapBlocks()
        {
            _previousPrefabs.Clear();

            foreach(Blocks.Block blockPrefab in _currentPrefabs)
            {
                _previousPrefabs.Add(blockPrefab);
            }

            _currentPrefabs.Clear();
            _spawnedBlocks.Clear();
        }

        /// <summary>
        /// Only the first child of each button is treated as its menu block.
        /// </summary>
        public void DestroyChooseMenuBlocks()
        {
            foreach (GameObject btn in SpawnButtons)
            {
                if(btn.transform.childCount > 0)Destroy(btn.transform.GetChild(0).gameObject);
            }
        }

        public void RememberSpawnButtonsLastTurnRandBlockPars()
        {
            foreach (GameObject btn in SpawnButtons)
            {
                BtnSpawnScript btn_script = btn.GetComponentsInParent<BtnSpawnScript>(true)[0];
                btn_script.RememberLastTurnRandBlockPars();
            }
        }

        /// <summary>
        /// Copies the current block's part layout and shadow material, starts one layer below the
        /// lowest part and steps down until the shadow is in place.
        /// </summary>
        public void SpawnShadowBlock()
        {
            shadowBlock = Instantiate(blockPrefabs.Single(block => block.BlockType == currentBlock.BlockType), shadowBlockParent);
            shadowBlock.InitializeBlockParts(false);
            shadowBlock.gameObject.name = "ShadowBlock";
            for (int i = 0; i < shadowBlock.blockParts.Length; i++)
            {
                BlockPart shadowBp = shadowBlock.blockParts[i];
                BlockPart curBp = currentBlock.blockParts[i];

                shadowBp.transform.localPosition = curBp.transform.localPosition;
                shadowBp.IndexOffset = curBp.IndexOffset;
                shadowBp.PaintBlockPart(GetMaterialInstance(_Materials.ShadowBlockMat));
            }

            spawnShadowBlockPos = new V3Int(currentBlock.FieldIndex.x,
                                                currentBlock.GetLowestBlockPart().GetGlobalIndex().y - 1,
                                                currentBlock.FieldIndex.z);

            shadowBlock.PutIntoFieldStartPosShadow(spawnShadowBlockPos);
            shadowBlock.isShadowBlock = true;
            while (!shadowBlock.InPlace)
                shadowBlock.Move(new V3Int(0, -1, 0), true);

            shadowBlock.CheckShadowBpCells();
        }

        #region Block manipulation buttons

        /// <summary>
        /// Rotation and move buttons each play the move sound and pass a unit axis or step to the
        /// current block; they need a current block.
        /// </summary>
        public void RotXPositiveBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(1, 0, 0));
        }

        public void RotXNegativeBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(-1, 0, 0));
        }

        public void RotYPositiveBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(0, 1, 0));
        }

        public void RotYNegativeBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(0, -1, 0));
            // Negative Y rotation also fires a signal.
            GameSignals.RotatedBlockYNeg.Fire();
        }

        public void RotZPositiveBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(0, 0, 1));
        }

        public void RotZNegativeBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.RotateBlock(new V3Int(0, 0, -1));
        }

        public void MoveFrontBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.Move(new V3Int(0, 0, 1));
            // Forward move also fires a signal.
            GameSignals.BlockFrontMove.Fire();
        }

        public void MoveBackBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.Move(new V3Int(0, 0, -1));
        }

        public void MoveRightBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.Move(new V3Int(1, 0, 0));
        }
        
        public void MoveLeftBtn()
        {
            AudioPlayer.Instance.PlaySound_BlockMoving();
            currentBlock.Move(new V3Int(-1, 0, 0));
        }

        /// <summary>
        /// Does nothing without a current block. It drops the block, plays the drop sound, fires
        /// BlockPlaced, and plays the block-down animation only if no layer was cleared and no life
        /// lost during this placement.
        /// </summary>
        public void DropBlockBtn()
        {
            if (currentBlock == null) return;
            DropBlockBtnPressed = true;
            currentBlock.DropBlock();

            AudioPlayer.Instance.PlaySound_BlockDrop();

            GameSignals.BlockPlaced.Fire();

            if (!layerDestroyed && !hpDeducted)
            {
                AnimationsSetting _as = animationsSetting;
                PlayAnimation(_Materials.BlockDownAnim, 
                new Vector2(_as.BDD_minOffset, _as.BDD_maxOffset), 
                Random.Range(_as.BDD_minRndDuration, _as.BDD_maxRndDuration), 
                true, 
                _as.BDD_MK_Glow_Power, 
                _as.BDD_MK_Glow_Tex_Strength);
            }
        }
        #endregion

        #region FadeIn/Out methods

        /// <summary>
        /// Starts from the minimum volume and steps up in real time, so fades continue while
        /// Time.timeScale is zero during pause.
        /// </summary>
        private IEnumerator FadeInBGSound(AudioSource AS)
        {
            if (AS != null)
            {
                AS.volume = minVolumeOfFadeOut;
                
                while (AS.volume < maxVolumeOfFadeIn)
                {
                    AS.volume += stepToFadeInOut;
                    yield return new WaitForSecondsRealtime(sleepFadeInOut);
                }
            }
        }

        /// <summary>
        /// Steps down from the current volume and stops once it is at or below the minimum.
        /// </summary>
        private IEnumerator FadeOutBGSound(AudioSource AS)
        {
            if (AS != null)
            {
                while (AS.volume > minVolumeOfFadeOut)
                {
                    AS.volume -= stepToFadeInOut;
                    yield return new WaitForSecondsRealtime(sleepFadeInOut);
                }
            }
        }

        /// <summary>
        /// Any running fade on the same source is stopped before the new one starts, so each source
        /// has at most one fade at a time.
        /// </summary>
        public void StartFadeInOutWithBGSound(AudioSource AS, bool fadeIn, bool isLevelAS)
        {
            if (isLevelAS)
            {
                if (fadeIn)
                {
                    if (_fadeInCorLevelAS != null)
                    {
                        StopCoroutine(_fadeInCorLevelAS);
                        _fadeInCorLevelAS = null;
                    }

                    if (_fadeOutCorLevelAS != null)
                    {
                        StopCoroutine(_fadeOutCorLevelAS);
                        _fadeOutCorLevelAS = null;
                    }

                    _fadeInCorLevelAS = StartCoroutine(FadeInBGSound(AS));
                }
                else
                {
                    if (_fadeOutCorLevelAS != null)
                    {
                        StopCoroutine(_fadeOutCorLevelAS);
                        _fadeOutCorLevelAS = null;
                    }

                    if (_fadeInCorLevelAS != null)
                    {
                        StopCoroutine(_fadeInCorLevelAS);
                        _fadeInCorLevelAS = null;
                    }

                    _fadeOutCorLevelAS = StartCoroutine(FadeOutBGSound(AS));
                }
            }

            if (!isLevelAS)
            {
                if (fadeIn)
                {
                    if (_fadeInCorIntenseAS != null)
                    {
                        StopCoroutine(_fadeInCorIntenseAS);
                        _fadeInCorIntenseAS = null;
                    }

                    if (_fadeOutCorIntenseAS != null)
                    {
                        StopCoroutine(_fadeOutCorIntenseAS);
                        _fadeOutCorIntenseAS = null;
                    }

                    _fadeInCorIntenseAS = StartCoroutine(FadeInBGSound(AS));
                }
                else
                {
                    if (_fadeOutCorIntenseAS != null)
                    {
                        StopCoroutine(_fadeOutCorIntenseAS);
                        _fadeOutCorIntenseAS = null;
                    }

                    if (_fadeInCorIntenseAS != null)
                    {
                        StopCoroutine(_fadeInCorIntenseAS);
                        _fadeInCorIntenseAS = null;
                    }

                    _fadeOutCorIntenseAS = StartCoroutine(FadeOutBGSound(AS));
                }
            }
        }

        #endregion

        #region Other Buttons

        /// <summary>
        /// Ignored during game over or after the next-level canvas appears; a second call while
        /// paused only plays the click.
        /// </summary>
        public void PauseBtn()
        {
            if (GameOverRunning)
                return;
            
            if (nextLevelCanvas != null)
                return;

            AudioPlayer audioPlayer = AudioPlayer.Instance;

            if (audioPlayer != null)
                audioPlayer.PlaySound_ClickBtn();
            if (!isPaused)
            {
                isPaused = true;

                CheckMenuButtonsWhenInPause();

                // Zero time scale freezes WaitForSeconds timing and the countdown in Update, so
                // falling and the timer stop.
                Time.timeScale = 0;
                CameraShaker.Instance.ReturnCameraToStartPositionAndRotation();

                cameraEffects.CameraRotationActivated = false;
                cameraEffects.CameraZoomActivated = false;

                pauseMenu.SetActive(true);

                if (levelAS != null)
                {
                    // Tracks at full volume or still fading in are faded out; classic intense
                    // music is remembered for resume.
                    if (levelAS.volume == 1.0f || _fadeInCorLevelAS != null)
                    {
                        StartFadeInOutWithBGSound(levelAS, false, true);
                    }
                }

                if (intenseAS != null)
                {
                    if (intenseAS.volume == 1.0f || _fadeInCorIntenseAS != null)
                    {
                        StartFadeInOutWithBGSound(intenseAS, false, false);
                        intenseASPlay = true;
                    }
                }

                if (audioPlayer != null)
                    pauseMenuAS = audioPlayer.PlayBGSound_PauseMenu();

                Debug.Log("Pause");
            }
        }

        /// <summary>
        /// Restores time and camera, then picks the track to fade in and removes the pause-menu
        /// music source.
        /// </summary>
        public void ResumeBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();

            if (isPaused)
            {
                pauseMenu.SetActive(false);

                cameraEffects.CameraRotationActivated = true;
                cameraEffects.CameraZoomActivated = true;
                Time.timeScale = 1;
                isPaused = false;

                // In challenge mode the choice depends on moves left: level music when few moves
                // are not left or no intense track exists, intense music when few are left.
                if(!IsClassicMode)
                {
                    if (intenseAS == null || !LessThan5MoveLeft)
                    {
                        StartFadeInOutWithBGSound(levelAS, true, true);
                    }

                    if (LessThan5MoveLeft)
                    {
                        StartFadeInOutWithBGSound(intenseAS, true, false);
                    }
                }
                else if (intenseAS != null && intenseASPlay)
                {
                    StartFadeInOutWithBGSound(intenseAS, true, false);
                    intenseASPlay = false;
                }
                else if (levelAS != null)
                {
                    StartFadeInOutWithBGSound(levelAS, true, true);
                }

                if (pauseMenuAS != null)
                    AudioPlayer.Instance.DestroyBGSound(pauseMenuAS);
            }
        }

        public void TutorialBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
        }

        /// <summary>
        /// When an interstitial ad is on, the menu transition is not started here; otherwise the
        /// classic best score is stored before going to the main menu.
        /// </summary>
        public void GiveUpBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
            AdsManager.Instance.ShowStartAppInterstitial_byGiveUpBtn();

            if (!AdsManager.Instance.interstitialAdOn)
            {
                GameValues.SetClassicTemporaryBestScore(Score);
                
                MenuScripts.GameOverManager.GoToMainMenu(fromMiddleOfTheGame: false);
            }

            ResetLostCount();
        }

        #region GiveUpVariants

        /// <summary>
        /// Saves before leaving, so the game can be loaded later.
        /// </summary>
        public void GiveUpBtnWithSave()
        {
            Save();
            GiveUpBtn();
        }


        /// <summary>
        /// A missing save, or a score different from the saved one, counts as unsaved progress and
        /// shows the warning instead of leaving.
        /// </summary>
        public void BackToMenuBtn()
        {
            if (IsClassicMode)
            {
                if (GameValues.Instance.HasSavedGameClassicMode == false || Score != GameProgress.SaveDataClassicMode.Score)
                {
                    GameSavedWarningPopUp.SetActive(true);
                    pauseFrame.SetActive(false);

                }
                else
                {
                    GiveUpBtn();
                }
            }
            else
            {
                if (GameValues.Instance.HasSavedGameChallengeMode == false || Score != GameProgress.SaveDataChallengeMode.Score)
                {
                    GameSavedWarningPopUp.SetActive(true);
                    pauseFrame.SetActive(false);
                }
                else
                {
                    GiveUpBtn();
                }
            }

        }

        /// <summary>
        /// Deletes the save of the current mode, then leaves.
        /// </summary>
        public void GiveUpBtnWithoutSave()
        {
            if (IsClassicMode)
                GameValues.Instance.DeleteClassicModeSavedGame();
            else
                GameValues.Instance.DeleteChallengeModeSavedGame();

            GiveUpBtn();
        }

        #endregion

        /// <summary>
        /// Waits a second for the undo animation, then counts layers holding any part. Parts in
        /// layers 0, 1 and 3 count as 3, because it counts occupied layers rather than the topmost
        /// one. A low stack fades intense music back to the level track.
        /// </summary>
        private IEnumerator UndoBtnCheckMusicWhenUse()
        {
            yield return Wait.OneSecond;
            int cnt = 0;
            bool hasBlockInLayer = false;

            for (int Y = 0; Y < FieldArr.GetLength(1); Y++)
            {
                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        if (FieldArr[X, Y, Z] == null)
                        {
                            continue;
                        }

                        BlockPart bp = FieldArr[X, Y, Z].Part;

                        if (bp == null)
                        {
                            continue;
                        }

                        hasBlockInLayer = true;
                    }
                }

                if (hasBlockInLayer)
                {
                    cnt++;
                    hasBlockInLayer = false;
                }
            }

            HighestBlockIndex = cnt;

            if (cnt <= maxCountLayersToMakeSoundIntense)
            {
                OffShadowLayer();

                if (intenseAS != null)
                {
                    if (intenseAS.volume == 1.0f || _fadeInCorIntenseAS != null)
                    {
                        StartFadeInOutWithBGSound(intenseAS, false, false);
                        StartFadeInOutWithBGSound(levelAS, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Same count as the classic variant, but only hides the shadow layer when the count is at
        /// most Height - 3.
        /// </summary>
        private IEnumerator UndoBtnCheckHighWhenUse()
        {
            yield return Wait.OneSecond;
            int cnt = 0;
            bool hasBlockInLayer = false;

            for (int Y = 0; Y < FieldArr.GetLength(1); Y++)
            {
                for (int X = 0; X < FieldArr.GetLength(0); X++)
                {
                    for (int Z = 0; Z < FieldArr.GetLength(2); Z++)
                    {
                        if (FieldArr[X, Y, Z] == null)
                        {
                            continue;
                        }

                        BlockPart bp = FieldArr[X, Y, Z].Part;

                        if (bp == null)
                        {
                            continue;
                        }

                        hasBlockInLayer = true;
                    }
                }

                if (hasBlockInLayer)
                {
                    cnt++;
                    hasBlockInLayer = false;
                }
            }

            HighestBlockIndex = cnt;

            if (cnt <= LevelConfig.Height - 3)
            {
                OffShadowLayer();
            }
        }

        /// <summary>
        /// Makes every undo use available again.
        /// </summary>
        public void ResetUndoCharges()
        {
            UndoUsesAmount = 0;
        }

        // Make undo for current block
        public void UndoBtn()
        {
            // Sound plays even when the undo is refused. The guards then require an unused charge,
            // enough credits outside the tutorial, and a current block that is neither being
            // destroyed nor has broken parts.
            AudioPlayer.Instance.PlaySound_UndoRefreshBtn();

            if (UndoUsesAmount >= UndoMaxUsesAmount)
            {
                return;
            }

            if (!TutorialStart)
                if (GameValues.Credits < decreaseCreditsValues.UndoButton) return;

            if (currentBlock == null)
            {
                return;
            }

            if (currentBlock.DestroyAnimStarted()) return;
            if(currentBlock.HasBrokenBlockParts())return;

            DecreaseCredits(decreaseCreditsValues.UndoButton);
            UndoUsesAmount++;

            // A settled, scored block gives its score back, and in challenge mode the placement
            // check and progress bar are updated.
            if (currentBlock.InPlace && currentBlock.ScoreIsCounted)
            {
                Score -= currentBlock.GetScore();
                GameOverManager.SaveScores(Score);
                currentBlock.ScoreIsCounted = false;

                if(!IsClassicMode)
                {
                    currentBlock.CheckUndoBlockPlace();

                    ChangeProgressBarFillAmount();
                }
            }

            if (chooseMenuIsActive)
            {
                DestroyChooseMenuBlocks();
                chooseMenuIsActive = false;
            }

            // Rebuilds the menu from each button's previous-turn parameters without the respawn
            // sound.
            SpawnChooseMenuBlocks(true, true);

            // Keeps SpawnBlocks from opening another menu; it is allowed again by the falling step
            // after the next placement.
            blockSpawnIsAllowed = false;

            if (shadowBlock)
                Destroy(shadowBlock.gameObject);

            currentBlock.DestroyAnim(true);

            isBlockSpawned = false;

            ArrowOff();

            StartCoroutine(IsClassicMode ? UndoBtnCheckMusicWhenUse() : UndoBtnCheckHighWhenUse());
            // Counted challenge levels get the block back, and intense music fades out if few
            // moves are no longer left.
            if (!LevelConfig.UseTime && !IsClassicMode)
            {
                CntOfBlocks++;
                lessThan5StepLeft = LessThan5MoveLeft;

                if (!lessThan5StepLeft && intenseAS != null)
                {
                    if (intenseAS.volume == 1.0f || _fadeInCorIntenseAS != null)
                    {
                        StartFadeInOutWithBGSound(intenseAS, false, false);
                        StartFadeInOutWithBGSound(levelAS, true, true);
                    }
                }
            }

            SliderInStartPosition();

            // Offsets the increment made when the undone block was placed.
            _turns--;
            GameSignals.UndoDone.Fire();
        }

        /// <summary>
        /// Animation helpers play one template's offset animation with its settings, and skip it
        /// when the template is missing.
        /// </summary>
        public void MinusHpAnimPlay()
        {
            if (_Materials.HpDeductedAnim != null)
            {
                AnimationsSetting _as = animationsSetting;
                PlayAnimation(_Materials.HpDeductedAnim, 
                new Vector2(_as.HD_minOffset, _as.HD_maxOffset), 
                Random.Range(_as.HD_minRndDuration, _as.HD_maxRndDuration), 
                true, 
                _as.HD_MK_Glow_Power, 
                _as.HD_MK_Glow_Tex_Strength);
            }
        }
        public void Destroy1Anim()
        {
            AnimationsSetting _as = animationsSetting;
            if (_Materials.Destroy1Anim != null)
            {
                PlayAnimation(_Materials.Destroy1Anim, 
                new Vector2(_as.D1_minOffset, _as.D1_maxOffset), 
                Random.Range(_as.D1_minRndDuration, _as.D1_maxRndDuration), 
                false);
            }
        }

        public void BlockDownAnim()
        {
            AnimationsSetting _as = animationsSetting;
            if (_Materials.BlockDownAnim != null)
            {
                PlayAnimation(_Materials.BlockDownAnim, 
                new Vector2(_as.BDD_minOffset, _as.BDD_maxOffset), 
                Random.Range(_as.BDD_minRndDuration, _as.BDD_maxRndDuration), 
                true, 
                _as.BDD_MK_Glow_Power, 
                _as.BDD_MK_Glow_Tex_Strength);
            }
        }

        public void Destroy3Anim()
        {
            AnimationsSetting _as = animationsSetting;
            if (_Materials.Destroy3Anim != null)
            {
                PlayAnimation(_Materials.Destroy3Anim, 
                new Vector2(_as.D3_minOffset, _as.D3_maxOffset), 
                Random.Range(_as.D3_minRndDuration, _as.D3_maxRndDuration), 
                true, 
                _as.D3_MK_Glow_Power, 
                _as.D3_MK_Glow_Tex_Strength);
            }
        }

        public void Destroy2Anim()
        {
            AnimationsSetting _as = animationsSetting;
            if (_Materials.Destroy2Anim != null)
            {
                PlayAnimation(_Materials.Destroy2Anim, 
                new Vector2(_as.D2_minOffset, _as.D2_maxOffset), 
                Random.Range(_as.D2_minRndDuration, _as.D2_maxRndDuration), 
                true, 
                _as.D2_MK_Glow_Power, 
                _as.D2_MK_Glow_Tex_Strength);
            }
        }

        public void NextLevelAnim()
        {
            AnimationsSetting _as = animationsSetting;
            if (_Materials.NextLevelAnim != null)
            {
                PlayAnimation(_Materials.NextLevelAnim, 
                new Vector2(_as.NL_minOffset, _as.NL_maxOffset), 
                Random.Range(_as.NL_minRndDuration, _as.NL_maxRndDuration), 
                true, 
                _as.NL_MK_Glow_Power, 
                _as.NL_MK_Glow_Tex_Strength);
            }
        }

        #region REFRESH BLOCK IN CHOOSE MENU WITH BUTTON
        /// <summary>
        /// Charges the refresh cost, or nothing in the tutorial, then replaces both menu blocks
        /// without the respawn sound.
        /// </summary>
        public void ChangeBlockInChooseMenuBtn()
        {
            AudioPlayer.Instance.PlaySound_UndoRefreshBtn();

            if (TutorialStart || GameValues.Credits >= decreaseCreditsValues.RefreshBlockButton)
            {
                DecreaseCredits(decreaseCreditsValues.RefreshBlockButton);
                DestroyChooseMenuBlocks();
                SpawnChooseMenuBlocks(false, true);

                GameSignals.ShuffleDone.Fire();
            }
        }
        #endregion

        #region Credits

        /// <summary>
        /// Static and works through Instance. In the tutorial no credits are taken and the ticker
        /// reports zero; otherwise the cost is taken and the ticker shows cost and new balance.
        /// </summary>
        private static void DecreaseCredits(int value)
        {
            GameManager gm = Instance;

            bool tutorial = gm.TutorialStart;

            if (!gm.TutorialStart)
                GameValues.Decrease_Credits(value);
            else
                value = 0;

            gm._Credits.text = GameValues.Credits.ToString();
            gm.SendTextToTicker(string.Format(tutorial? "Credits - 0 = <b><color=white>{0}</color></b>": "Credits - {1} = <b><color=white>{0}</color></b>", GameValues.Credits, value));
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Returns the given index if every part fits. Otherwise it scans rows then columns at the
        /// same height and returns the first fit. When nothing fits, it logs and returns the last
        /// index tried.
        /// </summary>
        public V3Int CheckAndGetTrueIndex(V3Int futureBlockIndex, Blocks.Block block)
        {
            if (CheckBpForOut(futureBlockIndex, block))
            {
                return futureBlockIndex;
            }

            for (int i = 0; i < FieldArr.GetLength(0); i += 1)
            {
                for (int j = 0; j < FieldArr.GetLength(2); j += 1)
                {
                    futureBlockIndex.x = i;
                    futureBlockIndex.z = j;
                    if (CheckBpForOut(futureBlockIndex, block))
                    {
                        return futureBlockIndex;
                    }
                    else if (i == FieldArr.GetLength(0) - 1 && j == FieldArr.GetLength(2) - 1)
                    {
                        Debug.Log("NOT PLACE FOR BLOCK");
                    }

                }
            }
            
            return futureBlockIndex;
        }

        /// <summary>
        /// True only when every part's index is inside the grid and in a floor column; it does not
        /// check whether cells are occupied.
        /// </summary>
        private bool CheckBpForOut(V3Int ind, Blocks.Block block)
        {
            foreach (var bp in block.blockParts)
            {
                var futureIndex = ind + bp.IndexOffset;

                if (futureIndex.x < 0 || futureIndex.x >= FieldArr.GetLength(0)
                    || futureIndex.y < 0 || futureIndex.y >= FieldArr.GetLength(1)
                    || futureIndex.z < 0 || futureIndex.z >= FieldArr.GetLength(2)
                    || FieldArr[futureIndex.x, futureIndex.y, futureIndex.z] == null)
                {
                    return false;
                }
            }
            return true;
        }

        #region pause

        /// <summary>
        /// Losing app focus or being paused by the OS opens the pause menu unless the game is over;
        /// regaining focus or resuming only logs.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (Instance.GameOverRunning) return;
            if (paused)
            {
                Debug.Log(">>>>>>>>>>>>PAUSED");
                PauseBtn();
            }
            else
            {
                Debug.Log("<<<<<<<<<<<<UNPAUSED");
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (Instance.GameOverRunning) return;
            if (hasFocus)
            {
                Debug.Log(">>>>>>>>>>>>FOCUSED");
            }
            else
            {
                Debug.Log("<<<<<<<<<<<<UNFOCUSED");
                PauseBtn();
            }
        }
        #endregion
    }
}
