/*
 * Drives one chapter entry in the menu from saved chapter data. On Start it finds the ChapterData
 * whose ChapterNum equals chapterNum and copies its visible, open and completed flags. It then
 * shows the lock or unlock object, toggles the VisibleGameObject list and registers its
 * RectTransform in MenuController's bttn list. For the last chapter, once completed challenge
 * levels equal GameConstants.LastChallengeLevelNumber, both lock objects are hidden and the final
 * text slide is shown.
 */
using System.Collections.Generic;
using GameControl;
using MenuScripts;
using UnityEngine;

public class ChapterValue : MonoBehaviour
{
    public int chapterNum = 1;

    public bool isVisibleChapter;
    public bool isOpenChapter;
    public bool isChapterCompleted;

    public bool InDevelopment;

    public List<LevelValue> LevelsLst = new List<LevelValue>();
    public List<GameObject> VisibleGameObject;

    public bool IsLastChapter;

    public GameObject LockObject;
    public GameObject UnlockObject;
    [Header("Components")]
    [SerializeField]RectTransform _rectTransform;

    private void Start()
    {
        LoadSaveFromMemory();
    }

    private void ReloadValues()
    {
        // InDevelopment keeps the chapter locked even when saved data marks it open.
        if (isOpenChapter && !InDevelopment)
        {
            UnlockChapter();
        }
        else
        {
            LockChapter();
        }
        MenuController instance = MenuController.Instance;
        if (isVisibleChapter)
        {
            OnOffChapterVisible(true);
            // The Contains check stops repeated LoadSaveFromMemory calls from adding the same
            // RectTransform twice.
            if (!instance.bttn.Contains(_rectTransform))
            {
                instance.bttn.Add(_rectTransform);
            }
        }
        else
        {
            OnOffChapterVisible(false);
        }

        if (IsLastChapter && GameValues.ChallengeLevelsCompleted == 
            GameConstants.LastChallengeLevelNumber)
        {
            LockObject.SetActive(false);
            UnlockObject.SetActive(false);
            instance.OnOffFinalTextSlide(true);
        }
    }

    private void UnlockChapter()
    {
        if (LockObject)
        {
            LockObject.SetActive(false);
        }
        if (UnlockObject)
        {
            UnlockObject.SetActive(true);
        }
    }

    private void LockChapter()
    {
        // Unlike UnlockChapter this has no null checks, so both objects must be assigned.
        LockObject.SetActive(true);
        UnlockObject.SetActive(false);
    }

    internal void LoadSaveFromMemory()
    {
        ChapterData chapterData = GameValues.ChaptersDataObj.ChaptersLst.Find(
            (ChapterData chData) =>
          {
              return chData.ChapterNum == chapterNum;
          });

        // With no matching save entry the method returns early, leaving fields and objects as set
        // in the scene.
        if (chapterData == null)
            return;

        isVisibleChapter = chapterData.IsVisibleChapter;
        isOpenChapter = chapterData.IsOpenChapter;
        isChapterCompleted = chapterData.IsCompletedChapter;

        ReloadValues();
    }

    private void OnOffChapterVisible(bool on = true)
    {
        foreach (var item in VisibleGameObject)
        {
            item.SetActive(on);
        }
    }
}
