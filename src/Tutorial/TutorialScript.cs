/*
 * Runs the in-game tutorial for both game modes from one component. In classic mode,
 * SequencesOfTutorialSlides steps through a fixed chain of ShowSlideN methods. Each of those calls
 * ResetElements first and then enables only its own highlights, texts and controls. Between slides
 * the chain waits on flags that the GameSignals subscriptions in Start raise. In challenge mode,
 * ChallengeTutorialUpdate polls the current ChallengeTutorialSteps value and runs init-once
 * animation routines; once CheckButtons accepts a control button press, an End method slides the
 * card out and MoveNextChallengeStep advances. The classic step routines (YourGoal to
 * TutorialReward) follow the same init, poll and end pattern, and both modes share the slide
 * tweens, dot lights, press state and the setup in LaunchTutorial.
 */
namespace Tutorial {

    using Blocks;
    using DG.Tweening;
    using GameControl;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UI;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Advertisements;
    using UnityEngine.Analytics;
    using UnityEngine.Assertions;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.Experimental.Rendering;
    using UnityEngine.Rendering;
    using UnityEngine.SceneManagement;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using UnityEngine.UI.Extensions;
    using Utility;

    /// <summary>
    /// Scene component whose serialized fields are grouped in foldouts per tutorial step. Most of
    /// the referenced objects are used without null checks by the methods that read them, so every
    /// slot used by a reachable slide must be filled in the scene.
    /// </summary>
    public class TutorialScript : MonoBehaviour {

        #region ENUM
        /// <summary>
        /// The values are fixed because UiControlButtonClick casts an int coming from the UI into
        /// this enum. A button passing 0 gives Left and 2 gives Right. NotYet (-1) means no press
        /// is pending.
        /// </summary>
        private enum SwipeEnum {
            Left, Right = 2, NotYet = -1
        }
        #endregion

        //TUTORIAL TYPE FIELDS
        [Utility.Attributes.FoldOutStart("#0 Basic Fields", 5, 0)]
        [SerializeField]
        private bool _calledByUi;
        [SerializeField]
        private Vector3 _cameraAngleOnClassicStartVector3;
        [SerializeField]
        private Vector3 _cameraAngleOnChallengeStartVector3;
        [SerializeField]
        private Vector3 _cameraLocalPositionOnChallengeStartVector3;
        /// <summary>
        /// Current classic step. Cast to int, it indexes _slidesArray, so that list must follow the
        /// ClassicTutorialSteps order. MoveNextClassicStep moves it one step forward or back.
        /// </summary>
        [SerializeField]
        private ClassicTutorialSteps _currentClassicTutorialStep;
        /// <summary>
        /// Read only by SwitchChallengeDotLight, where its int value is subtracted from the dot
        /// count to limit how many dots are dimmed.
        /// </summary>
        [SerializeField]
        private ClassicTutorialSteps _startSlideClassicTutorialStep;
        /// <summary>
        /// Upper bound checked by MoveNextClassicStep: a step past this value still changes, but no
        /// dots are switched for it.
        /// </summary>
        [SerializeField]
        private ClassicTutorialSteps _finalSlideClassicTutorialStep;
        [SerializeField]
        private GameObject _mainCameraPivotGameObject;
        [SerializeField]
        private GameObject _tutorialCanvasGameObject;
        [SerializeField]
        private GameObject _tutorialBlockParentGameObject;
        [SerializeField]
        private GameObject _pointerHandGameObject;
        /// <summary>
        /// LaunchTutorial deactivates every entry and then re-activates element 2 as the start-game
        /// button, made non-interactable. The array therefore needs at least three entries, and
        /// element 2 needs a Button component.
        /// </summary>
        [SerializeField]
        private GameObject[] _needToBeDisabledGameObjectsArray;
        [SerializeField]
        private Animator _pointerHandAnimator;
        /// <summary>
        /// Seconds between the pointer hand reaching a path point and the demo shape reacting. The
        /// CheckActions methods apply it through CustomInvoke while the hand click animation plays
        /// at once.
        /// </summary>
        [SerializeField]
        private float _callMethodAfterClickDelay;
        [SerializeField]
        private List<GameObject> _disableOnTutorialPlay;

        [Header("Light Dots")]
        [SerializeField]
        private GameObject _lighersParentGameObject;
        /// <summary>
        /// Progress dots. SwitchDotLight lights the first N of them, and SwitchChallengeDotLight
        /// lights a single one; both work by enabling or disabling each entry's Image.
        /// </summary>
        [SerializeField]
        private List<LightersClass> _lighersClassesList;

        [Space]
        [SerializeField]
        private Camera _canvasCamera;
        [SerializeField]
        private Button _dropButton;
        [SerializeField]
        private Button _respawnButton;
        [HideInInspector]
        [SerializeField]
        private ChangeBlockButton _shuffleButton;
        [SerializeField]
        private Button _undoButton;
        [SerializeField]
        private RaycastMask _rkRaycastMask;
        [SerializeField]
        private UndoButton _undoButtonScript;
        [SerializeField]
        private RectTransform _tutorialUiParent;
        [SerializeField]
        private Button _tutorialPlayButton;
        /// <summary>
        /// Seconds ChallengeTutorialUpdate waits at the end of every tick, so it sets how often
        /// challenge button presses are polled.
        /// </summary>
        [SerializeField]
        private float _updateInterval;
        //BUTTON SLIDE CONTROLS
        [SerializeField]
        private RectTransform _tutorialSkipButton;
        /// <summary>
        /// LaunchTutorial gives the skip button one of these two anchored positions depending on
        /// the mode.
        /// </summary>
        [SerializeField]
        private Vector2 _tutorialSkipButtonClassicPositionVector2;
        [SerializeField]
        private Vector2 _tutorialSkipButtonChallengePositionVector2;
        //CHALLENGE TUTORIAL FIELDS
        [SerializeField]
        private GameObject _challengeMenu;
        [SerializeField]
        private GameObject _pointerArrowPrefabLeft;
        [SerializeField]
        private GameObject _pointerArrowPrefabRight;
        [SerializeField]
        private GameObject _challengeBtnPlay;
        /// <summary>
        /// Gap between the two activation passes made by OnOffButtons.
        /// </summary>
        [SerializeField]
        private float _delayBetweenBtnInstantiate;
        [SerializeField]
        private Transform _leftArrowPos;
        [SerializeField]
        private Transform _rightArrowPos;
        /// <summary>
        /// GetLastSlideBackBtnParent picks one of these four from the exact camera aspect. Only the
        /// localPosition of the chosen transform is copied to the back button.
        /// </summary>
        [SerializeField]
        private Transform _parentForBackBtnInLastSlide9ON16;
        [SerializeField]
        private Transform _parentForBackBtnInLastSlide3ON4;
        [SerializeField]
        private Transform _parentForBackBtnInLastSlide3ON2;
        [SerializeField]
        private Transform _parentForBackBtnInLastSlideDefault;
        /// <summary>
        /// Local position of the right control button, recorded on every challenge rules tick.
        /// DestroyArrows restores the y of both control buttons from it.
        /// </summary>
        private Vector3 _uiControlButtonsStartPos;

        //CLASSIC TUTORIAL //SLIDE 1 FIELDS
        [SerializeField]
        private GameObject _parentBlackBG;
        [FormerlySerializedAs("_slide2Lighting")]
        [SerializeField]
        private GameObject _middleLightingMask;
        [FormerlySerializedAs("_slide3Lighting")]
        [SerializeField]
        private GameObject _gameboardHighlight;
        [FormerlySerializedAs("_slide4Lighting")]
        [SerializeField]
        private GameObject _blockTopHighlight;
        [FormerlySerializedAs("_slide5Lighting")]
        [SerializeField]
        private GameObject _chooseBlockMask;
        [SerializeField]
        private GameObject _dropLightingMask;
        [SerializeField]
        private GameObject _slide4Lighting1;
        [FormerlySerializedAs("_slide6Lighting")]
        [SerializeField]
        private GameObject _centralAreaHighlight;
        [SerializeField]
        private GameObject _slide6DropBtnLighting;
        [SerializeField]
        private GameObject _redCircleLighting;
        /// <summary>
        /// Material put on the drop button and slider images while those controls are masked.
        /// Passing null instead restores their default material.
        /// </summary>
        [SerializeField]
        private Material _inverseMaskObject;

        /// <summary>
        /// Extra wait added to every ChallengeModeRulesFirst tick before the slide parent is shown
        /// again.
        /// </summary>
        [SerializeField]
        private float _delayBetweenSlideParentInstantiate;
        [SerializeField]
        private GameObject popUpsObject;

        /// <summary>
        /// UI marker that RepositionBlockHighlight moves over the current block on every frame.
        /// </summary>
        [Header("Block highlighting")]
        [SerializeField]
        private RectTransform _blockHighlight;
        [SerializeField]
        [HideInInspector]
        private GameObject _blockHighlightGO;
        [SerializeField]
        [HideInInspector]
        private Canvas _blockHighlightCanvas;
        [SerializeField]
        [HideInInspector]
        private RectTransform _blockHightlightCanvasRT;

        /// <summary>
        /// Added in the highlight canvas's local units after the block is projected. The default
        /// (0, -100) puts the marker 100 local units lower on y than the block's projected point.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private Vector2 _blockHightlightOffset = new Vector2(0, -100f);

        /// <summary>
        /// Seconds between activating successive goal blocks in BlocksAppears.
        /// </summary>
        [Utility.Attributes.FoldOutStart("#1 YourGoal Fields", 5, 0)]
        [SerializeField]
        private float _blockAppearInterval;
        [SerializeField]
        private GameObject _yourGoalPrefabsParent;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private List<Transform> _blocksTransformList;

        [Utility.Attributes.FoldOutStart("#2 GameControls Fields", 5, 0)]
        [SerializeField]
        private GameObject _gameControlsPrefabsParent;
        [SerializeField]
        private GameObject _gameControlsShapePrefabGameObject;
        [SerializeField]
        private GameObject _gameControlsGhostShapePrefabGameObject;
        /// <summary>
        /// Waypoints of the pointer hand in the game controls demo, visited in array order. The
        /// flags on each point decide what the demo shape does when the hand arrives.
        /// </summary>
        [SerializeField]
        private GameControlsPathPointClass[] _gameControlsPathTransformArray;
        /// <summary>
        /// Passed together with SetSpeedBased, so DOTween treats it as a speed in units per second,
        /// not a duration. The right decision and scoring pointer values work the same way.
        /// </summary>
        [SerializeField]
        private float _gameControlsPointerToolDuration;
        /// <summary>
        /// Pause before GameControlsVisualPointerToolPath replays the whole path.
        /// </summary>
        [SerializeField]
        private float _gameControlsSequenceStartDelay;
        [SerializeField]
        private AnimationCurve _gameControlsPointerToolCurve;
        [SerializeField]
        private Vector3 _gameControlsShapeStartAngles;
        [SerializeField]
        private Vector3 _gameControlsShapeStartVector3;
        [SerializeField]
        private Vector3 _gameControlsGhostShapeStartAngles;
        [SerializeField]
        private Vector3 _gameControlsGhostShapeStartVector3;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private Vector3 _gameControlsShapeDroppedPos;

        [Utility.Attributes.FoldOutStart("#3 RightDecision Fields", 5, 0)]
        [SerializeField]
        private GameObject _rightDecisionPrefabsParent;
        [SerializeField]
        private GameObject _rightDecisionShapePrefabGameObject;
        [SerializeField]
        private GameObject _rightDecisionFieldGameObject;
        /// <summary>
        /// Objects that are moved under their TargetTransform for each right decision loop and put
        /// back under the prefabs parent when the step ends.
        /// </summary>
        [SerializeField]
        private PlaceOnLoopStart[] _placeOnLoopObject;
        [SerializeField]
        private RightDecisionPathPointClass[] _rightDecisionPathTransformArray;
        [SerializeField]
        private float _rightDecisionPointerToolDuration;
        [SerializeField]
        private float _rightDecisionSequenceStartDelay;
        [SerializeField]
        private AnimationCurve _rightDecisionPointerToolCurve;
        [SerializeField]
        private Vector3 _rightDecisionShapeStartVector3;
        [SerializeField]
        private Vector3 _rightOnFieldShapeAppearPos;
        /// <summary>
        /// Offset added to the right decision shape each time a MoveAfter point is reached. Offsets
        /// accumulate until the next loop's OnStart puts the shape back at its start position.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private Vector3 _rightDecisionShapeMoveBy = new Vector3(15f, 0f, 0f);

        [Utility.Attributes.FoldOutStart("#4 ScoringSteps Fields", 5, 0)]
        [SerializeField]
        private GameObject _scoringStepsPrefabsParent;
        [SerializeField]
        private GameObject _scoringShapePrefabGameObject;
        [SerializeField]
        private ScoringPathPointClass[] _scoringPathTransformArray;
        [SerializeField]
        private float _scoringPointerToolDuration;
        [SerializeField]
        private float _scoringSequenceStartDelay;
        [SerializeField]
        private AnimationCurve _scoringPointerToolCurve;
        [SerializeField]
        private Vector3 _scoringShapeStartVector3;
        [SerializeField]
        private Vector3 _scoringShapeAppearPos;

        [SerializeField]
        private GameObject _linesParentGameObject;
        [SerializeField]
        private GameObject _bottomLineGameObject;
        [SerializeField]
        private GameObject _upperLineGameObject;
        [SerializeField]
        private Vector3 _upperLineStartVector3;
        [SerializeField]
        private Vector3 _upperLineMoveVector3;
        /// <summary>
        /// Same accumulation rule as _rightDecisionShapeMoveBy, applied to the scoring demo shape.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private Vector3 _scoringShapeMoveBy = new Vector3(15f, 0f, 0f);

        [Utility.Attributes.FoldOutStart("#5 GameOverFields", 5, 0)]
        [SerializeField]
        private GameObject _gameOverPrefabsParent;
        [SerializeField]
        private GameObject _gameOverShapesParentGameObject;
        /// <summary>
        /// Shapes shown one after another by GameOverShapeAppear. The last entry triggers the
        /// background flash in GameOverCoroutine.
        /// </summary>
        [SerializeField]
        private List<GameOverShapeClass> _gameOverShapeClassList;
        [SerializeField]
        private float _gameOverOnCompleteWaitTime;
        [SerializeField]
        private GameObject[] _activateOnCompleteGameObject;
        [SerializeField]
        private Image BackGroundImage;
        /// <summary>
        /// Target alpha values for BackGroundImage: BgInValue when the last game over shape
        /// finishes, and BgOutValue after the flash wait and when the step ends.
        /// </summary>
        [SerializeField]
        private float BgInValue;
        [SerializeField]
        private float BgOutValue;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private float BgDuration;
        [Utility.Attributes.FoldOutStart("#6 Classic Controls Highlight", 5, 0)]
        [SerializeField]
        private Transform _uiClassicBottomUiTransform;
        [SerializeField]
        private Transform _uiClassicTopUiTransform;
        [SerializeField]
        private Transform _uiClassicHighlightBlackoutCurtainTransform;
        [SerializeField]
        private Transform _uiClassicHighlightBlackoutCurtainParent;
        [SerializeField]
        private Transform _uiClassicHighlightTargetParent;
        [SerializeField]
        private List<ClassicControlsHighlTargetsWithText> _uiClassicHighlightTargetsList;
        [SerializeField]
        private float _uiClassicHighlightOnStepWaitTime;
        /// <summary>
        /// Added to a target's sibling index when the blackout curtain is placed; see
        /// ClassicControlsHighlightingCoroutine.
        /// </summary>
        [SerializeField]
        private int _uiClassicHighlightSiblingOffset;
        /// <summary>
        /// Sibling indices recorded in ClassicControlsHighlightingAnimInit and restored in its End
        /// method. They only hold meaningful values between those two calls.
        /// </summary>
        [HideInInspector]
        private int _uiClassicBottomUiOriginalSibling;
        [HideInInspector]
        private int _uiClassicHighlightBlackoutOriginalSibling;
        [SerializeField]
        private Image _uiClassicHighlightBlackoutCurtainImage;
        [SerializeField]
        private float _uiClassicHighlightCurtainInitFade;
        [SerializeField]
        private float _uiClassicHighlightCurtainEndFade;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]

        private float _uiClassicHighlightCurtainFadeDuration;
        [Utility.Attributes.FoldOutStart("#7 FinalTips fields", 5, 0)]
        [SerializeField]
        private GameObject _rewardText;
        /// <summary>
        /// Height added to the final tips slide on the unrewarded run. The completion callback in
        /// FinalTipsInit subtracts it again.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private int _finalTipsTextExtraHeight;
        [Utility.Attributes.FoldOutStart("#8 Reward fields", 5, 0)]
        [SerializeField]
        private int _tutorialReward;
        [SerializeField]
        private GameObject _rewardPopUpGameObject;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _blueCurtainGameObject;

        [Utility.Attributes.FoldOutStart("#Slides Fields", 5, 0)]
        [SerializeField]
        private float _slideAppearDuration;
        /// <summary>
        /// Used with SetSpeedBased in AppearFrom and DisappearTo. Slides therefore travel at this
        /// many anchored units per second, and longer trips take longer.
        /// </summary>
        [SerializeField]
        private float _slideMoveSpeed;
        [SerializeField]
        private Vector3 _slideAppearScale;
        [SerializeField]
        private Vector3 _slideDisappearScale;
        /// <summary>
        /// Fractions of the slide parent width used as slide travel distances. Which one is used
        /// depends on whether the last accepted press was Right.
        /// </summary>
        [SerializeField]
        private float _slideAppearPositionMultiplier;
        [SerializeField]
        private float _slideDisappearPositionMultiplier;
        [SerializeField]
        private RectTransform _slideParentRectTransform;
        /// <summary>
        /// Divisor applied to the travel distance; AppearFrom has a worked example.
        /// </summary>
        [SerializeField]
        private float _slideParentWidthSceenPartValue;
        [SerializeField]
        private AnimationCurve _slideAppearAnimationCurve;
        [SerializeField]
        private AnimationCurve _slideDisappearAnimationCurve;
        [SerializeField]
        private List<SlidesClass> _slidesArray;
        /// <summary>
        /// Indexed by a slide's DestinationEnum value, so entries must follow the order Top,
        /// TopMiddle, Middle, Bottom.
        /// </summary>
        [SerializeField]
        private Transform[] _slideParentDestinationTransformsArray;
        /// <summary>
        /// Scratch value that AppearFrom and DisappearTo overwrite with the slide's position before
        /// each tween.
        /// </summary>
        [SerializeField]
        private Vector2 _lastSlideOriginalPosition;
        /// <summary>
        /// X position given back to a slide after it has slid out, so the next AppearFrom starts
        /// from this x.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private float _defaultSlideOriginalPositionX;

        /// <summary>
        /// The two values of _thisResultSwipeEnum that CheckButtons accepts. The backward one also
        /// makes the MoveNext methods decrement the step.
        /// </summary>
        [Utility.Attributes.FoldOutStart("#Swipe Tool Fields", 5, 0)]
        [SerializeField]
        private SwipeEnum _expectedSwipeForwardReturnState;
        [SerializeField]
        private SwipeEnum _expectedSwipeBackwardReturnState;
        /// <summary>
        /// Last accepted press, kept after CheckButtons clears the pending one. It decides the step
        /// direction and the direction of slide travel.
        /// </summary>
        [SerializeField]
        private SwipeEnum _lastResultSwipeEnum;
        /// <summary>
        /// Pending press. UiControlButtonClick writes it after _moveActionDelay, and CheckButtons
        /// and the MoveNext methods set it back to NotYet.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private SwipeEnum _thisResultSwipeEnum;
        //BUTTON SLIDE CONTROLS
        [Utility.Attributes.FoldOutStart("#ButtonSlideControls", 5, 0)]
        [SerializeField]

        private Button _uiControlLeftButton;
        [SerializeField]
        private Button _uiControlRightButton;
        /// <summary>
        /// Delay before a control button press becomes pending. The buttons become interactable
        /// again twice the slide appear duration after that.
        /// </summary>
        [Utility.Attributes.FoldOutEnd]
        //BUTTON SLIDE CONTROLS
        [SerializeField]
        private float _moveActionDelay;

        [Utility.Attributes.FoldOutStart("#Challenge Tutorial Fields", 5, 0)]
        [SerializeField]
        private ChallengeTutorialSteps _currentChallengeTutorialStep;
        /// <summary>
        /// Highest challenge step for which MoveNextChallengeStep still lights a dot.
        /// </summary>
        [SerializeField]
        private ChallengeTutorialSteps _finalChallengeTutorialSlide;
        [SerializeField]
        private List<SlidesClass> _challengeSlidesArray;
        [SerializeField]
        private List<GameObject> _challengeNeedToDisableList;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _challengeFloorGameObject;

        [Utility.Attributes.FoldOutStart("#Challenge Rules", 5, 0)]
        //CHALLENGE TUTORIAL FIELDS
        [SerializeField]
        private GameObject _challengeRulesPrefabsParent;
        [SerializeField]
        private GameObject _challengeRulesParentGameObject;
        /// <summary>
        /// ChallengeRulesShapeAppear indexes this by challenge step minus one, so entry 0 belongs
        /// to ChallengeModeRulesFirst.
        /// </summary>
        [SerializeField]
        private ChallengeRulesShapeClass[] _challengeRulesShapeClassArray;
        [SerializeField]
        private float _challengeRulesStepWaitTime;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private float _challengeRulesOnCompleteWaitTime;

        [Utility.Attributes.FoldOutStart("#Controls Highlight", 5, 0)]
        [SerializeField]
        private Transform _uiHighlightTopUiTransform;
        [SerializeField]
        private Transform _uiHighlightTutorialCanvasTransform;
        [SerializeField]
        private Transform _uiHighlightBlackoutCurtainTransform;
        [SerializeField]
        private Transform _uiHighlightBlackoutCurtainParent;
        [SerializeField]
        private Transform _uiHighlightTargetParent;
        [SerializeField]
        private List<ControlsHighlTargetsWithText> _uiHighlightTargetsList;
        [SerializeField]
        private float _uiHighlightOnStepWaitTime;
        /// <summary>
        /// Used twice: for placing the top UI in ControlsHighlightingAnimInit and for placing the
        /// curtain in ControlsHighlightingCoroutine.
        /// </summary>
        [SerializeField]
        private int _uiHighlightSiblingOffset;
        [HideInInspector]
        private int _uiHighlightTopUiOriginalSibling;
        [HideInInspector]
        private int _uiHighlightBlackoutOriginalSibling;
        [SerializeField]
        private Image _uiHighlightBlackoutCurtainImage;
        [SerializeField]
        private Image _uiHighlightProgressBarImage;
        /// <summary>
        /// Fill amounts for the progress bar tween. The in value applies while the controls
        /// highlight runs; the out value applies at launch and when the highlight ends.
        /// </summary>
        [SerializeField]
        private float _uiHighlightProgressBarInProgress;
        [SerializeField]
        private float _uiHighlightProgressBarOutProgress;
        [SerializeField]
        private float _uiHighlightCurtainInitFade;
        [SerializeField]
        private float _uiHighlightCurtainEndFade;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private float _uiHighlightCurtainFadeDuration;

        /// <summary>
        /// Index of the next game over shape to show; UnspawnAllShapes resets it to 0.
        /// </summary>
        private int _currentShapeIndex;
        private GameManager _gmi;
        private bool _yourGoalInitDone;
        private bool _uiClassicHighlightInitDone;
        private Coroutine _uiClassicHighlightRoutine;
        private bool _gameControlsInitDone;
        private bool _rightDecisionInitDone;
        private bool _scoringInitDone;
        private bool _gameOverInitDone;
        /// <summary>
        /// True while a classic or challenge step is running its animation. End methods clear it
        /// before the slide leaves, and MoveNext methods set it again. Loops and delayed callbacks
        /// check it, so they stop once a step ends.
        /// </summary>
        private bool _isCurrentStepInProgress;
        /// <summary>
        /// The single pointer path sequence of the active classic demo. Each PointerToolPath call
        /// replaces it, and the End methods kill it.
        /// </summary>
        private Sequence _animationSequence;
        private bool _finalTipsInitDone;
        private bool _rewardInitDone;
        /// <summary>
        /// Background reload of the active scene started by LoadLevel. Activation stays on hold
        /// until a Stop method allows it.
        /// </summary>
        private AsyncOperation _loadedLevelAsyncOperation;
        private bool _challengeRulesInitDone;
        private Coroutine _challengeRulesRoutine;
        private bool _uiHighlightInitDone;
        private Coroutine _uiHighlightRoutine;

        /// <summary>
        /// Caches GameManager.Instance on first access and reuses it afterwards.
        /// </summary>
        protected GameManager GMI {
            get {
                if (_gmi == null) {
                    _gmi = GameManager.Instance;
                }

                return _gmi;
            }
        }

        /// <summary>
        /// Indexed by a BlockTypeForTutorial value cast to int, so the list order must match that
        /// enum. An index past the end throws.
        /// </summary>
        [Header("CLASSIC MODE")]
        [SerializeField]
        private List<Block> blockPrefabsForTutorial;

        [Utility.Attributes.FoldOutStart("Selection buttons", 5, 0)]
        [SerializeField]
        private GameObject _firstBlockInChooseWindow;
        [SerializeField]
        private Button _firstBlockButton;
        [SerializeField]
        private GameObject _secondBlockInChooseWindow;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private Button _secondBlockButton;

        [Utility.Attributes.FoldOutStart("Banners", 5, 0)]
        [SerializeField]
        private GameObject _bottomBannerText;
        [SerializeField]
        private GameObject _middleBannerText;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _topBannerText;

        [Utility.Attributes.FoldOutStart("#1 Choosing blocks", 5, 0)]
        [SerializeField]
        private GameObject _pointerArrowCB;
        [SerializeField]
        private BlockTypeForTutorial _firstBlockTypeCB;
        [SerializeField]
        private BlockTypeForTutorial _secondBlockTypeCB;
        [SerializeField]
        private GameObject _bottomTextCB;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _middleTextCB;

        [Utility.Attributes.FoldOutStart("#2 Rotate blocks", 5, 0)]
        [SerializeField]
        private GameObject _pointerArrowRB;
        [SerializeField]
        private GameObject _bottomTextRB;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _topTextRB;

        [Utility.Attributes.FoldOutStart("#3 Move blocks", 5, 0)]
        [SerializeField]
        private GameObject _topTextMB;
        /// <summary>
        /// Field cell the block must reach on slide 3. CheckIfPosEquals compares only x and z.
        /// </summary>
        [SerializeField]
        private V3Int _targetPosSlide3;
        [SerializeField]
        private GameObject _textHintMove;
        [SerializeField]
        private GameObject _textHintDrop;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]

        private GameObject _shadowBlockFor3SlidePointer;

        [Utility.Attributes.FoldOutStart("#4 Drop blocks", 5, 0)]
        [SerializeField]
        private GameObject _bottomTextDB;
        [SerializeField]
        private GameObject _pointerArrowDB;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _blockHole;

        [Utility.Attributes.FoldOutStart("5# Fit & Rotate", 5, 0)]
        [SerializeField]
        private GameObject _middleTextComplete;
        [SerializeField]
        private GameObject _pointerArrowComplete;
        [SerializeField]
        private BlockTypeForTutorial _firstBlockTypeCOMPLETE;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]

        private BlockTypeForTutorial _secondBlockTypeCOMPLETE;

        [Utility.Attributes.FoldOutStart("#6 Drop block", 5, 0)]
        [SerializeField]
        private GameObject _topTextHINT;
        [SerializeField]
        private GameObject _bottomTextHintDrop;
        /// <summary>
        /// Target cell for slide 6; BlockInNeededPosition compares it on x and z.
        /// </summary>
        [SerializeField]
        private V3Int _targetPositionOfShadowBlockPointerOneMore;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _shadowBlockFor6SlidePointer;

        //SLIDE 8
        [Utility.Attributes.FoldOutStart("#8 Advanced moves", 5, 0)]
        [SerializeField]
        private BlockTypeForTutorial _firstBlockForSlide8;
        [SerializeField]
        private BlockTypeForTutorial _secondBlockForSlide8;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _middleTextAdvMoves;

        //SLIDE 9
        [Utility.Attributes.FoldOutStart("#9 Camera dragging", 5, 0)]
        [SerializeField]
        private GameObject _dottedLineRoot;
        [SerializeField]
        private GameObject _topTextDragging;
        /// <summary>
        /// Euler angles for the camera pivot's local rotation; the slide 9 swipe rotates towards
        /// them.
        /// </summary>
        [SerializeField]
        private Vector3 _cameraDraggingDestination = new Vector3(15, -70, 0);
        /// <summary>
        /// Rotation limit in degrees per second while the finger moves in an accepted direction.
        /// </summary>
        [SerializeField]
        private float _dragTranslationSpeed = 1f;
        /// <summary>
        /// Angle in degrees from the destination within which the slide 9 swipe counts as done.
        /// </summary>
        [SerializeField]
        [Utility.Attributes.FoldOutEnd]
        private float _angleTolerance = 10f;

        // SLIDE 11
        [Utility.Attributes.FoldOutStart("#11 Fit T shape", 5, 0)]
        [SerializeField]
        private V3Int _targetPosSlide11;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]

        private GameObject[] _slide11Objects;

        // SLIDE 12
        [Utility.Attributes.FoldOutStart("#12 Drop T shape", 5, 0)]
        [SerializeField]
        [Utility.Attributes.FoldOutEnd]

        private GameObject[] _slide12Objects;

        // SLIDE 13
        [Utility.Attributes.FoldOutStart("#13 Fill empty spaces", 5, 0)]
        [SerializeField]
        private BlockTypeForTutorial _firstBlockForSlide13 = BlockTypeForTutorial.Square4;
        [SerializeField]
        private BlockTypeForTutorial _secondBlockForSlide13 = BlockTypeForTutorial.L_Shape_H4;
        /// <summary>
        /// Spawn cell given to choose menu button 0 on slide 13.
        /// </summary>
        [SerializeField]
        private V3Int _pinkSquareSpawnPosition;
        [SerializeField]
        [Utility.Attributes.FoldOutEnd]
        private GameObject _textFillEmptySpaces;

        // SLIDE 14
        [Utility.Attributes.FoldOutStart("#14 Fill EmS - Place block", 5, 0)]
        [SerializeField]
        private GameObject _shadowBlockFor14Slide;
        [SerializeField]
        private GameObject[] _slide14Objects;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private V3Int _targetPosSlide14 = new V3Int(3, 0, 1);

        // SLIDE 15
        [Utility.Attributes.FoldOutStart("#15 Fill EmS - Drop phase", 5, 0)]
        [SerializeField]
        [Utility.Attributes.FoldOutEnd]
        private GameObject[] _slide15Objects;

        // SLIDE 16
        [Utility.Attributes.FoldOutStart("#16 Placement adjustments", 5, 0)]
        [SerializeField]
        private GameObject[] _slide16Objects;

        // SLIDE 17
        [Utility.Attributes.FoldOutStart("#17 Tools (Undo)", 5, 0)]
        [SerializeField]
        [Utility.Attributes.FoldOutEnd]
        private GameObject[] _slide17Objects;

        // SLIDE 18
        [Utility.Attributes.FoldOutStart("#18 Tools (Shuffle)", 5, 0)]
        [SerializeField]
        private BlockTypeForTutorial _firstBlockTypeFinishedSlide;
        [SerializeField]
        private BlockTypeForTutorial _secondBlockTypeFinishedSlide;
        [SerializeField]
        private GameObject[] _slide18Objects;
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]
        private GameObject _blueOutCurtains;

        [Utility.Attributes.FoldOutStart("#19 Last slide", 5, 0)]
        //SLIDE 19
        [Utility.Attributes.FoldOutEnd]
        [SerializeField]

        private GameObject[] _lastSlideObjects;


        //BOTTOM SLIDE IMAGE
        [SerializeField, HideInInspector]
        private Image _bottomBannerImage;

        /// <summary>
        /// Arrow instances created for the last challenge slide; DestroyArrows destroys them.
        /// </summary>
        private List<GameObject> _pointerArrowListGO = new List<GameObject>();

        /// <summary>
        /// True when no drag is in progress, so the next touch sample only records a starting
        /// point.
        /// </summary>
        private bool _releasedDrag = true;
        /// <summary>
        /// Set on every ChallengeModeUi tick. DestroyArrows does nothing unless it is set, and
        /// clears it.
        /// </summary>
        private bool _isLastSlideActive = false;
        /// <summary>
        /// Limits ActionInLastSlideInChallengeTutorial to one spawn per visit of the last slide.
        /// The rules steps clear it again.
        /// </summary>
        private bool _lastSlideArrowsSpawned = false;
        private bool _blockPlaced;
        private bool _blockSpawned;
        private bool _positionEqual;
        /// <summary>
        /// Counts RotatedBlockYNeg signals. It is reset to 0 at the points in the slide chain that
        /// wait for rotation.
        /// </summary>
        private int _numberOfRotations;
        /// <summary>
        /// Gate for ControlSwiping: it can raise _playerSwiped only while this is set.
        /// </summary>
        private bool _checkPlayerSwiped;
        private bool _playerSwiped;
        private bool _frontMoved;
        private bool _undoDone;
        private bool _shuffleDone;
        /// <summary>
        /// Reusable waits built once in Start over the signal flags. After each wait the slide
        /// coroutine clears the matching flag, so the same wait object works again later.
        /// </summary>
        private WaitUntil _untilBlockSpawned;
        private WaitUntil _untilBlockPlaced;
        private WaitUntil _untilPositionEquals;
        private WaitUntil _untilRotatedOnce;
        private Camera _mainCam;
        private Coroutine _controlledSwiping;
        private Coroutine _positionCheck;

        [Header("Slider")]
        [SerializeField]
        Animator sliderHandleFlashingAnimation;
        [SerializeField]
        GameObject sliderParent;

        /// <summary>
        /// Last sampled touch position, used to work out the drag delta from one frame to the next.
        /// </summary>
        private float _previousX;
        private float _previousY;
        /// <summary>
        /// Local rotation of the camera pivot, captured in LaunchTutorial before the mode angles
        /// are applied. Swiping backward rotates towards it.
        /// </summary>
        private Quaternion _initialRotation;

        /// <summary>
        /// True only for an even, non-zero rotation count: 2 and 4 give true, while 0, 1 and 3 give
        /// false.
        /// </summary>
        private bool BlockInRotation {

            get {
                return _numberOfRotations != 0 && _numberOfRotations % 2 == 0;
            }
        }

        /// <summary>
        /// Reads and consumes a pending press through CheckButtons, so each read can change state.
        /// </summary>
        private bool GetSwipe {
            get {
                return CheckButtons();
            }
        }

        //START
        private void Start ( ) {
            // Cached for the per-frame projections in RepositionBlockHighlight and
            // ScreenToWorldPointer, and for the aspect checks.
            _mainCam = Camera.main;
            // Each game signal only raises a flag or a counter that the slide coroutine reads.
            // AddTo(this) ends each subscription together with this component's GameObject.
            GameSignals.BlockPlaced.Subscribe(x => {
                _blockPlaced = true;
            }
            ).AddTo(this);
            GameSignals.BlockSpawned.Subscribe(x => {
                _blockSpawned = true;
            }
            ).AddTo(this);
            GameSignals.RotatedBlockYNeg.Subscribe(x => {
                _numberOfRotations++;
            }
            ).AddTo(this);
            GameSignals.BlockFrontMove.Subscribe(x => {
                _frontMoved = true;
            }
            ).AddTo(this);
            GameSignals.UndoDone.Subscribe(x => {
                _undoDone = true;
            }
            ).AddTo(this);
            GameSignals.ShuffleDone.Subscribe(x => {
                _shuffleDone = true;
            }
            ).AddTo(this);

            // Every time a block is created, the slider images go back to the mask material, so
            // the slider stays masked until a slide sets null on it.
            GameSignals.BlockAndScaleElementCreating.Subscribe(x => {
                SetMaterialToImageInSlider(sliderParent, _inverseMaskObject);
            }
            ).AddTo(this);

            _untilBlockSpawned = new WaitUntil(( ) => _blockSpawned);
            _untilBlockPlaced = new WaitUntil(( ) => _blockPlaced);
            _untilPositionEquals = new WaitUntil(( ) => _positionEqual);
            _untilRotatedOnce = new WaitUntil(( ) => _numberOfRotations > 0);


            // On the first run in each mode, the started flag is stored before launching, so the
            // tutorial starts on its own only once per mode. Classic mode with the flag already
            // stored falls through to the check below.
            if (GameManager.IsClassicMode) {
                if (!GameValues.ClassicTutorialStarted) {
                    GameValues.SetClassicTutorialStartCompleted( );
                    CallTutorialLaunch( );
                    return;
                }
            }
            else if (!GameValues.ChallengeTutorialStarted) {
                GameValues.SetChallengeTutorialStartCompleted( );
                CallTutorialLaunch( );
                return;
            }

            // _calledByUi is set only by SetCalledByUi. Unless that was called before Start, an
            // already-started tutorial turns its GameObject off here.
            if (!_calledByUi) {
                gameObject.SetActive(false);
                return;
            }
        }

        private void OnEnable ( ) {
            // Each enable starts a new micro coroutine on the UniRx dispatcher. It ends by itself
            // once the loop condition fails.
            MainThreadDispatcher.StartUpdateMicroCoroutine(UpdateCoroutine( ));
        }

        private IEnumerator UpdateCoroutine ( ) {

            while (this.IsActive( )) {

                RepositionBlockHighlight( );
                yield return null;
            }
        }

        private void RepositionBlockHighlight ( ) {

            // Without a current block, the marker keeps its last position.
            Block currentBlock = GMI.currentBlock;

            if (currentBlock != null) {

                // Goes from world to screen through the main camera, then from screen to the
                // highlight canvas's local space through that canvas's own camera. It then adds
                // the offset and turns the point back into world space for the marker.
                Vector3 pos = _mainCam.WorldToScreenPoint(currentBlock.transform.position);
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_blockHightlightCanvasRT, pos, _blockHighlightCanvas.worldCamera, out localPos);
                _blockHighlight.position = _blockHighlightCanvas.transform.TransformPoint(localPos + _blockHightlightOffset);
            }
        }

        public void CallTutorialLaunch ( ) {

            // LaunchTutorial prepares the camera, controls and field before either mode's flow
            // starts, so it has to run first.
            LaunchTutorial( );

            if (!GameManager.IsClassicMode) {

                InstantiateChallengeMenu( );
            }
            else {

                StartCoroutine(SequencesOfTutorialSlides( ));
            }

            // Forces a full garbage collection once setup is done.
            CollectGarbage( );
        }

        /// <summary>
        /// MAIN CONTROL FOR SLIDE ANIMATIONS
        /// </summary>
        /// <returns></returns>
        private IEnumerator SequencesOfTutorialSlides ( ) {

            // Each stage waits on a signal flag, clears it, then shows the next slide. Clearing
            // before the next slide stops a flag left over from this stage from satisfying a later
            // wait on the same flag.
            ShowSlide1( );

            yield return _untilBlockSpawned;
            _blockSpawned = false;
            ShowSlide2( );

            yield return _untilRotatedOnce;
            _numberOfRotations = 0;
            ShowSlide3( );

            yield return _untilPositionEquals;
            _positionEqual = false;
            ShowSlide4( );

            yield return _untilBlockPlaced;
            _blockPlaced = false;
            ShowSlide5( );

            yield return _untilBlockSpawned;
            _blockSpawned = false;
            ShowSlide6( );

            // Slide 6 needs both the target cell on x and z and an even, non-zero rotation count.
            // For example, two rotations on the right cell pass, but one rotation does not.
            yield return new WaitUntil(( ) => (BlockInNeededPosition( ) && BlockInRotation));
            _numberOfRotations = 0;
            ShowSlide7( );

            yield return _untilBlockPlaced;
            _blockPlaced = false;
            ShowSlide8( );

            yield return _untilBlockSpawned;
            _blockSpawned = false;
            ShowSlide9( );

            // _playerSwiped comes from ControlSwiping. Both swipe flags are cleared, so the camera
            // check stops raising it.
            yield return new WaitUntil(( ) => _playerSwiped);
            _checkPlayerSwiped = false;
            _playerSwiped = false;
            ShowSlide10( );

            yield return _untilRotatedOnce;
            _numberOfRotations = 0;
            ShowSlide11( );

            yield return _untilPositionEquals;
            _positionEqual = false;
            ShowSlide12( );

            yield return _untilBlockPlaced;
            _blockPlaced = false;
            ShowSlide13( );

            yield return _untilBlockSpawned;
            _blockSpawned = false;
            // After slide 13 the chain goes straight to ShowSlide15.
            ShowSlide15( );

            yield return _untilBlockPlaced;
            _blockPlaced = false;
            ShowSlide16( );

            // Waits for a front move signal, then half a second, before slide 17.
            yield return new WaitUntil(( ) => _frontMoved);
            _frontMoved = false;

            yield return Wait.HalfSecond;
            ShowSlide17( );

            yield return new WaitUntil(( ) => _undoDone);
            _undoDone = false;

            // Random pause of 0.5 to 1 second before the shuffle slide.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.0f));
            ShowSlide18( );

            yield return new WaitUntil(( ) => _shuffleDone);
            _shuffleDone = false;

            yield return Wait.HalfSecond;
            ShowSlide19( );
        }

        #region COMMON SLIDES METHODS
        /// <summary>
        /// Sets all three banners in one call. A slide that does not call this keeps the top and
        /// bottom banners from the slide before, because ResetElements only hides the middle one.
        /// </summary>
        private void ToggleBanner ( bool top, bool middle, bool bottom ) {
            _bottomBannerText.SetActive(bottom);
            _middleBannerText.SetActive(middle);
            _topBannerText.SetActive(top);
        }

        /// <summary>
        /// Brings the tutorial UI to a neutral state. Highlights, texts, pointers and slide objects
        /// are turned off, the drop button and slider go back to the mask material, and the block
        /// colliders are switched off. Buttons become non-interactable, undo, shuffle and respawn
        /// are disabled, and the slider handle is locked. Every ShowSlide method calls this first,
        /// so any element a slide turns on must also be turned off here.
        /// </summary>
        private void ResetElements ( ) {
            GMI.ArrowOff( );
            ToggleFlashingArrows(false);

            _dottedLineRoot.SetActive(false);
            _pointerArrowCB.SetActive(false);
            _pointerArrowRB.SetActive(false);
            _pointerArrowDB.SetActive(false);
            _middleLightingMask.SetActive(false);
            _gameboardHighlight.SetActive(false);
            _blockTopHighlight.SetActive(false);
            _chooseBlockMask.SetActive(false);
            _centralAreaHighlight.SetActive(false);
            _slide6DropBtnLighting.SetActive(false);
            _slide4Lighting1.SetActive(false);
            _dropLightingMask.SetActive(false);
            _blockHighlightGO.SetActive(false);
            _topTextRB.SetActive(false);
            _topTextMB.SetActive(false);
            _topTextRB.SetActive(false);
            _topTextHINT.SetActive(false);
            _textHintMove.SetActive(false);
            _textHintDrop.SetActive(false);
            _topTextDragging.SetActive(false);
            _middleTextCB.SetActive(false);
            _middleTextComplete.SetActive(false);
            _middleBannerText.SetActive(false);
            _middleTextAdvMoves.SetActive(false);
            _bottomTextCB.SetActive(false);
            _bottomTextRB.SetActive(false);
            _bottomTextDB.SetActive(false);
            _bottomTextHintDrop.SetActive(false);
            _pointerArrowCB.SetActive(false);
            _pointerArrowRB.SetActive(false);
            _pointerArrowDB.SetActive(false);
            _pointerArrowComplete.SetActive(false);
            _shadowBlockFor3SlidePointer.SetActive(false);
            _shadowBlockFor6SlidePointer.SetActive(false);
            _shadowBlockFor14Slide.SetActive(false);
            // Puts the mask material back, so the drop button and slider stay masked until a slide
            // passes null.
            SetMaterialToImage(_dropButton.gameObject, _inverseMaskObject);
            SetMaterialToImageInSlider(sliderParent, _inverseMaskObject);
            _parentBlackBG.SetActive(false);
            _textFillEmptySpaces.SetActive(false);
            _redCircleLighting.SetActive(false);
            ToggleBlockRotation(false);

            _dropButton.interactable = false;
            _firstBlockButton.interactable = false;
            _secondBlockButton.interactable = false;

            _undoButton.gameObject.SetActive(false);
            _undoButton.enabled = false;
            _undoButton.interactable = false;
            _rkRaycastMask.enabled = false;
            _undoButtonScript.enabled = false;
            _shuffleButton.enabled = false;
            _respawnButton.enabled = false;

            ToggleSlideObjects(_slide11Objects, false);
            ToggleSlideObjects(_slide12Objects, false);
            ToggleSlideObjects(_slide14Objects, false);
            ToggleSlideObjects(_slide15Objects, false);
            ToggleSlideObjects(_slide16Objects, false);
            ToggleSlideObjects(_slide17Objects, false);
            ToggleSlideObjects(_slide18Objects, false);
            ToggleSlideObjects(_lastSlideObjects, false);

            // GMI.MoveBlockSlider must exist and have a SliderHandle on its handle; the drop
            // slides enable it again.
            GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>( ).DisableSlider( );
            // Because this runs on every slide, a placement signal that arrived before the current
            // slide cannot end the next wait on _untilBlockPlaced.
            _blockPlaced = false;
            sliderHandleFlashingAnimation.enabled = false;
        }
        #endregion

        #region SLIDES METHODS
        /*--------------------------------------*/
        // Slide1
        /*--------------------------------------*/
        private void ShowSlide1 ( ) {
            // Slide 1: the choose menu is rebuilt with this slide's two block types, and only the
            // first choose button is made interactable.
            ResetElements( );
            GMI.DestroyChooseMenuBlocks( );
            _pointerArrowCB.SetActive(true);
            _tutorialCanvasGameObject.SetActive(true);
            _firstBlockButton.interactable = true;

            ToggleBanner(false, true, true);
            _bottomTextCB.SetActive(true);
            _middleTextCB.SetActive(true);

            // Prefabs are looked up by enum value; a value past the end of the list throws.
            Block blockPrefabFirst = this.blockPrefabsForTutorial[(int)_firstBlockTypeCB];
            Block blockPrefabSecond = this.blockPrefabsForTutorial[(int)_secondBlockTypeCB];

            GMI.SpawnChooseMenuBlocks(false, false, blockPrefabFirst, blockPrefabSecond);

            _parentBlackBG.SetActive(true);
            _chooseBlockMask.SetActive(true);
            // Lights the first dot of the progress row.
            SwitchDotLight(1);
            _bottomBannerImage.SetAlpha(1f);
            Debug.Log("Slide 1");
        }

        /*--------------------------------------*/
        // Slide2
        /*--------------------------------------*/
        private void ShowSlide2 ( ) {
            // Slide 2: the block's colliders are switched on, the block is moved by -2 on y
            // (MoveBlock's default) and turned by RotateBlockToNeedPosition before the rotate
            // prompt appears.
            ResetElements( );
            ToggleBlockRotation(true);
            MoveBlock( );
            RotateBlockToNeedPosition( );
            _pointerArrowRB.SetActive(true);
            ToggleBanner(true, false, true);
            _bottomTextRB.SetActive(true);
            _topTextRB.SetActive(true);
            _parentBlackBG.SetActive(true);
            _middleLightingMask.SetActive(true);
            Debug.Log("Slide 2");
        }

        /*--------------------------------------*/
        // Slide3
        /*--------------------------------------*/
        private void ShowSlide3 ( ) {
            // Slide 3: shows the shadow pointer and the arrows and restarts the watcher for
            // _targetPosSlide3. Any earlier watcher is stopped first, so only one can set
            // _positionEqual.
            ResetElements( );
            _shadowBlockFor3SlidePointer.SetActive(true);
            ToggleBanner(true, false, false);
            _topTextMB.SetActive(true);
            ToggleFlashingArrows(true);

            _positionCheck.Stop(this);
            _positionCheck = StartCoroutine(CheckIfPosEquals(_targetPosSlide3));
            _parentBlackBG.SetActive(true);
            _centralAreaHighlight.SetActive(true);
            Debug.Log("Slide 3");
        }

        /*--------------------------------------*/
        // Slide4
        /*--------------------------------------*/
        private void ShowSlide4 ( ) {
            // Slide 4: the slider and drop button are unmasked and enabled, the marker follows the
            // block, and the watcher is stopped because the block has already reached its cell.
            ResetElements( );
            _pointerArrowDB.SetActive(true);
            ToggleBanner(false, false, true);
            _bottomTextHintDrop.SetActive(true);
            SetMaterialToImageInSlider(sliderParent, null);
            GMI.SliderInStartPosition( );
            GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>( ).EnableSlider( );
            _dropButton.interactable = true;
            _parentBlackBG.SetActive(true);
            _slide4Lighting1.SetActive(true);
            _blockHighlightGO.SetActive(true);
            _positionCheck.Stop(this);
            _bottomBannerImage.SetAlpha(0f);
            Debug.Log("Slide 4");
        }

        /*--------------------------------------*/
        // Slide5
        /*--------------------------------------*/
        private void ShowSlide5 ( ) {
            // Slide 5: a second block pair is offered, and only the second choose button is
            // interactable. Two dots are lit.
            ResetElements( );
            _bottomBannerImage.SetAlpha(0f);
            _pointerArrowComplete.SetActive(true);
            ToggleBanner(false, true, false);
            _middleTextComplete.SetActive(true);
            _secondBlockButton.interactable = true;

            Block blockPrefabFirst = blockPrefabsForTutorial[(int)_firstBlockTypeCOMPLETE];
            Block blockPrefabSecond = blockPrefabsForTutorial[(int)_secondBlockTypeCOMPLETE];

            GMI.SpawnChooseMenuBlocks(false, false, blockPrefabFirst, blockPrefabSecond);

            _parentBlackBG.SetActive(true);
            _chooseBlockMask.SetActive(true);
            SwitchDotLight(2);
            Debug.Log("Slide 5");
        }

        /*--------------------------------------*/
        // Slide6
        /*--------------------------------------*/
        private void ShowSlide6 ( ) {
            // Slide 6: the rotation count is zeroed here, and the wait that follows needs an even,
            // non-zero count.
            ResetElements( );
            _numberOfRotations = 0;
            ToggleBlockRotation(true);
            ToggleFlashingArrows(true);
            MoveBlock( );
            ToggleBanner(true, false, false);
            _topTextHINT.SetActive(true);
            _textHintMove.SetActive(true);
            RotateBlockToNeedPosition( );
            _shadowBlockFor6SlidePointer.SetActive(true);
            _parentBlackBG.SetActive(true);
            _centralAreaHighlight.SetActive(true);
            Debug.Log("Slide 6");
        }

        /*--------------------------------------*/
        // Slide7
        /*--------------------------------------*/
        private void ShowSlide7 ( ) {
            // Slide 7: the drop controls are unmasked and enabled, and the drop button is
            // highlighted.
            ResetElements( );
            SetMaterialToImage(_dropButton.gameObject, null);
            SetMaterialToImageInSlider(sliderParent, null);
            GMI.SliderInStartPosition( );
            GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>( ).EnableSlider( );
            _dropButton.interactable = true;
            _pointerArrowDB.SetActive(true);
            ToggleBanner(true, false, false);
            _topTextHINT.SetActive(true);
            _textHintDrop.SetActive(true);
            _parentBlackBG.SetActive(true);
            _centralAreaHighlight.SetActive(true);
            _slide6DropBtnLighting.SetActive(true);
            Debug.Log("Slide 7");
        }

        /*--------------------------------------*/
        // Slide8
        /*--------------------------------------*/
        private void ShowSlide8 ( ) {
            // Slide 8: a third block pair is offered through the first button, and three dots are
            // lit.
            ResetElements( );
            ToggleBanner(false, true, false);
            SetMaterialToImage(_dropButton.gameObject, _inverseMaskObject);
            SetMaterialToImageInSlider(sliderParent, _inverseMaskObject);
            _middleTextAdvMoves.SetActive(true);
            _pointerArrowCB.SetActive(true);
            _firstBlockButton.interactable = true;

            Block blockPrefabFirst = blockPrefabsForTutorial[(int)_firstBlockForSlide8];
            Block blockPrefabSecond = blockPrefabsForTutorial[(int)_secondBlockForSlide8];
            GMI.SpawnChooseMenuBlocks(false, false, blockPrefabFirst, blockPrefabSecond);

            _parentBlackBG.SetActive(true);
            _chooseBlockMask.SetActive(true);
            Debug.Log("Slide 8");
            SwitchDotLight(3);
        }

        /*--------------------------------------*/
        // Slide9
        /*--------------------------------------*/
        private void ShowSlide9 ( ) {
            // Slide 9: the block is moved by -4 on y, and the camera swipe coroutine starts with
            // the swipe check on. Any earlier swipe coroutine is stopped first.
            ResetElements( );
            ToggleBanner(true, false, false);
            MoveBlock(-4);
            _dottedLineRoot.SetActive(true);
            _parentBlackBG.SetActive(true);
            _middleLightingMask.SetActive(true);
            _topTextDragging.SetActive(true);

            _controlledSwiping.Stop(this);
            _controlledSwiping = StartCoroutine(EnableControlledSwiping( ));
            _checkPlayerSwiped = true;
            Debug.Log("Slide 9");
        }

        /*--------------------------------------*/
        // Slide10
        /*--------------------------------------*/
        private void ShowSlide10 ( ) {
            // Slide 10: swiping stops, so the camera keeps the angle the player reached.
            ResetElements( );
            _controlledSwiping.Stop(this);
            ToggleBlockRotation(true);
            ToggleBanner(true, false, false);
            _topTextRB.SetActive(true);
            _pointerArrowRB.SetActive(true);
            _parentBlackBG.SetActive(true);
            _middleLightingMask.SetActive(true);
            Debug.Log("Slide 10");
        }

        /*--------------------------------------*/
        // Slide11
        /*--------------------------------------*/
        private void ShowSlide11 ( ) {
            // Slide 11: a watcher for _targetPosSlide11 feeds the next wait on _positionEqual.
            ResetElements( );
            ToggleFlashingArrows(true);
            _positionCheck = StartCoroutine(CheckIfPosEquals(_targetPosSlide11));
            Debug.Log("Slide 11");
            ToggleSlideObjects(_slide11Objects, true);
        }

        /*--------------------------------------*/
        // Slide12
        /*--------------------------------------*/
        private void ShowSlide12 ( ) {
            // Slide 12: the watcher is stopped before the reset, then the drop controls are
            // unmasked and enabled.
            _positionCheck.Stop(this);
            ResetElements( );
            ToggleBanner(true, false, false);
            SetMaterialToImageInSlider(sliderParent, null);
            GMI.SliderInStartPosition( );
            GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>( ).EnableSlider( );
            _dropButton.interactable = true;
            SetMaterialToImage(_dropButton.gameObject, null);

            _blockHighlightGO.SetActive(true);

            ToggleSlideObjects(_slide12Objects, true);
            Debug.Log("Slide 12");
        }

        /*--------------------------------------*/
        // Slide13
        /*--------------------------------------*/
        private void ShowSlide13 ( ) {
            // Slide 13: a new block pair is offered, and choose button 0 is given
            // _pinkSquareSpawnPosition as its custom spawn cell.
            ResetElements( );
            ToggleBanner(false, true, false);
            GMI.DestroyChooseMenuBlocks( );
            _firstBlockButton.interactable = true;

            Block blockPrefabFirst = blockPrefabsForTutorial[(int)_firstBlockForSlide13];
            Block blockPrefabSecond = blockPrefabsForTutorial[(int)_secondBlockForSlide13];

            GMI.SpawnChooseMenuBlocks(false, false, blockPrefabFirst, blockPrefabSecond);

            SetCustomSpawnPosition(0, _pinkSquareSpawnPosition);
            _textFillEmptySpaces.SetActive(true);
            _pointerArrowCB.SetActive(true);
            _parentBlackBG.SetActive(true);
            _chooseBlockMask.SetActive(true);
            _redCircleLighting.SetActive(true);
            Debug.Log("Slide 13");
            SwitchDotLight(4);
        }

        /// <summary>
        /// Finds the choose menu button in GMI.SpawnButtons and passes the cell to the
        /// BtnSpawnScript on it or on one of its parents. An index out of range logs an error and
        /// changes nothing; for example, index 2 with two buttons is rejected.
        /// </summary>
        private void SetCustomSpawnPosition ( int index, V3Int customSpawnPosition ) {

            List<GameObject> spawnButtons = GMI.SpawnButtons;

            if (index < 0 || index >= spawnButtons.Count) {
                Debug.LogError("TutorialScript:: SetCustomSpawnPosition() - Unable to retrieve spawn button with index " + index);
                return;
            }

            spawnButtons[index].GetComponentInParent<BtnSpawnScript>().SetCustomSpawnPosition(customSpawnPosition);
        }

        /*--------------------------------------*/
        // Slide15
        /*--------------------------------------*/
        //USER`S DUTY IS TO DROP CURRENT BLOCK
        private void ShowSlide15 ( ) {
            // Slide 15: the drop controls are unmasked and the slider handle animation is enabled.
            // ResetElements turns that animation off again on the next slide.
            ResetElements( );
            ToggleFlashingArrows(false);
            ToggleBanner(false, true, false);

            _positionCheck.Stop(this);

            SetMaterialToImage(_dropButton.gameObject, null);
            SetMaterialToImageInSlider(sliderParent, null);
            sliderHandleFlashingAnimation.enabled = true;
            GMI.SliderInStartPosition( );

            GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>( ).EnableSlider( );

            _dropButton.interactable = true;

            ToggleSlideObjects(_slide15Objects, true);
            Debug.Log("Slide 15");
        }

        /*--------------------------------------*/
        // Slide16
        /*--------------------------------------*/
        //WHEN USER WILL MOVE FIRST BLOCK TO FRONT POS - CLASSIC MODE
        private void ShowSlide16 ( ) {
            // Slide 16: _frontMoved is cleared again, so only a front move made after this slide
            // ends the wait.
            ResetElements( );

            ToggleBanner(false, true, false);
            _frontMoved = false;

            ToggleSlideObjects(_slide16Objects, true);
            Debug.Log("Slide 16");
        }

        /*--------------------------------------*/
        // Slide17
        /*--------------------------------------*/
        //UNDO CLASSIC MODE
        private void ShowSlide17 ( ) {
            // Slide 17: the undo button, its script and the raycast mask are enabled. The choose
            // menu is rebuilt with the final block pair, and five dots are lit.
            ResetElements( );

            ToggleBanner(false, true, true);
            _bottomBannerImage.SetAlpha(1f);
            _gameboardHighlight.SetActive(true);

            _undoButton.enabled = true;
            _undoButton.interactable = true;
            _rkRaycastMask.enabled = true;
            _undoButtonScript.enabled = true;

            GMI.DestroyChooseMenuBlocks( );

            Block blockPrefabFirst = blockPrefabsForTutorial[(int)_firstBlockTypeFinishedSlide];
            Block blockPrefabSecond = blockPrefabsForTutorial[(int)_secondBlockTypeFinishedSlide];

            GMI.SpawnChooseMenuBlocks(false, false, blockPrefabFirst, blockPrefabSecond);
            Debug.Log("Slide 17");
            ToggleSlideObjects(_slide17Objects, true);
            SwitchDotLight(5);
        }

        /*--------------------------------------*/
        // Slide18
        /*--------------------------------------*/
        //SHUFFLE & RESPAWN CLASSIC MODE
        private void ShowSlide18 ( ) {

            // Slide 18: shuffle and respawn are enabled, with the choose menu mask shown.
            ResetElements( );

            ToggleBanner(false, true, true);

            _parentBlackBG.SetActive(true);
            _chooseBlockMask.SetActive(true);
            _shuffleButton.enabled = true;
            _respawnButton.enabled = true;

            ToggleSlideObjects(_slide18Objects, true);

            Debug.Log("Slide 18");
        }

        /*--------------------------------------*/
        // Slide19
        /*--------------------------------------*/
        //END
        private void ShowSlide19 ( ) {
            // Slide 19: shows the last slide's objects and hides the skip button. The slide
            // coroutine ends after this call.
            ResetElements( );
            ToggleBanner(false, true, false);
            _tutorialSkipButton.gameObject.SetActive(false);
            _parentBlackBG.SetActive(true);
            ToggleSlideObjects(_lastSlideObjects, true);
        }
        #endregion

        #region MOVEMENT METHODS
        /// <summary>
        /// Calls ControlSwiping on every frame while the component is active. It rotates towards
        /// the configured destination and lets the player swipe back to _initialRotation.
        /// </summary>
        private IEnumerator EnableControlledSwiping ( ) {

            var cameraPivot = _mainCameraPivotGameObject.transform;

            Quaternion destination = Quaternion.Euler(this._cameraDraggingDestination);

            while (this.IsActive( )) {

                ControlSwiping(
                    cameraPivot,
                    _initialRotation,
                    destination,
                    true
                );

                yield return null;
            }
        }

        private void ControlSwiping ( Transform cameraPivot, Quaternion initialRotation, Quaternion destination, bool allowBackwardRotation = false ) {

            // Only the first touch is read. With no touches, the drag state is left as it is.
            if (Input.touchCount <= 0) {
                return;
            }

            // Lifting the finger marks the drag as released, so the next touch starts a new drag.
            if (Input.GetTouch(0).phase == UnityEngine.TouchPhase.Ended) {

                _releasedDrag = true;
                return;
            }

            var touchPos = Input.GetTouch(0).position;

            // The first sample of a drag only records its position, so the first delta is not
            // measured from an older touch.
            if (_releasedDrag) {

                _previousX = touchPos.x;
                _previousY = touchPos.y;
                _releasedDrag = false;
                return;
            }

            float deltaX = touchPos.x - _previousX;
            float deltaY = touchPos.y - _previousY;

            // Time.deltaTime times the speed is this frame's degree limit for RotateTowards. For
            // example, a speed of 90 at 0.02 s per frame allows at most 1.8 degrees.
            float cameraRotationSpeed = Time.deltaTime * _dragTranslationSpeed;

            // Only diagonal moves rotate the camera: left-and-up turns towards the destination,
            // and right-and-down turns back towards the start. Purely horizontal or vertical
            // moves, or the other two diagonals, only update the sample.
            if (deltaX < 0 && deltaY > 0) {

                cameraPivot.localRotation = Quaternion.RotateTowards(
                    cameraPivot.localRotation,
                    destination,
                    cameraRotationSpeed
                );
            }
            else if (allowBackwardRotation && deltaX > 0 && deltaY < 0) {

                cameraPivot.localRotation = Quaternion.RotateTowards(
                    cameraPivot.localRotation,
                    initialRotation,
                    cameraRotationSpeed
                );
            }

            _previousX = touchPos.x;
            _previousY = touchPos.y;

            // Counts as done once the pivot is within _angleTolerance degrees of the destination.
            // The flag stays set until the slide coroutine clears it.
            if (_checkPlayerSwiped) {

                if (Quaternion.Angle(cameraPivot.localRotation, destination) < _angleTolerance) {
                    _playerSwiped = true;
                }
            }
        }

        /// <summary>
        /// Null entries are skipped, so arrays may contain empty slots.
        /// </summary>
        private void ToggleSlideObjects ( GameObject[] slideObjects, bool toggle ) {

            foreach (GameObject obj in slideObjects) {

                if (obj == null) {
                    continue;
                }

                obj.SetActive(toggle);
            }
        }

        /// <summary>
        /// Presses the positive Y rotation button 3 - rndRotY times: rndRotY 0 gives three presses,
        /// 1 gives two and 2 gives one. Any other value leaves the block as it is. A current block
        /// is required.
        /// </summary>
        private void RotateBlockToNeedPosition ( ) {

            switch (GMI.currentBlock.rndRotY) {

                case 0:

                    for (int i = 0; i < 3; i++) {

                        GMI.RotYPositiveBtn( );
                    }

                    break;

                case 1:

                    for (int i = 0; i < 2; i++) {

                        GMI.RotYPositiveBtn( );
                    }

                    break;

                case 2:

                    for (int i = 0; i < 1; i++) {

                        GMI.RotYPositiveBtn( );
                    }

                    break;
            }
        }

        /// <summary>
        /// Moves the current block by yShift on y only; the slides use -2 and -4.
        /// </summary>
        private void MoveBlock ( int yShift = -2 ) {

            GMI.currentBlock.Move(new V3Int(0, yShift, 0), true);
        }

        /// <summary>
        /// Enables or disables every BoxCollider under the current block. Does nothing when there
        /// is no block.
        /// </summary>
        private void ToggleBlockRotation ( bool trigger ) {

            if (GMI.currentBlock == null) {
                return;
            }

            BoxCollider[] colliders = GMI.currentBlock.GetComponentsInChildren<BoxCollider>();

            foreach (var collider in colliders) {

                collider.enabled = trigger;
            }
        }

        /// <summary>
        /// Shows or hides each button in GMI.buttonListForTutorialArrows.
        /// </summary>
        private void ToggleFlashingArrows ( bool toggle ) {

            foreach (Button button in GMI.buttonListForTutorialArrows) {

                button.gameObject.SetActive(toggle);
            }
        }

        /// <summary>
        /// Checks once per frame until the block captured at the start reaches the cell on x and z,
        /// then sets _positionEqual and ends. Later changes of GMI.currentBlock are not followed,
        /// and y is ignored; for example, (3, 5, 1) matches a target of (3, 0, 1).
        /// </summary>
        private IEnumerator CheckIfPosEquals ( V3Int position ) {

            Block currentBlock = GMI.currentBlock;

            while (true) {

                if (currentBlock.FieldIndex.x == position.x && currentBlock.FieldIndex.z == position.z) {
                    _positionEqual = true;
                    yield break;
                }

                yield return null;
            }
        }
        #endregion

        #region SLIDER METHODS
        /// <summary>
        /// Assigns the material to every Image under parent, including parent's own Image. Passing
        /// null gives each image its default material back.
        /// </summary>
        private void SetMaterialToImageInSlider ( GameObject parent, Material material ) {

            Image[] imageInSlider = parent.GetComponentsInChildren<Image>();

            foreach (var item in imageInSlider) {

                item.material = material;
            }
        }

        /// <summary>
        /// Works like the slider version, but also sets the root Image directly, so that Image must
        /// exist.
        /// </summary>
        private void SetMaterialToImage ( GameObject obj, Material material ) {

            var imageRoot = obj.GetComponent<Image>();
            Image[] imageChilden = obj.GetComponentsInChildren<Image>();
            imageRoot.material = material;

            foreach (var item in imageChilden) {

                item.material = material;
            }
        }
        #endregion

        /// <summary>
        /// Raises the block hole by 150 local units, but only when the camera aspect is exactly
        /// 0.75. Each call adds another 150.
        /// </summary>
        private void CheckTheAspectRatio ( ) {

            if (_mainCam.aspect == 0.75f) {

                _blockHole.transform.localPosition = new Vector3(_blockHole.transform.localPosition.x,
                                                                _blockHole.transform.localPosition.y + 150f,
                                                                _blockHole.transform.localPosition.z);
            }
        }

        /// <summary>
        /// ПРОВЕРКА НА НАХОЖДЕНИЕ БЛОКА В НУЖНОМ МЕСТЕ
        /// </summary>
        /// <returns></returns>
        private bool BlockInNeededPosition ( ) {

            // Compares x and z of the current block's field index with the slide 6 target; y is
            // ignored.
            V3Int fieldPos = GMI.currentBlock.FieldIndex;

            if (fieldPos.x == _targetPositionOfShadowBlockPointerOneMore.x && fieldPos.z == _targetPositionOfShadowBlockPointerOneMore.z) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Stores tutorial completion only when it has not been stored yet.
        /// </summary>
        public void RewardForTutorial ( ) {

            if (!GameValues.TutorialDone) {

                GameValues.SetTutorialCompleted( );
            }
        }

        /// <summary>
        /// Stores completion, then tears the tutorial down and reloads the scene.
        /// </summary>
        public void StartGameAfterCompleteTutorial ( ) {
            RewardForTutorial( );
            KillScript( );
        }

        /// <summary>
        /// Starts reloading the current scene in the background with activation on hold. Priority 0
        /// lets async operations with higher priority run first. LaunchTutorial schedules this
        /// call, and the Stop methods later let the scene activate.
        /// </summary>
        private void LoadLevel ( ) {

            _loadedLevelAsyncOperation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene( ).buildIndex);
            _loadedLevelAsyncOperation.allowSceneActivation = false;
            _loadedLevelAsyncOperation.priority = 0;
        }

        /// <summary>
        /// Leaves the tutorial without storing completion. Stops the coroutines, reloads the scene,
        /// clears the tutorial-active flag and removes this component at the end of the frame.
        /// </summary>
        public void KillScriptWitout ( ) {
            StopTutorialWithout( );
            CollectGarbage( );
            GMI.IsTutorialActiveNow = false;
            Destroy(this);
        }

        /// <summary>
        /// Leaves the tutorial after StopTutorial has stored completion. Then reloads, clears the
        /// tutorial-active flag and removes this component.
        /// </summary>
        public void KillScript ( ) {
            StopTutorial( );
            CollectGarbage( );
            GMI.IsTutorialActiveNow = false;
            Destroy(this);
        }

        private void PointerHandClickAnim ( ) {
            _pointerHandAnimator.Play("tutorial_fingerCircle");
        }

        /// <summary>
        /// Lights the first litDotCount dots and dims the rest. Valid counts run from 0 to the
        /// number of dots; for example, 3 out of 5 lights dots 0, 1 and 2, and 0 dims them all.
        /// </summary>
        private void SwitchDotLight ( int litDotCount ) {

            if (litDotCount < 0 || litDotCount > _lighersClassesList.Count) {
                Debug.LogWarning("TutorialScript:: SwitchDotLight() - Invalid index passed");
                return;
            }

            foreach (var item in _lighersClassesList) {

                item.ChangeFade(false);
            }

            for (int i = 0; i < litDotCount; i++) {

                _lighersClassesList[i].ChangeFade(true);
            }
        }

        /// <summary>
        /// Called after a classic slide has slid out. A backward press in _lastResultSwipeEnum
        /// steps back; anything else steps forward. The new step is marked in progress so its
        /// routine initialises, and the dots show the steps before it. For example, going forward
        /// from GameControls (2) gives RightDecision (3) and two lit dots.
        /// </summary>
        private void MoveNextClassicStep ( ) {
            _thisResultSwipeEnum = SwipeEnum.NotYet;

            if (_lastResultSwipeEnum == _expectedSwipeBackwardReturnState) {

                _currentClassicTutorialStep--;
            }
            else {

                _currentClassicTutorialStep++;
            }

            _isCurrentStepInProgress = true;

            // Past the final slide, or back at Entry (0), the step still changes but the dots are
            // left alone.
            if (_currentClassicTutorialStep > _finalSlideClassicTutorialStep || _currentClassicTutorialStep <= 0) {
                // КОНЕЦ
                return;
            }

            SwitchDotLight((int)_currentClassicTutorialStep - 1);
        }

        #region CLASSIC ANIMATION ACTIONS
        /// <summary>
        /// Sends a synthetic pointer click to the drop button, so its click handlers run as if it
        /// had been tapped. Then plays the drop sound and the block-down animation, with a duration
        /// drawn between the configured bounds.
        /// </summary>
        private void DropButtonClickAnimation ( ) {
            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(_dropButton.gameObject, pointer, ExecuteEvents.pointerClickHandler);

            AudioPlayer.Instance.PlaySound_BlockDrop( );
        
            var gmi = GMI;
            var anim = gmi.animationsSetting;
            GMI.PlayAnimation(
                gmi._Materials.BlockDownAnim,
                new Vector2(
                    anim.BDD_minOffset,
                    anim.BDD_maxOffset
                ),
                UnityEngine.Random.Range(anim.BDD_minRndDuration, anim.BDD_maxRndDuration),
                true,
                anim.BDD_MK_Glow_Power,
                anim.BDD_MK_Glow_Tex_Strength
            );
        }

        /// <summary>
        /// Effect for the scoring demo: the same block-down animation, plus up to three destroy
        /// animations, each played only when its material is assigned.
        /// </summary>
        private void LineDestroyClickAnimation ( ) {

            AudioPlayer.Instance.PlaySound_BlockDrop( );
     
            var gmi = GMI;
            var anim = gmi.animationsSetting;
            GMI.PlayAnimation(
                gmi._Materials.BlockDownAnim,
                new Vector2(
                    anim.BDD_minOffset,
                    anim.BDD_maxOffset
                ),
                UnityEngine.Random.Range(anim.BDD_minRndDuration, anim.BDD_maxRndDuration),
                true,
                anim.BDD_MK_Glow_Power,
                anim.BDD_MK_Glow_Tex_Strength
            );

            if (gmi._Materials.Destroy1Anim) {

                gmi.PlayAnimation(
                    gmi._Materials.Destroy1Anim,
                    new Vector2(
                        anim.D1_minOffset,
                        anim.D1_maxOffset
                    ),
                    UnityEngine.Random.Range(anim.D1_minRndDuration, anim.D1_maxRndDuration),
                    false,
                    0f,
                    0f,
                    anim.D1_delay
                );
            }

            if (gmi._Materials.Destroy2Anim) {

                gmi.PlayAnimation(
                    gmi._Materials.Destroy2Anim,
                    new Vector2(
                        anim.D2_minOffset, anim.D2_maxOffset),
                    UnityEngine.Random.Range(anim.D2_minRndDuration, anim.D2_maxRndDuration),
                    true,
                    anim.D2_MK_Glow_Power,
                    anim.D2_MK_Glow_Tex_Strength,
                    anim.D2_delay
                );
            }

            // Destroy3 is tweened on a material instance. Its glow is set when the delayed tween
            // starts, and its offset and glow go back to zero when the tween ends.
            var destr3AnimMatInst = gmi.GetMaterialInstance(gmi._Materials.Destroy3Anim);

            if (destr3AnimMatInst) {

                destr3AnimMatInst.DOOffset(
                    new Vector2(anim.D3_minOffset, anim.D3_maxOffset),
                    UnityEngine.Random.Range(anim.D3_minRndDuration, anim.D3_maxRndDuration)
                )
                .OnStart(( ) => {
                    destr3AnimMatInst.SetFloat("_Emission", anim.D3_MK_Glow_Power);
                })
                .OnComplete(( ) => {
                    destr3AnimMatInst.DOOffset(Vector2.zero, 0f);
                    destr3AnimMatInst.SetFloat("_Emission", 0f);
                })
                .SetDelay(anim.D3_delay);
            }
        }
        #endregion

        /// <summary>
        /// Fades the skip button image to 1 or 0 over half the slide appear time and switches the
        /// right control button on or off. When hiding, the skip button stops taking taps as soon
        /// as the fade starts; when showing, it takes taps only once the fade has finished.
        /// </summary>
        private void SwitchControlsButtonsFade ( bool onOffValue ) {
            float value = onOffValue ? 1 : 0;

            _uiControlRightButton.GetComponent<ImageFade>( ).MustBeInvisible = onOffValue;
            _uiControlRightButton.enabled = onOffValue;
            _uiControlRightButton.GetComponent<Image>( ).raycastTarget = onOffValue;

            _tutorialSkipButton.GetComponent<Image>( )
                .DOFade(value, _slideAppearDuration / 2)
                    .OnStart(( ) => {
                        _tutorialSkipButton.GetComponentInChildren<TMP_Text>(true).enabled = onOffValue;

                        if (!onOffValue) {
                            _tutorialSkipButton.GetComponent<Button>( ).interactable = false;
                        }
                    })
                    .OnComplete(( ) => {
                        _tutorialSkipButton.GetComponent<Button>( ).interactable = onOffValue;
                    }
                );
        }

        /// <summary>
        /// Fades the slide parent's Image to fully opaque or fully clear over half the appear
        /// duration.
        /// </summary>
        private void FadeSlideParent ( bool targetValue ) {
            _slideParentRectTransform.GetComponent<Image>( ).DOFade(targetValue ? 1 : 0, _slideAppearDuration / 2);
        }

        /// <summary>
        /// Removes the block the scene starts with, together with its shadow block. Skipped when
        /// there is no block, when its destroy animation has begun, or when it has broken parts.
        /// </summary>
        public void DestroyFlowBlock ( ) {
            if (GMI.currentBlock == null) {
                return;
            }
            if (GMI.currentBlock.DestroyAnimStarted( )) {
                return;
            }
            if (GMI.currentBlock.HasBrokenBlockParts( )) {
                return;
            }
            Destroy(GMI.currentBlock.gameObject);
            if (GMI.shadowBlock) {
                Destroy(GMI.shadowBlock.gameObject);
            }
        }

        /// <summary>
        /// Clears GMI.intenseAS and starts the fade on the level audio.
        /// </summary>
        private void CheckBGSound ( ) {

            GMI.intenseAS = null;
            GMI.StartFadeInOutWithBGSound(GMI.levelAS, true, true);
        }

        private void CheckShadowTopLayer ( ) {
            GMI.ParentForShadowLayer.SetActive(false);
        }

        #region START SLIDES METHODS
        /// <summary>
        /// Setup shared by both modes: ads are removed, flags reset, a scene reload scheduled and
        /// the field cleared. The camera is placed, gameplay controls are disabled and the starting
        /// block is removed. Classic mode returns after the common part, while challenge mode goes
        /// on to hide more UI.
        /// </summary>
        private void LaunchTutorial ( ) {
            var adsManager = Ads.AdsManager.Instance;

            if (adsManager != null)
                adsManager.RemoveAdMobAds( );

            ResetValues( );

            // The reload is scheduled only while GMI.TutorialStart is still false, and it is set
            // to true a few lines below, so this happens once.
            if (!GMI.TutorialStart) {
                CustomInvoke(LoadLevel, 5.0f);
            }

            _thisResultSwipeEnum = SwipeEnum.NotYet;
            CheckBGSound( );
            CheckShadowTopLayer( );
            GMI.ResetUndoCharges( );
            GMI.IsTutorialActiveNow = true;
            GMI.TutorialStart = true;
            GMI.ClearAllField( );
            GMI.Watermark.WatermarkDisable( );

            if (GMI.LevelConfig != null) {
                GMI.LevelConfig.isCanMove = false;
            }

            // _initialRotation is read from the start camera before the mode angles overwrite the
            // pivot. Swiping back on slide 9 therefore returns to the start camera's orientation,
            // not to the tutorial angle.
            _mainCameraPivotGameObject.transform.rotation = GMI.StartCameraTransform.rotation;
            _initialRotation = _mainCameraPivotGameObject.transform.localRotation;

            // Camera effects and their rotation are switched off for as long as the tutorial runs.
            GMI.cameraEffects.CameraRotationActivated = false;
            GMI.cameraEffects.enabled = false;

            _mainCameraPivotGameObject.transform.rotation = Quaternion.Euler(GameManager.IsClassicMode ? _cameraAngleOnClassicStartVector3 : _cameraAngleOnChallengeStartVector3);

            if (!GameManager.IsClassicMode) {
                _mainCam.transform.localPosition = _cameraLocalPositionOnChallengeStartVector3;
            }

            // Every entry is deactivated before element 2 is activated again below; reversing the
            // order would leave the start button hidden.
            foreach (var go in _needToBeDisabledGameObjectsArray) {
                go.SetActive(false);
            }

            _tutorialCanvasGameObject.SetActive(true);

            _tutorialSkipButton.anchoredPosition =
                GameManager.IsClassicMode ?
                    _tutorialSkipButtonClassicPositionVector2
                    :
                    _tutorialSkipButtonChallengePositionVector2;

            _shuffleButton.enabled = false;
            _respawnButton.enabled = false;
            _undoButton.gameObject.SetActive(true);
            _undoButton.interactable = false;
            _rkRaycastMask.enabled = false;
            _undoButtonScript.enabled = false;
            _tutorialBlockParentGameObject.SetActive(true);
            var startGameButton = _needToBeDisabledGameObjectsArray[2].gameObject;
            startGameButton.SetActive(true);
            startGameButton.GetComponent<Button>( ).interactable = false;

            //REMOVING STARTING BLOCK
            DestroyFlowBlock( );

            // The progress bar starts from its out value.
            ControlsHighlightingChangeProgressBarFill(false);

            _parentBlackBG.SetActive(true);
            GMI.SetDestroyLayersAmountToZero( );

            // Everything below this point applies only to challenge mode.
            if (GameManager.IsClassicMode)
                return;
            startGameButton.SetActive(false);
            _parentBlackBG.SetActive(false);
            _challengeNeedToDisableList.ForEach(( GameObject targetGameObject ) => {
                targetGameObject.SetActive(false);
            });
            _challengeFloorGameObject.SetActive(true);
            _undoButton.gameObject.SetActive(false);
            _respawnButton.gameObject.SetActive(false);

            _disableOnTutorialPlay.ForEach(( GameObject obj ) => {
                obj.SetActive(false);
            });

            ToggleBanner(false, false, false);
            _dropButton.interactable = false;
            _lighersParentGameObject.SetActive(false);
            _bottomTextHintDrop.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Clears every signal flag and the rotation count, so a relaunch does not inherit earlier
        /// progress.
        /// </summary>
        private void ResetValues ( ) {
            _blockPlaced = false;
            _blockSpawned = false;
            _positionEqual = false;
            _numberOfRotations = 0;
            _checkPlayerSwiped = false;
            _playerSwiped = false;
            _frontMoved = false;
            _undoDone = false;
            _shuffleDone = false;

        }

        /// <summary>
        /// Challenge mode first shows its menu over a blue curtain with the skip button hidden;
        /// AfterFirstSlide reverses this.
        /// </summary>
        private void InstantiateChallengeMenu ( ) {

            OnOffChallengeMenu(true);
            _tutorialSkipButton.gameObject.SetActive(false);
            _blueCurtainGameObject.SetActive(true);
        }

        public void OnOffChallengeMenu ( bool trigger ) {
            _challengeMenu.SetActive(trigger);
        }

        /// <summary>
        /// Moves the tutorial canvas and then the pop-ups to the end of their sibling lists, so if
        /// they share a parent the pop-ups draw above the tutorial canvas.
        /// </summary>
        private void AfterFirstSlide ( ) {
            _tutorialCanvasGameObject.transform.SetAsLastSibling( );
            popUpsObject.transform.SetAsLastSibling( );
            _slideParentRectTransform.gameObject.SetActive(true);
            _tutorialSkipButton.gameObject.SetActive(true);
            OnOffChallengeMenu(false);
            _blueCurtainGameObject.SetActive(false);
        }

        /// <summary>
        /// Starts the challenge flow once the menu is closed; ChallengeTutorialUpdate then runs
        /// until it reaches End.
        /// </summary>
        public void StartChallengeModeTutorial ( ) {
            AfterFirstSlide( );
            StartCoroutine(ChallengeTutorialUpdate( ));
        }
        #region DESTROY SCRIPT METHODS
        /// <summary>
        /// Stops every coroutine on this component. Then either lets the background reload activate
        /// or, when the reload was never started, loads the active scene with
        /// SceneManager.LoadScene.
        /// </summary>
        private void StopTutorialWithout ( ) {
            StopAllCoroutines( );
            if (_loadedLevelAsyncOperation != null) {
                _loadedLevelAsyncOperation.allowSceneActivation = true;
            }
            else {
                SceneManager.LoadScene(SceneManager.GetActiveScene( ).buildIndex);
            }
        }

        /// <summary>
        /// Stores completion, then reloads the scene the same way as StopTutorialWithout.
        /// </summary>
        private void StopTutorial ( ) {
            StopCoroutine("SequencesOfTutorialSlides");
            GameValues.SetTutorialCompleted( );

            if (_loadedLevelAsyncOperation != null) {
                _loadedLevelAsyncOperation.allowSceneActivation = true;
            }
            else {
                SceneManager.LoadScene(SceneManager.GetActiveScene( ).buildIndex);
            }
        }

        private static void CollectGarbage ( ) {
            GC.Collect( );
        }

        /// <summary>
        /// Must be called before Start, or an already-started tutorial turns its GameObject off.
        /// </summary>
        public void SetCalledByUi ( ) {
            this._calledByUi = true;
        }
        #endregion

        #region CLASSIC - START METHODS

        #region CHANGING PARENT
        /// <summary>
        /// Tweens the slide parent to the y of the destination picked by the slide's
        /// DestinationEnum, and the tutorial UI parent to the slide's anchored y. Both use the
        /// slide's move duration and curve.
        /// </summary>
        private void CheckAndChangeParentPos ( SlidesClass target ) {
            _slideParentRectTransform.DOMoveY(_slideParentDestinationTransformsArray[(int)target.ParentSlidePositionDestination].position.y, target.ParentSlideHeightMoveDuration).SetEase(target.ParentSlideMoveAnimationCurve);
            _tutorialUiParent.DOAnchorPosY(target.UiParentPosition, target.ParentSlideHeightMoveDuration).SetEase(target.ParentSlideMoveAnimationCurve);
        }

        /// <summary>
        /// Tweens the slide parent height and the UI parent height to the slide's values. When the
        /// current height is within 1 unit of the target, nothing runs and onComplete is not
        /// called. Otherwise onComplete fires when the UI parent tween ends.
        /// </summary>
        private void CheckAndChangeParentHeight ( SlidesClass target, Action onComplete = null ) {

            if (Math.Abs(_slideParentRectTransform.rect.height - target.ParentSlideHeight) < 1) {
                return;
            }

            RectTransform BackButtonRectTransform = _tutorialUiParent;

            DOTween.To(( ) => _slideParentRectTransform.sizeDelta, ( value ) => _slideParentRectTransform.sizeDelta = value, new Vector2(_slideParentRectTransform.sizeDelta.x, target.ParentSlideHeight), target.ParentSlideHeightChangeDuration).SetEase(target.ParentSlideHeightChangeAnimationCurve);
            DOTween.To(( ) => BackButtonRectTransform.sizeDelta, ( value ) => BackButtonRectTransform.sizeDelta = value, new Vector2(BackButtonRectTransform.sizeDelta.x, target.UiParentHeight), target.ParentSlideHeightChangeDuration).SetEase(target.ParentSlideHeightChangeAnimationCurve).OnComplete(( ) => {

                if (onComplete != null) {
                    onComplete.Invoke( );
                }
            }
            );
        }
        #endregion

        /// <summary>
        /// Places the slide off to one side and tweens it back. The offset is the parent width
        /// times a multiplier, divided by _slideParentWidthSceenPartValue; the appear multiplier
        /// applies unless the last press was Right. For example, width 1000, multiplier 1.2 and
        /// divisor 2 give a 600-unit offset, which a speed of 3000 covers in 0.2 s.
        /// </summary>
        private void AppearFrom ( RectTransform slideRectTransform ) {
            float moveMult = _slideParentRectTransform.rect.width * (_lastResultSwipeEnum != SwipeEnum.Right ? _slideAppearPositionMultiplier : _slideDisappearPositionMultiplier);
            moveMult /= _slideParentWidthSceenPartValue;
            _lastSlideOriginalPosition = slideRectTransform.anchoredPosition;
            slideRectTransform.anchoredPosition = new Vector2(slideRectTransform.anchoredPosition.x + moveMult, slideRectTransform.anchoredPosition.y);
            slideRectTransform.DOAnchorPosX(_lastSlideOriginalPosition.x, _slideMoveSpeed).SetSpeedBased( ).SetEase(_slideAppearAnimationCurve);
        }

        /// <summary>
        /// Moves the slide away using the other multiplier, then hides it and resets its x to
        /// _defaultSlideOriginalPositionX.
        /// </summary>
        private void DisappearTo ( RectTransform slideRectTransform ) {
            float moveMult = (_slideParentRectTransform.rect.width * (_lastResultSwipeEnum != SwipeEnum.Right ? _slideDisappearPositionMultiplier : _slideAppearPositionMultiplier)) / _slideParentWidthSceenPartValue;
            _lastSlideOriginalPosition = slideRectTransform.anchoredPosition;
            float toPos = _lastSlideOriginalPosition.x + moveMult;
            slideRectTransform.DOAnchorPosX(toPos, _slideMoveSpeed).SetSpeedBased( ).SetEase(_slideDisappearAnimationCurve).OnComplete(( ) => {
                slideRectTransform.gameObject.SetActive(false);
                slideRectTransform.anchoredPosition = new Vector2(_defaultSlideOriginalPositionX, slideRectTransform.anchoredPosition.y);
            });
        }

        /// <summary>
        /// The scale tween waits for the slide's tween delay. The parent move, the height change,
        /// the slide-in and the activation all begin in its OnStart, so they start together after
        /// that delay.
        /// </summary>
        private void SlideScaleAppear ( SlidesClass target ) {

            target.SlideGameObject.transform.DOScale(_slideAppearScale, _slideAppearDuration).SetDelay(target.ParentSlideTweenDelay).OnStart(( ) => {
                CheckAndChangeParentPos(target);
                CheckAndChangeParentHeight(target);
                AppearFrom((RectTransform)target.SlideGameObject.transform);
                target.SlideGameObject.SetActive(true);
            }
            );
        }

        /// <summary>
        /// onCompleteAction is a MoveNext method or a callback that calls one. It runs only when
        /// the scale tween ends, so the step changes after the slide has left.
        /// </summary>
        private void SlideScaleDisappear ( SlidesClass target, Action onCompleteAction ) {

            target.SlideGameObject.transform.DOScale(_slideDisappearScale, _slideAppearDuration).OnStart(( ) => {
                DisappearTo((RectTransform)target.SlideGameObject.transform);
            })

            .OnComplete(onCompleteAction.Invoke);
        }

        /// <summary>
        /// Shows the goal blocks one per interval, then hides them all and starts over while the
        /// step is still YourGoal. If the step changes, the loop breaks after the current interval
        /// and the blocks are hidden.
        /// </summary>
        private IEnumerator BlocksAppears ( ) {

            for (int i = 0; i < _blocksTransformList.Count; i++) {
                _blocksTransformList[i].gameObject.SetActive(true);

                yield return new WaitForSeconds(_blockAppearInterval);

                if (_currentClassicTutorialStep != ClassicTutorialSteps.YourGoal) {
                    break;
                }
            }

            _blocksTransformList.ForEach(( Transform c ) => {
                c.gameObject.SetActive(false);
            });

            if (_currentClassicTutorialStep == ClassicTutorialSteps.YourGoal) {
                StartCoroutine(BlocksAppears( ));
            }
        }

        #region YOUR GOAL METHODS
        /// <summary>
        /// First classic step: the slide comes in, the block loop starts, and the back button fades
        /// out and is disabled.
        /// </summary>
        private void YourGoalInit ( ) {
            FadeSlideParent(true);
            _yourGoalPrefabsParent.SetActive(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            StartCoroutine(BlocksAppears( ));
            _yourGoalInitDone = true;

            _uiControlLeftButton.GetComponent<Image>( ).DOFade(0, _slideAppearDuration).OnStart(( ) => {
                _uiControlLeftButton.interactable = false;
            });
        }

        /// <summary>
        /// Hides the goal objects, slides the card out and advances, then brings the back button
        /// back.
        /// </summary>
        private void YourGoalEnd ( ) {
            _yourGoalPrefabsParent.SetActive(false);
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
            _isCurrentStepInProgress = false;
            _yourGoalInitDone = false;

            _uiControlLeftButton.GetComponent<Image>( ).DOFade(1, _slideAppearDuration).OnStart(( ) => {
                _uiControlLeftButton.interactable = true;
            });
        }

        /// <summary>
        /// Initialises once per visit and reports whether a press was accepted. The other step
        /// routines follow the same pattern.
        /// </summary>
        private bool YourGoal ( ) {
            if (!_yourGoalInitDone && _isCurrentStepInProgress) {
                YourGoalInit( );
            }

            return GetSwipe;
        }
        #endregion

        #region GAME CONTROLS METHODS
        /// <summary>
        /// Shows the demo shape, its ghost and the pointer hand; GameControlsAnim starts the
        /// pointer path.
        /// </summary>
        private void GameControlsAnimInit ( ) {
            FadeSlideParent(true);
            _gameControlsPrefabsParent.SetActive(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            _gameControlsShapePrefabGameObject.SetActive(true);
            _gameControlsGhostShapePrefabGameObject.SetActive(true);
            _pointerHandGameObject.SetActive(true);
        }

        /// <summary>
        /// Kills the pointer sequence, slides the card out and advances, and hides the demo
        /// objects. The flags are cleared so the step can initialise again on a later visit.
        /// </summary>
        private void GameControlsAnimEnd ( ) {
            _gameControlsPrefabsParent.SetActive(false);
            _animationSequence.Kill( );
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
            _gameControlsInitDone = false;
            _isCurrentStepInProgress = false;
            _pointerHandGameObject.SetActive(false);
            _gameControlsShapePrefabGameObject.SetActive(false);
            _gameControlsGhostShapePrefabGameObject.SetActive(false);
        }

        private void GameControlsShapeRotate ( GameControlsPathPointClass target ) {
            _gameControlsShapePrefabGameObject.transform.Rotate(target.GameControlsShapeRotateAngle);
            _gameControlsGhostShapePrefabGameObject.transform.Rotate(target.GameControlsGhostShapeRotateAngle);
        }

        private void GameControlsShapeMove ( GameControlsPathPointClass target ) {
            _gameControlsShapePrefabGameObject.transform.position += target.GameControlsShapeMoveDirection;
            _gameControlsGhostShapePrefabGameObject.transform.position += target.GameControlsGhostShapeMoveDirection;
        }

        /// <summary>
        /// Snaps the demo shape to its dropped position and hides the ghost.
        /// </summary>
        private void GameControlsShapeDrop ( ) {
            _gameControlsShapePrefabGameObject.transform.position = _gameControlsShapeDroppedPos;
            _gameControlsGhostShapePrefabGameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the actions flagged on a path point. Rotate, move and drop happen after
        /// _callMethodAfterClickDelay along with a hand click, while the drop animation plays at
        /// once. One point can set several flags.
        /// </summary>
        private void GameControlsCheckActions ( GameControlsPathPointClass clientClass ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            if (clientClass.RotateAfter) {
                CustomInvoke(GameControlsShapeRotate, clientClass, _callMethodAfterClickDelay);
                PointerHandClickAnim( );
            }

            if (clientClass.MoveAfter) {
                CustomInvoke(GameControlsShapeMove, clientClass, _callMethodAfterClickDelay);
                PointerHandClickAnim( );
            }

            if (clientClass.DropAfter) {
                CustomInvoke(GameControlsShapeDrop, _callMethodAfterClickDelay);
                PointerHandClickAnim( );
            }

            if (clientClass.DropAnim) {
                DropButtonClickAnimation( );
            }
        }

        /// <summary>
        /// Projects the point to the screen, through the canvas camera for UI points or the main
        /// camera otherwise. It then turns the screen point back into world space through the
        /// canvas camera, 0.5 units in front of it, so the pointer hand lies on that camera's
        /// plane.
        /// </summary>
        private Vector3 ScreenToWorldPointer ( Vector3 v3PathPoint, bool uiPoint ) {

            Vector3 currentScreenSpacePos = (uiPoint ? _canvasCamera : _mainCam).WorldToScreenPoint(v3PathPoint);
            var point = new Vector3(currentScreenSpacePos.x, currentScreenSpacePos.y, 0.5f);
            return _canvasCamera.ScreenToWorldPoint(point);
        }

        /// <summary>
        /// Builds a new sequence that moves the hand through every path point in order, after
        /// resetting the demo shapes. Each arrival runs that point's actions. At the end the method
        /// schedules itself again by name with Invoke, so the demo loops while the step is in
        /// progress; renaming the method stops the loop.
        /// </summary>
        private void GameControlsVisualPointerToolPath ( ) {
            _animationSequence = DOTween.Sequence( );

            _gameControlsShapePrefabGameObject.transform.position = _gameControlsShapeStartVector3;
            _gameControlsShapePrefabGameObject.transform.rotation = Quaternion.Euler(_gameControlsShapeStartAngles);

            _gameControlsGhostShapePrefabGameObject.SetActive(true);
            _gameControlsGhostShapePrefabGameObject.transform.position = _gameControlsGhostShapeStartVector3;
            _gameControlsGhostShapePrefabGameObject.transform.rotation = Quaternion.Euler(_gameControlsGhostShapeStartAngles);

            for (int i = 0; i < _gameControlsPathTransformArray.Length; i++) {
                // The point is copied into a local inside the loop body, so each arrival callback
                // gets its own path point.
                var objPathPointClass = _gameControlsPathTransformArray[i];
                var currentWorldSpacePos = ScreenToWorldPointer(objPathPointClass.PathTransform.position, objPathPointClass.UiPoint);
                _animationSequence.Append(_pointerHandGameObject.transform.DOMove(currentWorldSpacePos, _gameControlsPointerToolDuration).SetSpeedBased( ).SetEase(_gameControlsPointerToolCurve).OnComplete(( ) => {
                    if (_currentClassicTutorialStep == ClassicTutorialSteps.GameControls && _isCurrentStepInProgress) {
                        GameControlsCheckActions(objPathPointClass);
                    }
                }
                ));
            }

            _animationSequence.OnComplete(( ) => {
                if (_currentClassicTutorialStep == ClassicTutorialSteps.GameControls && _isCurrentStepInProgress) {
                    Invoke("GameControlsVisualPointerToolPath", _gameControlsSequenceStartDelay);
                }
            }
            );
        }

        /// <summary>
        /// Starts the demo and its path only once per visit.
        /// </summary>
        private bool GameControlsAnim ( ) {
            if (!_gameControlsInitDone && _isCurrentStepInProgress) {
                GameControlsAnimInit( );
                _gameControlsInitDone = true;
                GameControlsVisualPointerToolPath( );
            }

            return GetSwipe;
        }
        #endregion

        #region RIGHT DECISION METHODS

        private void RightDecisionAnimInit ( ) {
            FadeSlideParent(true);
            _rightDecisionPrefabsParent.SetActive(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            _rightDecisionShapePrefabGameObject.SetActive(true);
            _rightDecisionFieldGameObject.SetActive(true);
        }

        /// <summary>
        /// Kills the sequence, hides the demo, slides the card out and advances. Then puts every
        /// loop object back under the prefabs parent at its origin, hidden.
        /// </summary>
        private void RightDecisionAnimEnd ( ) {
            _animationSequence.Kill( );
            _isCurrentStepInProgress = false;
            _respawnButton.gameObject.SetActive(false);
            _rightDecisionPrefabsParent.SetActive(false);
            _rightDecisionInitDone = false;
            _rightDecisionFieldGameObject.SetActive(false);
            _pointerHandGameObject.SetActive(false);
            _rightDecisionShapePrefabGameObject.SetActive(false);
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);

            foreach (var item in _placeOnLoopObject) {
                item.TargetGameObject.transform.SetParent(_rightDecisionPrefabsParent.transform);
                item.TargetGameObject.transform.localPosition = Vector3.zero;
                item.TargetGameObject.SetActive(false);
                item.TargetTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the shape on the field at its appear position, and hides the respawn button, the
        /// loop objects and the hand.
        /// </summary>
        private void AppearOnTheFieldAfter ( ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            _rightDecisionShapePrefabGameObject.transform.position = _rightOnFieldShapeAppearPos;
            _rightDecisionShapePrefabGameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            _rightDecisionShapePrefabGameObject.SetActive(true);

            _respawnButton.gameObject.SetActive(false);

            foreach (var item in _placeOnLoopObject) {
                item.TargetGameObject.SetActive(false);
                item.TargetTransform.gameObject.SetActive(false);
            }

            _pointerHandGameObject.SetActive(false);
        }

        private void RightDecisionShapeMove ( ) {
            _rightDecisionShapePrefabGameObject.transform.position += _rightDecisionShapeMoveBy;
        }

        /// <summary>
        /// Appearing is delayed like the game controls actions, while MoveAfter shifts the shape at
        /// once.
        /// </summary>
        private void RightDecisionCheckActions ( RightDecisionPathPointClass clientClass ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            if (clientClass.AppearOnTheFieldAfter) {
                CustomInvoke(AppearOnTheFieldAfter, _callMethodAfterClickDelay);
                PointerHandClickAnim( );
            }

            if (clientClass.MoveAfter) {
                RightDecisionShapeMove( );
            }
        }

        /// <summary>
        /// Returns unless the step is RightDecision and in progress. Each loop reparents the loop
        /// objects and builds the hand path. On start it resets the shape and shows the hand and
        /// the respawn button; on completion it reschedules itself through CustomInvoke.
        /// </summary>
        private void RightDecisionVisualPointerToolPath ( ) {

            if (!_isCurrentStepInProgress || _currentClassicTutorialStep != ClassicTutorialSteps.RightDecision) {
                return;
            }

            foreach (var item in _placeOnLoopObject) {

                item.TargetGameObject.transform.SetParent(item.TargetTransform);
                item.TargetGameObject.transform.localPosition = Vector3.zero;
                item.TargetTransform.gameObject.SetActive(true);
                item.TargetGameObject.SetActive(true);
            }

            _animationSequence = DOTween.Sequence( );

            for (int i = 0; i < _rightDecisionPathTransformArray.Length; i++) {
                var objPathPointClass = _rightDecisionPathTransformArray[i];
                var currentWorldSpacePos = ScreenToWorldPointer(objPathPointClass.PathTransform.position, objPathPointClass.UiPoint);
                _animationSequence.Append(_pointerHandGameObject.transform.DOMove(currentWorldSpacePos, _rightDecisionPointerToolDuration).SetSpeedBased( ).SetEase(_rightDecisionPointerToolCurve).OnComplete(( ) => {
                    if (_currentClassicTutorialStep == ClassicTutorialSteps.RightDecision) {
                        RightDecisionCheckActions(objPathPointClass);
                    }
                }
                ));
            }

            _animationSequence.OnStart(( ) => {
                _rightDecisionShapePrefabGameObject.transform.position = _rightDecisionShapeStartVector3;
                _rightDecisionShapePrefabGameObject.transform.Rotate(Vector3.zero);
                _rightDecisionShapePrefabGameObject.SetActive(false);
                _pointerHandGameObject.SetActive(true);
                _respawnButton.gameObject.SetActive(true);
            }
            );

            _animationSequence.OnComplete(( ) => {
                if (_currentClassicTutorialStep == ClassicTutorialSteps.RightDecision && _isCurrentStepInProgress) {
                    CustomInvoke(RightDecisionVisualPointerToolPath, _rightDecisionSequenceStartDelay);
                }
            }
            );
        }

        private bool RightDecisionAnim ( ) {
            if (!_rightDecisionInitDone && _isCurrentStepInProgress) {
                RightDecisionAnimInit( );
                RightDecisionVisualPointerToolPath( );
                _rightDecisionInitDone = true;
            }

            return GetSwipe;
        }
    #endregion

        #region SCORING METHODS
        /// <summary>
        /// Shows both lines and puts the upper line at its start position.
        /// </summary>
        private void LineAppear ( ) {
            _bottomLineGameObject.SetActive(true);
            _upperLineGameObject.SetActive(true);
            _upperLineGameObject.transform.position = _upperLineStartVector3;
        }

        /// <summary>
        /// Hides the bottom line and shifts the upper one by _upperLineMoveVector3.
        /// </summary>
        private void LineDisappear ( ) {
            _bottomLineGameObject.SetActive(false);
            _upperLineGameObject.transform.position += _upperLineMoveVector3;
        }

        private void ScoringAnimInit ( ) {
            FadeSlideParent(true);
            _scoringStepsPrefabsParent.SetActive(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            _scoringShapePrefabGameObject.SetActive(true);
            _linesParentGameObject.SetActive(true);
        }

        /// <summary>
        /// Both lines end up active while their parent is hidden.
        /// </summary>
        private void ScoringAnimEnd ( ) {
            _scoringStepsPrefabsParent.SetActive(false);
            _scoringInitDone = false;
            _isCurrentStepInProgress = false;
            _scoringShapePrefabGameObject.SetActive(false);
            _animationSequence.Kill( );
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
            _linesParentGameObject.SetActive(false);
            _bottomLineGameObject.SetActive(true);
            _upperLineGameObject.SetActive(true);
        }

        /// <summary>
        /// Places and shows the shape and resets the lines, unless the step has already ended.
        /// </summary>
        private void ScoringAppearOnStart ( ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            _scoringShapePrefabGameObject.transform.position = _scoringShapeAppearPos;
            _scoringShapePrefabGameObject.SetActive(true);
            LineAppear( );
        }

        private void ScoringShapeMove ( ) {
            _scoringShapePrefabGameObject.transform.position += _scoringShapeMoveBy;
        }

        private void ScoringDrop ( ) {
            LineDisappear( );
            LineDestroyClickAnimation( );
        }

        /// <summary>
        /// Move and drop both run after the click delay; scoring points play no hand click
        /// animation.
        /// </summary>
        private void ScoringCheckActions ( ScoringPathPointClass clientClass ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            if (clientClass.MoveAfter) {
                CustomInvoke(ScoringShapeMove, _callMethodAfterClickDelay);
            }

            if (clientClass.DropAnim) {
                CustomInvoke(ScoringDrop, _callMethodAfterClickDelay);
            }
        }

        /// <summary>
        /// Same loop as the game controls path. On start the shape and upper line are reset, and on
        /// completion the path is rescheduled through CustomInvoke while the step lasts.
        /// </summary>
        private void ScoringVisualPointerToolPath ( ) {
            _animationSequence = DOTween.Sequence( );

            for (int i = 0; i < _scoringPathTransformArray.Length; i++) {
                var objPathPointClass = _scoringPathTransformArray[i];
                var currentWorldSpacePos = ScreenToWorldPointer(objPathPointClass.PathTransform.position, objPathPointClass.UiPoint);
                _animationSequence.Append(_pointerHandGameObject.transform.DOMove(currentWorldSpacePos, _scoringPointerToolDuration).SetSpeedBased( ).SetEase(_scoringPointerToolCurve).OnComplete(( ) => {
                    if (_currentClassicTutorialStep == ClassicTutorialSteps.ScoringStep) {
                        ScoringCheckActions(objPathPointClass);
                    }
                }
                ));
            }

            _animationSequence.OnStart(( ) => {
                _scoringShapePrefabGameObject.transform.position = _scoringShapeStartVector3;
                _scoringShapePrefabGameObject.transform.Rotate(Vector3.zero);
                _scoringShapePrefabGameObject.SetActive(false);
                _upperLineGameObject.SetActive(false);
                ScoringAppearOnStart( );
            }
            );

            _animationSequence.OnComplete(( ) => {
                if (_currentClassicTutorialStep != ClassicTutorialSteps.ScoringStep || !_isCurrentStepInProgress) {
                    return;
                }

                CustomInvoke(ScoringVisualPointerToolPath, _scoringSequenceStartDelay);
            }
            );
        }

        private bool ScoringAnim ( ) {
            if (!_scoringInitDone && _isCurrentStepInProgress) {
                ScoringAnimInit( );
                _scoringInitDone = true;
                ScoringVisualPointerToolPath( );
            }

            return GetSwipe;
        }
        #endregion

        #region GAME OVER METHODS
        /// <summary>
        /// Hides any shapes left from before and resets the shape index before showing the shape
        /// parent.
        /// </summary>
        private void GameOverAnimInit ( ) {
            FadeSlideParent(true);
            _gameOverPrefabsParent.SetActive(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            UnspawnAllShapes( );
            _gameOverShapesParentGameObject.SetActive(true);
        }

        /// <summary>
        /// Fades the background out, hides the flash objects, slides the card out and advances.
        /// </summary>
        private void GameOverAnimEnd ( ) {
            UnspawnAllShapes( );
            StopCoroutine("GameOverCoroutine");
            BackGroundImage.DOFade(BgOutValue, BgDuration);
            foreach (var item in _activateOnCompleteGameObject) {
                item.SetActive(false);
            }
            _gameOverPrefabsParent.SetActive(false);
            _isCurrentStepInProgress = false;
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
            _gameOverInitDone = false;
            _gameOverShapesParentGameObject.SetActive(false);
        }

        /// <summary>
        /// Moves one shape ShapeMoveSteps times, waiting CurrentShapeWaitTime after each move, and
        /// stops early when the step leaves GameOver. After the last shape, the background fades in
        /// and the flash objects show for _gameOverOnCompleteWaitTime before both revert. The next
        /// shape then starts, provided the step is still running.
        /// </summary>
        private IEnumerator GameOverCoroutine ( GameOverShapeClass targetShapeClass, bool lastShape ) {

            int maxIndex = targetShapeClass.ShapeMoveSteps;

            for (int i = 0; i < maxIndex; i++) {

                if (_currentClassicTutorialStep != ClassicTutorialSteps.GameOver) {
                    yield break;
                }

                targetShapeClass.MoveShape( );

                yield return new WaitForSeconds(targetShapeClass.CurrentShapeWaitTime);
            }

            if (lastShape) {

                BackGroundImage.DOFade(BgInValue, BgDuration);

                foreach (var item in _activateOnCompleteGameObject) {
                    item.SetActive(true);
                }

                yield return new WaitForSeconds(_gameOverOnCompleteWaitTime);
                BackGroundImage.DOFade(BgOutValue, BgDuration);

                foreach (var item in _activateOnCompleteGameObject) {
                    item.SetActive(false);
                }
            }

            if (_isCurrentStepInProgress) {
                GameOverShapeAppear( );
            }
        }

        /// <summary>
        /// Hides every shape and sets the index back to 0.
        /// </summary>
        private void UnspawnAllShapes ( ) {
            _currentShapeIndex = 0;

            foreach (var item in _gameOverShapeClassList) {
                item.ShapeGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Starts the shape at _currentShapeIndex. When the index has reached the list length, all
        /// shapes are hidden and the index returns to 0 first, so with three shapes the order is 0,
        /// 1, 2 and then 0 again.
        /// </summary>
        private void GameOverShapeAppear ( ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            if (_currentShapeIndex == _gameOverShapeClassList.Count || !_isCurrentStepInProgress) {
                UnspawnAllShapes( );
            }

            var cur = _gameOverShapeClassList[_currentShapeIndex];
            cur.InitShape( );
            // lastShape marks the final entry, so its coroutine runs the background flash.
            bool lastShape = _currentShapeIndex + 1 == _gameOverShapeClassList.Count;
            StartCoroutine(GameOverCoroutine(cur, lastShape));
            _currentShapeIndex++;
        }

        private bool GameOverAnim ( ) {
            if (!_gameOverInitDone && _isCurrentStepInProgress) {
                GameOverAnimInit( );
                GameOverShapeAppear( );
                _gameOverInitDone = true;
            }

            return GetSwipe;
        }
        #endregion

        #region CLASSIC CONTROLS HIGHLIGHT METHODS
        /// <summary>
        /// Moves the bottom UI to the top UI's sibling index after recording both original indices.
        /// Then puts the blackout curtain under the target parent, fades it in and slides the card
        /// in.
        /// </summary>
        private void ClassicControlsHighlightingAnimInit ( ) {
            _uiClassicBottomUiOriginalSibling = _uiClassicBottomUiTransform.GetSiblingIndex( );
            _uiClassicBottomUiTransform.SetSiblingIndex(_uiClassicTopUiTransform.GetSiblingIndex( ));

            _uiClassicHighlightBlackoutOriginalSibling = _uiClassicHighlightBlackoutCurtainTransform.GetSiblingIndex( );

            _respawnButton.gameObject.SetActive(true);
            _uiClassicHighlightBlackoutCurtainTransform.SetParent(_uiClassicHighlightTargetParent);
            _uiClassicHighlightBlackoutCurtainTransform.gameObject.SetActive(true);

            _uiClassicHighlightBlackoutCurtainImage.DOFade(_uiClassicHighlightCurtainInitFade, _uiClassicHighlightCurtainFadeDuration);
            FadeSlideParent(true);
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
        }

        /// <summary>
        /// Restores the bottom UI index, moves the curtain back to its parent and index, stops the
        /// highlight routine, hides every target text, fades the curtain and advances.
        /// </summary>
        private void ClassicControlsHighlightingAnimEnd ( ) {
            _uiClassicBottomUiTransform.SetSiblingIndex(_uiClassicBottomUiOriginalSibling);
            _uiClassicHighlightBlackoutCurtainTransform.gameObject.SetActive(false);
            _respawnButton.gameObject.SetActive(false);
            _uiClassicHighlightBlackoutCurtainTransform.SetParent(_uiClassicHighlightBlackoutCurtainParent);
            _uiClassicHighlightBlackoutCurtainTransform.SetSiblingIndex(_uiClassicHighlightBlackoutOriginalSibling);
            StopCoroutine(_uiClassicHighlightRoutine);

            _uiClassicHighlightTargetsList.ForEach(( ClassicControlsHighlTargetsWithText targetObj ) => {
                targetObj.UiClassicHighlightTextGameObject.SetActive(false);
            });

            _uiClassicHighlightBlackoutCurtainImage.DOFade(_uiClassicHighlightCurtainEndFade, _uiClassicHighlightCurtainFadeDuration);

            _isCurrentStepInProgress = false;
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
            _uiClassicHighlightInitDone = false;
        }

        /// <summary>
        /// Goes through the targets in list order. Each step shows its text, puts the curtain at
        /// the target's sibling index plus the offset, and waits. Later siblings draw over earlier
        /// ones, so a target at index 4 with offset 1 puts the curtain at 5, drawn over the target.
        /// Texts stay visible until the End method hides them.
        /// </summary>
        private IEnumerator ClassicControlsHighlightingCoroutine ( ) {

            for (int i = 0; i < _uiClassicHighlightTargetsList.Count; i++) {

                if (!_isCurrentStepInProgress || _currentClassicTutorialStep != ClassicTutorialSteps.ColorAndZoom) {
                    yield break;
                }

                var targetTransformWithText = _uiClassicHighlightTargetsList[i];

                int targetSiblingIndex = targetTransformWithText.UiClassicHighlightTargetTransform.GetSiblingIndex();

                targetTransformWithText.UiClassicHighlightTextGameObject.SetActive(true);
                _uiClassicHighlightBlackoutCurtainTransform.SetSiblingIndex(targetSiblingIndex + _uiClassicHighlightSiblingOffset);

                yield return new WaitForSeconds(_uiClassicHighlightOnStepWaitTime);
            }
        }

        private bool ClassicControlsHighlightingAnim ( ) {
            if (!_uiClassicHighlightInitDone && _isCurrentStepInProgress) {
                _uiClassicHighlightInitDone = true;
                ClassicControlsHighlightingAnimInit( );
                _uiClassicHighlightRoutine = StartCoroutine(ClassicControlsHighlightingCoroutine( ));
                Debug.Log("ClassicControlsHighlightingAnim INIT");
            }

            return GetSwipe;
        }
        #endregion

        #region FINAL TIPS METHODS
        /// <summary>
        /// Shows the final tips slide and hides the control buttons. If the tutorial is not yet
        /// stored as done, the slide is made taller for the reward text, and the reward and
        /// completion are stored.
        /// </summary>
        private void FinalTipsInit ( ) {
            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            FadeSlideParent(true);
            _finalTipsInitDone = true;
            SwitchControlsButtonsFade(false);
            _tutorialPlayButton.gameObject.SetActive(true);

            if (GameValues.TutorialDone) {
                return;
            }

            // The stored height is raised for this tween and lowered again in the completion
            // callback, so the slide's configured value is the same afterwards.
            _slidesArray[(int)_currentClassicTutorialStep].ParentSlideHeight += _finalTipsTextExtraHeight;

            CheckAndChangeParentHeight(_slidesArray[(int)_currentClassicTutorialStep], ( ) => {
                _slidesArray[(int)_currentClassicTutorialStep].ParentSlideHeight -= _finalTipsTextExtraHeight;
            }
            );

            _rewardText.SetActive(true);
            GameValues.SetTutorialRewarded( );
            GameValues.SetTutorialCompleted( );
        }

        /// <summary>
        /// Slides the card out, then advances and hides the reward text. Going backward also brings
        /// the control buttons back.
        /// </summary>
        private void FinalTipsEnd ( ) {
            _isCurrentStepInProgress = false;
            _finalTipsInitDone = false;

            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], ( ) => {
                MoveNextClassicStep( );
                _rewardText.SetActive(false);
            }
            );

            if (_lastResultSwipeEnum != _expectedSwipeBackwardReturnState) {
                return;
            }

            SwitchControlsButtonsFade(true);
        }

        private bool FinalTips ( ) {
            if (!_finalTipsInitDone && _isCurrentStepInProgress) {
                FinalTipsInit( );
            }

            return GetSwipe;
        }
        #endregion

        #region TUTORIAL REWARD METHODS
        /// <summary>
        /// Fades the slide parent out and shows the reward pop-up over the blue curtain. Also hides
        /// the back button and the dots.
        /// </summary>
        private void SetTutorialReward ( ) {
            FadeSlideParent(false);
            _rewardPopUpGameObject.SetActive(true);
            _blueCurtainGameObject.SetActive(true);

            _uiControlLeftButton.GetComponent<Image>( ).DOFade(0, _slideAppearDuration).OnStart(( ) => {
                _uiControlLeftButton.interactable = false;
            });

            SlideScaleAppear(_slidesArray[(int)_currentClassicTutorialStep]);
            _lighersParentGameObject.SetActive(false);
        }

        private void TutorialRewardEnd ( ) {
            _rewardPopUpGameObject.SetActive(false);
            _blueCurtainGameObject.SetActive(false);
            SlideScaleDisappear(_slidesArray[(int)_currentClassicTutorialStep], MoveNextClassicStep);
        }

        /// <summary>
        /// TutorialRewardEnd does not clear _rewardInitDone, so SetTutorialReward runs at most once
        /// per component.
        /// </summary>
        private bool TutorialReward ( ) {
            if (!_rewardInitDone) {
                _rewardInitDone = true;
                SetTutorialReward( );
            }

            return GetSwipe;
        }
        #endregion

        #region BUTTON SLIDE CONTROLS
        public void ChangeAllButonsInteractable ( bool setValue ) {
            _uiControlLeftButton.interactable = setValue;
            _uiControlRightButton.interactable = setValue;
        }

        /// <summary>
        /// Called by the control buttons with a SwipeEnum value as an int. The press becomes
        /// pending after _moveActionDelay, and both buttons become interactable again after that
        /// delay plus twice the slide appear duration. For example, with 0.2 s and 0.5 s that is at
        /// 0.2 s and at 1.2 s.
        /// </summary>
        public void UiControlButtonClick ( int enumValue ) {

            CustomInvoke(( ) => {
                _thisResultSwipeEnum = (SwipeEnum)enumValue;
            }, _moveActionDelay);

            CustomInvoke(( ) => {
                ChangeAllButonsInteractable(true);
            }, _moveActionDelay + _slideAppearDuration * 2);
        }

        /// <summary>
        /// Accepts a pending press only if it equals the expected forward or backward value. That
        /// press then becomes the last result and the pending value is cleared. Any other pending
        /// value is left in place and the method returns false.
        /// </summary>
        private bool CheckButtons ( ) {

            if (_thisResultSwipeEnum != _expectedSwipeForwardReturnState && _thisResultSwipeEnum != _expectedSwipeBackwardReturnState) {
                return false;
            }
            else {
                _lastResultSwipeEnum = _thisResultSwipeEnum;
                _thisResultSwipeEnum = SwipeEnum.NotYet;
                return true;
            }
        }
        #endregion

        #region CUSTOM INVOKE METHODS
        /// <summary>
        /// Delayed calls run as coroutines on this component, so StopAllCoroutines, deactivating
        /// the GameObject or destroying the component cancels them. WaitForSeconds counts scaled
        /// time.
        /// </summary>
        private void CustomInvoke ( Action<GameControlsPathPointClass> targetAction, GameControlsPathPointClass param, float invokeDelay ) {
            StartCoroutine(CustomInvokeCoroutine(targetAction, param, invokeDelay));
        }

        private IEnumerator CustomInvokeCoroutine ( Action<GameControlsPathPointClass> targetAction, GameControlsPathPointClass param, float invokeDelay ) {
            yield return new WaitForSeconds(invokeDelay);
            targetAction.Invoke(param);
        }

        private void CustomInvoke ( Action targetAction, float invokeDelay ) {
            StartCoroutine(CustomInvokeCoroutine(targetAction, invokeDelay));
        }

        private IEnumerator CustomInvokeCoroutine ( Action targetAction, float invokeDelay ) {
            yield return new WaitForSeconds(invokeDelay);
            targetAction.Invoke( );
        }
        #endregion

        #region CHALLENGE RULES METHODS
        /// <summary>
        /// On the first rules step, the back button fades out and is disabled.
        /// </summary>
        private void ChallengeRulesAnimInit ( ) {
            FadeSlideParent(true);
            _challengeRulesPrefabsParent.SetActive(true);
            SlideScaleAppear(_challengeSlidesArray[(int)_currentChallengeTutorialStep]);
            ChallengeRulesUnspawnAllShapes( );
            _challengeRulesParentGameObject.SetActive(true);

            if (_currentChallengeTutorialStep == ChallengeTutorialSteps.ChallengeModeRulesFirst) {
                _uiControlLeftButton.GetComponent<Image>( ).DOFade(0, _slideAppearDuration / 2f).OnStart(( ) => {
                    _uiControlLeftButton.interactable = false;
                });
            }
        }

        /// <summary>
        /// Stops the shape routine, hides the shapes, fades the background, slides the card out and
        /// advances. Leaving the first rules step gives the back button back.
        /// </summary>
        private void ChallengeRulesAnimEnd ( ) {
            StopCoroutine(_challengeRulesRoutine);
            ChallengeRulesUnspawnAllShapes( );
            BackGroundImage.DOFade(BgOutValue, BgDuration);
            _challengeRulesPrefabsParent.SetActive(false);
            _isCurrentStepInProgress = false;
            SlideScaleDisappear(_challengeSlidesArray[(int)_currentChallengeTutorialStep], MoveNextChallengeStep);
            _challengeRulesInitDone = false;
            _challengeRulesParentGameObject.SetActive(false);

            if (_currentChallengeTutorialStep == ChallengeTutorialSteps.ChallengeModeRulesFirst) {

                _uiControlLeftButton.GetComponent<Image>( ).DOFade(1, _slideAppearDuration / 2f).OnStart(( ) => {
                    _uiControlLeftButton.interactable = true;
                });
            }
        }

        /// <summary>
        /// Moves the current shape ShapeMoveSteps times and hides its shadow on the last move. Then
        /// waits the completion time and replays the step's shapes while the step is in progress.
        /// </summary>
        private IEnumerator ChallengeRulesCoroutine ( ChallengeRulesShapeClass targetShapeClass ) {

            int maxIndex = targetShapeClass.ShapeMoveSteps;

            for (int i = 0; i < maxIndex; i++) {

                targetShapeClass.MoveShape( );

                if (i + 1 == maxIndex) {
                    targetShapeClass.ShadowShapeGameObject.SetActive(false);
                }

                yield return new WaitForSeconds(_challengeRulesStepWaitTime);
            }

            yield return new WaitForSeconds(_challengeRulesOnCompleteWaitTime);

            if (_isCurrentStepInProgress) {
                ChallengeRulesShapeAppear( );
            }
        }

        private void ChallengeRulesUnspawnAllShapes ( ) {

            foreach (var item in _challengeRulesShapeClassArray) {
                item.ShapeGameObject.SetActive(false);
                item.ShadowShapeGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides all rule shapes, shows the shapes of earlier rules at their shadow start
        /// positions, and animates the current one. The index is the step minus one: on
        /// ChallengeModeRulesThird (3), shapes 0 and 1 stand still and shape 2 moves.
        /// </summary>
        private void ChallengeRulesShapeAppear ( ) {

            if (!_isCurrentStepInProgress) {
                return;
            }

            ChallengeRulesUnspawnAllShapes( );

            for (int i = 0; i < (int)_currentChallengeTutorialStep - 1; i++) {

                var passiveObject = _challengeRulesShapeClassArray[i];

                passiveObject.ShapeGameObject.SetActive(true);
                passiveObject.ShapeGameObject.transform.position = passiveObject.ShadowShapeStartPositionVector3;
            }

            var cur = _challengeRulesShapeClassArray[(int)_currentChallengeTutorialStep - 1];
            cur.InitShape( );
            _challengeRulesRoutine = StartCoroutine(ChallengeRulesCoroutine(cur));
        }

        private bool ChallengeRulesAnim ( ) {
            if (!_challengeRulesInitDone && _isCurrentStepInProgress) {
                ChallengeRulesAnimInit( );
                ChallengeRulesShapeAppear( );
                _challengeRulesInitDone = true;
            }

            return GetSwipe;
        }
        #endregion

        #region CONTROLS HIGHLIGHT METHODS
        /// <summary>
        /// Tweens the progress bar fill to the in or out value over the slide appear duration.
        /// </summary>
        private void ControlsHighlightingChangeProgressBarFill ( bool inOut ) {
            DOTween.To(( ) => _uiHighlightProgressBarImage.fillAmount, ( float value ) => _uiHighlightProgressBarImage.fillAmount = value, inOut ? _uiHighlightProgressBarInProgress : _uiHighlightProgressBarOutProgress, _slideAppearDuration);
        }

        /// <summary>
        /// Hides the dots, records the sibling indices, puts the top UI at the tutorial canvas
        /// index plus the offset, and moves the curtain under the target parent before fading it
        /// in. The slide parent fades out while the slide scales in, the control buttons hide and
        /// the progress bar fills.
        /// </summary>
        private void ControlsHighlightingAnimInit ( ) {
            _lighersParentGameObject.SetActive(false);

            _uiHighlightTopUiOriginalSibling = _uiHighlightTopUiTransform.GetSiblingIndex( );
            _uiHighlightBlackoutOriginalSibling = _uiHighlightBlackoutCurtainTransform.GetSiblingIndex( );

            int startSiblingIndex = _uiHighlightTutorialCanvasTransform.GetSiblingIndex();
            _uiHighlightTopUiTransform.SetSiblingIndex(startSiblingIndex + _uiHighlightSiblingOffset);

            _uiHighlightBlackoutCurtainTransform.SetParent(_uiHighlightTargetParent);

            _uiHighlightBlackoutCurtainTransform.gameObject.SetActive(true);

            _uiHighlightBlackoutCurtainImage.DOFade(_uiHighlightCurtainInitFade, _uiHighlightCurtainFadeDuration);
            FadeSlideParent(false);
            SlideScaleAppear(_challengeSlidesArray[(int)_currentChallengeTutorialStep]);

            SwitchControlsButtonsFade(false);
            ControlsHighlightingChangeProgressBarFill(true);
        }

        /// <summary>
        /// Reverses the init: bar to its out value, curtain back to its parent, both sibling
        /// indices restored, routine stopped, texts hidden and curtain faded; then slides out and
        /// advances. Going backward also brings the control buttons back.
        /// </summary>
        private void ControlsHighlightingAnimEnd ( ) {
            ControlsHighlightingChangeProgressBarFill(false);
            _uiHighlightBlackoutCurtainTransform.gameObject.SetActive(false);
            _uiHighlightBlackoutCurtainTransform.SetParent(_uiHighlightBlackoutCurtainParent);
            _uiHighlightTopUiTransform.SetSiblingIndex(_uiHighlightTopUiOriginalSibling);
            _uiHighlightBlackoutCurtainTransform.SetSiblingIndex(_uiHighlightBlackoutOriginalSibling);
            StopCoroutine(_uiHighlightRoutine);

            _uiHighlightTargetsList.ForEach(( ControlsHighlTargetsWithText targetObj ) => {
                targetObj.UiHighlightTextGameObject.SetActive(false);
            });

            _uiHighlightBlackoutCurtainImage.DOFade(_uiHighlightCurtainEndFade, _uiHighlightCurtainFadeDuration);

            _isCurrentStepInProgress = false;
            SlideScaleDisappear(_challengeSlidesArray[(int)_currentChallengeTutorialStep], MoveNextChallengeStep);
            _uiHighlightInitDone = false;

            if (_lastResultSwipeEnum != _expectedSwipeBackwardReturnState) {
                return;
            }

            SwitchControlsButtonsFade(true);
        }

        /// <summary>
        /// Same walk as the classic highlight, but limited to the ChallengeModeUi step.
        /// </summary>
        private IEnumerator ControlsHighlightingCoroutine ( ) {

            foreach (var target in _uiHighlightTargetsList) {

                if (!_isCurrentStepInProgress || _currentChallengeTutorialStep != ChallengeTutorialSteps.ChallengeModeUi) {
                    break;
                }

                int targetSiblingIndex = target.UiHighlightTargetTransform.GetSiblingIndex();

                target.UiHighlightTextGameObject.SetActive(true);
                _uiHighlightBlackoutCurtainTransform.SetSiblingIndex(targetSiblingIndex + _uiHighlightSiblingOffset);

                yield return new WaitForSeconds(_uiHighlightOnStepWaitTime);
            }
        }

        private bool ControlsHighlightingAnim ( ) {
            if (!_uiHighlightInitDone && _isCurrentStepInProgress) {
                ControlsHighlightingAnimInit( );
                _uiHighlightInitDone = true;
                _uiHighlightRoutine = StartCoroutine(ControlsHighlightingCoroutine( ));
            }

            return GetSwipe;
        }
        #endregion

        /// <summary>
        /// Skips when the target dot's IsTurnedOn is set; that flag is serialized and ChangeFade
        /// does not write it. Otherwise the first Count minus (int)_startSlideClassicTutorialStep
        /// dots are dimmed and the target is lit. For example, with five dots and a start step of
        /// 1, dots 0 to 3 are dimmed.
        /// </summary>
        private void SwitchChallengeDotLight ( int index ) {

            if (_lighersClassesList[index].IsTurnedOn) {
                return;
            }

            for (int i = 0; i < _lighersClassesList.Count - (int)_startSlideClassicTutorialStep; i++) {

                _lighersClassesList[i].ChangeFade(false);
            }

            _lighersClassesList[index].ChangeFade(true);
        }

        /// <summary>
        /// Challenge counterpart of MoveNextClassicStep; the lit dot is the step minus one.
        /// </summary>
        private void MoveNextChallengeStep ( ) {
            _thisResultSwipeEnum = SwipeEnum.NotYet;

            if (_lastResultSwipeEnum == _expectedSwipeBackwardReturnState) {

                _currentChallengeTutorialStep--;
            }
            else {

                _currentChallengeTutorialStep++;
            }

            _isCurrentStepInProgress = true;

            if (_currentChallengeTutorialStep > _finalChallengeTutorialSlide || _currentChallengeTutorialStep <= 0) {
                return;
            }

            SwitchChallengeDotLight((int)_currentChallengeTutorialStep - 1);
        }

        /// <summary>
        /// Spawns the two pointer arrows under their anchors and moves the back button to the local
        /// position of the parent picked by aspect. The button is not reparented.
        /// </summary>
        private List<GameObject> ActionInLastSlideInChallengeTutorial ( ) {
            GameObject leftArrow = Instantiate(_pointerArrowPrefabLeft, _leftArrowPos);
            GameObject rightArrow = Instantiate(_pointerArrowPrefabRight, _rightArrowPos);
            _uiControlLeftButton.GetComponent<RectTransform>( ).localPosition = GetLastSlideBackBtnParent( ).localPosition;
            _lastSlideArrowsSpawned = true;

            List<GameObject> listGO = new List<GameObject>();
            listGO.Add(leftArrow);
            listGO.Add(rightArrow);

            return listGO;
        }

        private void ClearGoPointerArrows ( List<GameObject> listGo ) {

            foreach (var item in listGo) {

                Destroy(item);
            }
        }

        /// <summary>
        /// Sets the left, right and play buttons to activeFirst, waits _delayBetweenBtnInstantiate,
        /// then sets them to activeAfterDelay. Called with (false, true), it hides them briefly and
        /// shows them again.
        /// </summary>
        private IEnumerator OnOffButtons ( bool activeFirst, bool activeAfterDelay ) {

            _uiControlLeftButton.gameObject.SetActive(activeFirst);
            _uiControlRightButton.gameObject.SetActive(activeFirst);
            _challengeBtnPlay.gameObject.SetActive(activeFirst);

            yield return new WaitForSeconds(_delayBetweenBtnInstantiate);

            _uiControlLeftButton.gameObject.SetActive(activeAfterDelay);
            _uiControlRightButton.gameObject.SetActive(activeAfterDelay);
            _challengeBtnPlay.gameObject.SetActive(activeAfterDelay);
        }

        /// <summary>
        /// Acts only on the last challenge slide. Destroys the arrows, shows the buttons again
        /// after the delay, and puts both control buttons back at the y recorded from the right
        /// button, keeping their x.
        /// </summary>
        public void DestroyArrows ( ) {

            if (_isLastSlideActive) {

                ClearGoPointerArrows(_pointerArrowListGO);
                StartCoroutine(OnOffButtons(false, true));
                _uiControlLeftButton.GetComponent<RectTransform>( ).localPosition =
                        new Vector2(_uiControlLeftButton.GetComponent<RectTransform>( ).localPosition.x,
                        _uiControlButtonsStartPos.y);
                _uiControlRightButton.GetComponent<RectTransform>( ).localPosition =
                        new Vector2(_uiControlRightButton.GetComponent<RectTransform>( ).localPosition.x,
                        _uiControlButtonsStartPos.y);
                _isLastSlideActive = false;
            }
        }

        /// <summary>
        /// Acts only on ChallengeModeRulesThird.
        /// </summary>
        public void GoOnLastSlide ( ) {
            if (_currentChallengeTutorialStep == ChallengeTutorialSteps.ChallengeModeRulesThird) {
                StartCoroutine(OnOffButtons(false, true));
            }
        }

        /// <summary>
        /// Compares the camera aspect with exact float equality. Any other aspect, including one
        /// that differs only by rounding, gets the default parent.
        /// </summary>
        private Transform GetLastSlideBackBtnParent ( ) {
            if (_mainCam.aspect == 0.5625f) {
                return _parentForBackBtnInLastSlide9ON16;
            }
            else if (_mainCam.aspect == 0.75f) {
                return _parentForBackBtnInLastSlide3ON4;
            }
            else if (_mainCam.aspect == 0.6666667f) {
                return _parentForBackBtnInLastSlide3ON2;
            }
            else {
                return _parentForBackBtnInLastSlideDefault;
            }
        }
        #region CHALLENGE TUTORIAL UPDATE
        /// <summary>
        /// Challenge driver: handles one step per tick, then waits _updateInterval.
        /// </summary>
        private IEnumerator ChallengeTutorialUpdate ( ) {
            while (true) {
                switch (_currentChallengeTutorialStep) {
                    // Entry records a forward result, moves straight to the first rules step and
                    // hides the slide parent. The rules tick shows the slide parent again.
                    case ChallengeTutorialSteps.Entry:
                        _lastResultSwipeEnum = _expectedSwipeForwardReturnState;
                        MoveNextChallengeStep( );
                        _slideParentRectTransform.gameObject.SetActive(false);
                        break;
                    // Every tick on this step also waits _delayBetweenSlideParentInstantiate
                    // before showing the slide parent again.
                    case ChallengeTutorialSteps.ChallengeModeRulesFirst:
                        _uiControlLeftButton.enabled = false;
                        if (ChallengeRulesAnim( )) {
                            ChallengeRulesAnimEnd( );
                        }

                        yield return new WaitForSeconds(_delayBetweenSlideParentInstantiate);
                        _slideParentRectTransform.gameObject.SetActive(true);
                        break;
                    case ChallengeTutorialSteps.ChallengeModeRulesSecond:
                    case ChallengeTutorialSteps.ChallengeModeRulesThird:
                        // Recorded on every tick so DestroyArrows can restore the control buttons.
                        // The arrow flag is cleared for the next visit of the last slide.
                        _uiControlButtonsStartPos = _uiControlRightButton.GetComponent<RectTransform>( ).localPosition;
                        _lastSlideArrowsSpawned = false;
                        _uiControlLeftButton.enabled = true;
                        if (ChallengeRulesAnim( )) {
                            ChallengeRulesAnimEnd( );
                        }
                        break;
                    // Spawns the arrows once per visit, then runs the highlight. A finished
                    // highlight advances the step to End.
                    case ChallengeTutorialSteps.ChallengeModeUi:
                        _isLastSlideActive = true;
                        if (!_lastSlideArrowsSpawned) {
                            _pointerArrowListGO = ActionInLastSlideInChallengeTutorial( );
                        }
                        if (ControlsHighlightingAnim( )) {
                            ControlsHighlightingAnimEnd( );
                        }
                        break;

                    // End, or any value not listed above, tears the tutorial down.
                    case ChallengeTutorialSteps.End:
                    default:
                        KillScript( );
                        break;
                }

                yield return new WaitForSeconds(_updateInterval);
            }
        }
        #endregion
        #endregion

        #region PLACE ON LOOP START CLASS
        /// <summary>
        /// Pair used by the right decision loop: while the loop runs, TargetGameObject is parented
        /// under TargetTransform.
        /// </summary>
        [Serializable]
        private class PlaceOnLoopStart {
            [SerializeField]
            internal Transform TargetTransform;
            [SerializeField]
            internal GameObject TargetGameObject;
        }
        #endregion
        #region SCORING PATH POINT CLASS
        /// <summary>
        /// Scoring path point. UiPoint chooses the camera that ScreenToWorldPointer uses.
        /// </summary>
        [Serializable]
        private class ScoringPathPointClass {
            [SerializeField]
            internal bool MoveAfter;
            [SerializeField]
            internal bool UiPoint;
            [SerializeField]
            internal bool DropAnim;
            [SerializeField]
            internal Transform PathTransform;
        }
        #endregion

        #region GAME CONTROLS PATH POINT CLASS
        /// <summary>
        /// Game controls path point. The flags choose the actions run on arrival, and the vectors
        /// give the change applied on arrival to the shape and to its ghost.
        /// </summary>
        [Serializable]
        private class GameControlsPathPointClass {
            [SerializeField]
            internal bool RotateAfter;
            [SerializeField]
            internal bool MoveAfter;
            [SerializeField]
            internal bool DropAfter;
            [SerializeField]
            internal bool UiPoint;
            [SerializeField]
            internal bool DropAnim;
            [SerializeField]
            internal Vector3 GameControlsShapeMoveDirection;
            [SerializeField]
            internal Vector3 GameControlsShapeRotateAngle;
            [SerializeField]
            internal Vector3 GameControlsGhostShapeMoveDirection;
            [SerializeField]
            internal Vector3 GameControlsGhostShapeRotateAngle;
            [SerializeField]
            internal Transform PathTransform;
        }
        #endregion

        #region RIGHT DECISION PATH POINT CLASS
        /// <summary>
        /// Right decision path point; UiPoint chooses the projection camera as for the other path
        /// points.
        /// </summary>
        [Serializable]
        private class RightDecisionPathPointClass {
            [SerializeField]
            internal bool AppearOnTheFieldAfter;
            [SerializeField]
            internal bool MoveAfter;
            [SerializeField]
            internal bool UiPoint;
            [SerializeField]
            internal Transform PathTransform;
        }
        #endregion

        #region GAME OVER SHAPE CLASS
        /// <summary>
        /// Game over demo shape. InitShape puts it at its start position and shows it; MoveShape
        /// adds one step, and GameOverCoroutine calls it ShapeMoveSteps times.
        /// </summary>
        [Serializable]
        private class GameOverShapeClass {
            [SerializeField]
            internal GameObject ShapeGameObject;
            [SerializeField]
            internal Vector3 ShapeStartPositionVector3;
            [SerializeField]
            internal Vector3 RealShapeMoveStepVector3;
            [SerializeField]
            internal int ShapeMoveSteps;
            [SerializeField]
            internal float CurrentShapeWaitTime;
            internal void InitShape ( ) {
                ShapeGameObject.transform.position = ShapeStartPositionVector3;
                ShapeGameObject.SetActive(true);
            }

            internal void MoveShape ( ) {
                ShapeGameObject.transform.position += RealShapeMoveStepVector3;
            }
        }
        #endregion

        #region CLASSIC CONTROLS HIGHLIGHT TARGETS WITH TEXT CLASS
        [Serializable]
        private class ClassicControlsHighlTargetsWithText {
            [SerializeField]
            internal Transform UiClassicHighlightTargetTransform;
            [SerializeField]
            internal GameObject UiClassicHighlightTextGameObject;
        }
        #endregion

        #region SLIDES CLASS
        /// <summary>
        /// Per-slide layout settings read by the slide tween helpers.
        /// </summary>
        [Serializable]
        private class SlidesClass {
            [SerializeField]
            internal GameObject SlideGameObject;
            /// <summary>
            /// Target height of the slide parent. FinalTipsInit raises it for one tween and lowers
            /// it again afterwards.
            /// </summary>
            [Header("Height Parameters")]
            [SerializeField]
            internal float ParentSlideHeight;
            [SerializeField]
            internal float UiParentHeight;
            /// <summary>
            /// Anchored y for the tutorial UI parent.
            /// </summary>
            [SerializeField]
            internal float UiParentPosition;
            [SerializeField]
            internal float ParentSlideHeightChangeDuration;
            [SerializeField]
            internal AnimationCurve ParentSlideHeightChangeAnimationCurve;
            [Header("Move Parameters")]
            [SerializeField]
            internal DestinationEnum ParentSlidePositionDestination;
            [SerializeField]
            internal float ParentSlideTweenDelay;
            [SerializeField]
            internal float ParentSlideHeightMoveDuration;
            [SerializeField]
            internal AnimationCurve ParentSlideMoveAnimationCurve;
        }
        #endregion

        #region CHALLENGE RULES SHAPE CLASS
        /// <summary>
        /// Rule demo shape paired with a shadow object; ChallengeRulesCoroutine hides the shadow on
        /// the shape's last move.
        /// </summary>
        [Serializable]
        private class ChallengeRulesShapeClass {
            [SerializeField]
            internal GameObject ShapeGameObject;
            [SerializeField]
            internal GameObject ShadowShapeGameObject;
            [SerializeField]
            internal Vector3 ShapeStartPositionVector3;
            [SerializeField]
            internal Vector3 ShadowShapeStartPositionVector3;
            [SerializeField]
            internal Vector3 RealShapeMoveStepVector3;
            [SerializeField]
            internal int ShapeMoveSteps;
            internal void InitShape ( ) {
                ShapeGameObject.transform.position = ShapeStartPositionVector3;
                ShapeGameObject.SetActive(true);
                ShadowShapeGameObject.transform.position = ShadowShapeStartPositionVector3;
                ShadowShapeGameObject.SetActive(true);
            }

            internal void MoveShape ( ) {
                ShapeGameObject.transform.position += RealShapeMoveStepVector3;
            }
        }
        #endregion

        #region CONTROLS HIGHLIGHT TARGETS WITH TEXT CLASS
        [Serializable]
        private class ControlsHighlTargetsWithText {
            [SerializeField]
            internal Transform UiHighlightTargetTransform;
            [SerializeField]
            internal GameObject UiHighlightTextGameObject;
        }
        #endregion

        #region LIGHTERS CLASS
        /// <summary>
        /// Progress dot. ChangeFade enables or disables its Image and leaves IsTurnedOn unchanged.
        /// </summary>
        [Serializable]
        private class LightersClass {
            [SerializeField]
            internal bool IsTurnedOn;
            [SerializeField]
            internal Image DotLightersImage;
            internal void ChangeFade ( bool onOffValue ) {
                DotLightersImage.enabled = onOffValue;
            }
        }
        #endregion

        #region DESTINATION ENUM
        /// <summary>
        /// Index into _slideParentDestinationTransformsArray.
        /// </summary>
        private enum DestinationEnum {
            Top, TopMiddle, Middle, Bottom
        }
        #endregion

        #region CLASSIC TUTORIAL STEP ENUM
        /// <summary>
        /// Cast to int, indexes _slidesArray. Members run from 0 to 7 and End is 9, so stepping
        /// forward from FinalTips gives 8, which has no named member.
        /// </summary>
        private enum ClassicTutorialSteps {
            Entry,
            YourGoal,
            GameControls,
            RightDecision,
            ScoringStep,
            GameOver,
            ColorAndZoom,
            FinalTips,
            End = 9,
        }
        #endregion

        #region CHALLENGE TUTORIAL STEP ENUM
        /// <summary>
        /// Cast to int, indexes _challengeSlidesArray; minus one, it indexes the rules shapes and
        /// the dots.
        /// </summary>
        private enum ChallengeTutorialSteps {
            Entry,
            ChallengeModeRulesFirst,
            ChallengeModeRulesSecond,
            ChallengeModeRulesThird,
            ChallengeModeUi,
            End
        }
        #endregion
    }
}
