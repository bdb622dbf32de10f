/*
 * Serializable, Inspector-editable float parameters for several block animations, grouped by
 * prefix: D1, BDD, D2, D3, HD, Idl and NL, plus a destroy color and time. Most groups share an
 * offset range, a random-duration range and a delay, and all but D1 also carry an MK_Glow power
 * and texture strength. The Idle group instead holds min/max pairs for offset and MK_Glow values.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationsSetting
{
    /// <summary>
    /// Header only adds a labelled heading above the following field in the Unity Inspector; it
    /// changes no value.
    /// </summary>
    [Header("Destroy1 animation setting (WithoutMKGLOW)")]
    public float D1_minOffset;
    public float D1_maxOffset = 1f;
    public float D1_minRndDuration = 1f;
    public float D1_maxRndDuration = 1f;
    public float D1_delay = 0f;
    [Header("Block drop down animation setting")]
    public float BDD_minOffset;
    public float BDD_maxOffset = 1f;
    public float BDD_minRndDuration = 1f;
    public float BDD_maxRndDuration = 1f;
    public float BDD_delay = 0.2f;
    public float BDD_MK_Glow_Power;
    public float BDD_MK_Glow_Tex_Strength;
    [Header("Destroy2 animation setting")]
    public float D2_minOffset;
    public float D2_maxOffset = 1f;
    public float D2_minRndDuration = 1f;
    public float D2_maxRndDuration = 1f;
    public float D2_delay = 0.2f;
    public float D2_MK_Glow_Power;
    public float D2_MK_Glow_Tex_Strength;
    [Header("Destroy3 animation setting")]
    public float D3_minOffset;
    public float D3_maxOffset = 1f;
    public float D3_minRndDuration = 1f;
    public float D3_maxRndDuration = 1f;
    public float D3_delay = 0.2f;
    public float D3_MK_Glow_Power;
    public float D3_MK_Glow_Tex_Strength;
    [Header("HP deducted animation setting")]
    public float HD_minOffset;
    public float HD_maxOffset = 1f;
    public float HD_minRndDuration = 1f;
    public float HD_maxRndDuration = 1f;
    public float HD_delay = 0.2f;
    public float HD_MK_Glow_Power;
    public float HD_MK_Glow_Tex_Strength;
    [Header("Idle animation setting")]
    public float Idl_maxOffset = 1f;
    public float Idl_minRndOffset = 0.0005f;
    public float Idl_maxRndOffset = 0.001f;
    public float Idl_minRndMKGlowPower = 2f;
    public float Idl_maxRndMKGlowPower = 5f;
    public float Idl_minRndMKGlowStrenght = 0.3f;
    public float Idl_maxRndMKGlowStrenght = 1f;
    [Header("NextLevel animation setting")]
    public float NL_minOffset;
    public float NL_maxOffset = 1f;
    public float NL_minRndDuration = 1f;
    public float NL_maxRndDuration = 1f;
    public float NL_delay = 0.2f;
    public float NL_MK_Glow_Power = 5f;
    public float NL_MK_Glow_Tex_Strength = 1f;
    [Header("DestroyCubesAnimation")]
    public Color destroyColor;
    public float TimeForDestroy = 1f;
}
