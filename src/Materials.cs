/*
 * A serializable set of material references grouped by use, filled in the Inspector; it holds no
 * logic, so any material left unassigned there stays empty.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's materials: block colours (field, choose menu, floor), the animation materials and the
/// shadow block's. GameManager.GetMaterial picks the colour ones.
/// </summary>
[Serializable]
public class Materials
{
    /// <summary>
    /// Each colour has its own material for each use, so one colour can look different on the
    /// field, in the choose menu and on the floor.
    /// </summary>
    [Header("Field blocks")]
    public Material _blue;
    public Material _green;
    public Material _red;
    public Material _yellow;
    public Material _Brown;
    public Material _Orange;
    public Material _Pink;
    public Material _Purple;
    public Material _Turquoise;
    public Material _Black;

    [Header("Choose menu blocks")]
    public Material chooseBlue;
    public Material chooseGreen;
    public Material chooseRed;
    public Material chooseYellow;
    public Material chooseBrown;
    public Material chooseOrange;
    public Material choosePink;
    public Material choosePurple;
    public Material chooseTurquoise;
    public Material chooseBlack;

    /// <summary>
    /// Only four colours have a floor material; when GetMaterial gives none, FloorTile keeps its
    /// prefab material instead.
    /// </summary>
    [Header("Floor tiles")]
    public Material floorBlue;
    public Material floorGreen;
    public Material floorRed;
    public Material floorYellow;

    [Header("Animations")]
    public Material IdleAnimation;
    public Material BlockDownAnim;
    public Material NextLevelAnim;
    public Material Destroy1Anim;
    public Material Destroy2Anim;
    public Material Destroy3Anim;
    public Material HpDeductedAnim;

    [Header("Shadow block")]
    public Material ShadowBlockMat;
    public Material ShadowBlockCantDropMat;
}
