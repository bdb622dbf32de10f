/*
 * Serializable thresholds: an alert time in seconds and a block amount.
 */
using System;
using UnityEngine;

[Serializable]
public class AlertSettings
{
    public float startAlertTimeInSec = 10;
    public float startAlertBlocksAmount = 3;
}
