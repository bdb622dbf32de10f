using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level's settings: the challenge levels ("Level Config 1".."Level Config 20") and the classic mode.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "Level Config")]
public class LevelConfig : ScriptableObject
{
    [Header("Level")]
    public int LevelNumber;   //1-based level shown to the player
    public int ChapterNumber; //1-based chapter

    [Header("Limits")]
    public bool UseTime; //time-limited level, else limited by count of blocks
    public float TimeForGameOver;
    public int HP;
    public int MaxCountOfBlocks;
    public int ScoreToNextLevel;

    [Header("Field")]
    public int Height; //count of playable layers
    public int SpaceBetweenBlockAndUpperLimit;
    public int FloorRowCount;
    public int FloorColCount;
    public int BlockStartX;
    public int BlockStartZ;
    public List<IntList> IntLevelList = new List<IntList>();   //[row].List[col]: floor height code, 0 = hole
    public List<ColorsEnum> ColorsMatrix = new List<ColorsEnum>(); //[row].List[col]: colour of the floor tile or cube

    [Header("Speed")]
    public float BlockSecOnLayerMoveTime;       //seconds a block stays on a layer while falling
    public float BlockDelayWhenInPlaceMoveTime; //grace time before a resting block is fixed
    public bool isCanMove = true;               //blocks fall by themselves

    [Header("Colors")]
    public List<LevelColors> ColorsWeights = new List<LevelColors>();

    [Header("Block selection time")]
    public bool blockSelectionTimeParametersUsed;
    public BlockSelectionTimeParameters blockSelectionTimeParameters = new BlockSelectionTimeParameters();

    /// <summary>
    /// Random colour of a new block, weighted by ColorRandWeight.
    /// </summary>
    public COLORS GetRandColor()
    {
        float sum = 0;
        ColorsWeights.ForEach(c => sum += c.ColorRandWeight);
        // Float Random.Range can return sum itself, which matches no weight; the fallback below
        // then takes the last colour.
        float rnd = Random.Range(0f, sum);
        foreach (var c in ColorsWeights)
        {
            // Weights 1 and 3 give sum 4; rnd 2.5 skips the first (2.5 - 1 = 1.5), then 1.5 < 3
            // picks the second.
            if (rnd < c.ColorRandWeight)
                return c.Color;
            rnd -= c.ColorRandWeight;
        }
        // An empty list gives None; if every weight is 0, sum and rnd are 0, nothing matches and
        // the last colour is returned.
        return ColorsWeights.Count > 0 ? ColorsWeights[ColorsWeights.Count - 1].Color : COLORS.None;
    }
}

/// <summary>
/// One row of ints, the int counterpart of ColorsEnum.
/// </summary>
[System.Serializable]
public class IntList
{
    public List<int> List;
}
