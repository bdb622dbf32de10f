/*
 * Fills and shows the level intro panel, which has a level-number line and an objective line. The
 * objective line is formatted from one of two serialized pattern sets, one for time-limited levels
 * and one for block-count-limited levels. Each Init method sets the parameter texts, formats the
 * objective, then activates the object, and AnimationEnded deactivates it again. The level number
 * is read from GameManager.Instance.LevelConfig, so that must be available before either Init
 * runs.
 */
using System;
using GameControl;
using MenuScripts;
using TMPro;
using UnityEngine;

public class LevelObjective : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI objectiveText;
    [SerializeField] private ObjectiveTextParsLimitedByTime objectiveTextPars_limitByTime;
    [SerializeField] private ObjectiveTextParsLimitedByBlocksCount objectiveTextPars_limitByBlocksCount;

    /// <summary>
    /// The level number fills {0}, so level 7 gives "level 7".
    /// </summary>
    [SerializeField] private string levelTextPattern = "level {0}";

    public ObjectiveTextParsLimitedByTime ObjectiveTextPars_limitByTime {
        get {
            return objectiveTextPars_limitByTime;
        }
    }

    public ObjectiveTextParsLimitedByBlocksCount ObjectiveTextPars_limitByBlocksCount {
        get {
            return objectiveTextPars_limitByBlocksCount;
        }
    }

    [Serializable]
    public class ObjectiveTextPars {
        [Multiline] public string ObjectiveTextPattern;
    }

    [Serializable]
    public class ObjectiveTextParsLimitedByTime : ObjectiveTextPars {
        public TextMeshProParameterWithTag NecessaryScore = new TextMeshProParameterWithTag();
        public TextMeshProParameterWithTag TimeLimit = new TextMeshProParameterWithTag();

        public string GetObjectiveText() {
            // Each value goes into the pattern as returned by GetTextWrappedInTag. The pattern
            // supplies the wording and the parameters supply the formatting around each value.
            return string.Format(ObjectiveTextPattern, NecessaryScore.GetTextWrappedInTag(), TimeLimit.GetTextWrappedInTag());
        }
    }

    [Serializable]
    public class ObjectiveTextParsLimitedByBlocksCount : ObjectiveTextPars {
        public TextMeshProParameterWithTag NecessaryScore = new TextMeshProParameterWithTag();
        public TextMeshProParameterWithTag BlocksCountLimit = new TextMeshProParameterWithTag();

        public string GetObjectiveText() {
            return string.Format(ObjectiveTextPattern, NecessaryScore.GetTextWrappedInTag(), BlocksCountLimit.GetTextWrappedInTag());
        }
    }

    private void InitLevelNumberText() {
        // Reads the level number from the GameManager singleton each time it is called, so the
        // text follows whichever level config is current.
        levelText.text = string.Format(levelTextPattern, GameManager.Instance.LevelConfig.LevelNumber);
    }

    public void Init_limitedByTime(int necessaryScore, float timeLimit) {
        InitLevelNumberText();

        // For example, 3725.5 seconds becomes "01h:02m:05s:500ms", with each field zero-padded to
        // the width in the format string.
        TimeSpan time = TimeSpan.FromSeconds(timeLimit);
        string limitText = string.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms",
                                         time.Hours,
                                         time.Minutes,
                                         time.Seconds,
                                         time.Milliseconds);

        // The parameter texts are set before GetObjectiveText runs, because it formats whatever
        // text the parameters hold at that moment.
        objectiveTextPars_limitByTime.NecessaryScore.Text = necessaryScore.ToString();
        objectiveTextPars_limitByTime.TimeLimit.Text = limitText;

        objectiveText.text = objectiveTextPars_limitByTime.GetObjectiveText();

        // The panel is activated last, so it appears with both lines already filled in.
        gameObject.SetActive(true);
    }

    public void Init_limitedByBlocksCount(int necessaryScore, int blocksCountLimit) {
        InitLevelNumberText();

        // The same steps as the time-limited case, except that the limit is shown as a plain
        // integer.
        objectiveTextPars_limitByBlocksCount.NecessaryScore.Text = necessaryScore.ToString();
        objectiveTextPars_limitByBlocksCount.BlocksCountLimit.Text = blocksCountLimit.ToString();

        objectiveText.text = objectiveTextPars_limitByBlocksCount.GetObjectiveText();

        gameObject.SetActive(true);
    }

    public void AnimationEnded() {
        gameObject.SetActive(false);
    }
}
