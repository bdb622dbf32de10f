/*
 * Serializable settings for the choose menu: its object, rotation speed, initial X rotation and
 * orientation scales.
 */
using System;
using UnityEngine;

[Serializable]
public class ChooseMenuSetting
{
    public GameObject ChooseMenu;
    public float BlockRotationSpeedInMenu = 5;
    public float InitRotX = -50F;

    public float scaleForLandscapeOrientation = 32f;
    public float scaleForPortraitOrientation = 40f;
}
