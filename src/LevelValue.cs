/*
 * Shows whether a level is locked or unlocked by copying that level's saved flags from the shared
 * chapter data every two seconds and activating one of two assigned objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelValue : MonoBehaviour
{
    
    public int levelNum;
    public bool isLevelOpen;
    public bool isLevelCompleted;
    public bool isFirstLvl, isLastLvl;
    
    public GameObject unlockObject;
    public GameObject lockObject;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(UpdateState());
    }

    /// <summary>
    /// Starts a fresh copy of itself after each two-second wait, so the refresh repeats for the
    /// object's lifetime without a loop.
    /// </summary>
    IEnumerator UpdateState()
    {
        LoadSaveFromMemory();
        if(isLevelOpen)
        {
            UnlockLevel();
        }
        else
        {
            LockLevel();
        }

        yield return new WaitForSeconds(2f);
        StartCoroutine(UpdateState());
    }

    internal void LoadSaveFromMemory()
    {
        GameControl.ChaptersData chaptersData = GameControl.GameValues.ChaptersDataObj;
        
        foreach (var chapData in chaptersData.ChaptersLst)
        {
            // Chapters are searched in order. If no level number matches, the fields keep their
            // earlier or Inspector values.
            GameControl.LevelData lvlData = chapData.LevelsLst.Find(lvl => lvl.LevelNum == levelNum);        
        
            if(lvlData == null)
            {
                continue;
            }

            isLevelOpen = lvlData.IsLevelOpen;
            isLevelCompleted = lvlData.IsLevelCompleted;
            isLastLvl = lvlData.IsLastLvl;
            isFirstLvl = lvlData.IsFirstLvl;
            // Stops at the first chapter holding the level, so a duplicate number in a later
            // chapter is ignored.
            break;
        } 
    }


    /// <summary>
    /// Exactly one of the two objects is active at a time; both references must be assigned.
    /// </summary>
    private void UnlockLevel()
    {
        unlockObject.SetActive(true);
        lockObject.SetActive(false);
    }

    private void LockLevel()
    {
        unlockObject.SetActive(false);
        lockObject.SetActive(true);
    }
}
