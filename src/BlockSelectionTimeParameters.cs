/*
 * Maps a count of destroyed layers to a selection time by linear interpolation between configured
 * points. Once the count passes GameManager's stop-decrease layer count, a fixed GameManager time
 * is returned instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameControl;

[Serializable]
public class BlockSelectionTimeParameters
{
    /// <summary>
    /// Points may be in any order, since every lookup scans the whole list; the list must be
    /// non-null when GetSelectionTime runs.
    /// </summary>
    public List<BlockSelectionTimePoint> points;

    public BlockSelectionTimeParameters()
    { }

    public float GetSelectionTime(int layersDestroyed)
    {
        if (layersDestroyed <= GameManager.Instance.CountOfDestroyLayersForStopDecreaseRefreshTime)
        {
            if (points.Count == 0)
                return -1;

            // Left point: the largest layersDestroyed not above the input; among equal values the
            // first in the list stays.
            BlockSelectionTimePoint leftNearestPoint = null;
            points.ForEach(p =>
            {
                int layers = p.layersDestroyed;
                if (layers <= layersDestroyed)
                {
                    if (leftNearestPoint == null)
                        leftNearestPoint = p;
                    else if (layers > leftNearestPoint.layersDestroyed)
                        leftNearestPoint = p;
                }
            });

            // Right point: the smallest layersDestroyed not below the input, again keeping the
            // first of equal values.
            BlockSelectionTimePoint rightNearestPoint = null;
            points.ForEach(p =>
            {
                int layers = p.layersDestroyed;
                if (layers >= layersDestroyed)
                {
                    if (rightNearestPoint == null)
                        rightNearestPoint = p;
                    else
                    if (layers < rightNearestPoint.layersDestroyed)
                        rightNearestPoint = p;
                }
            });
            // No point at or below the input yields -1, for example input 5 with points at 10 and
            // 20.
            if (leftNearestPoint == null)
                return -1;
            // Above every point the highest point's time is held: points (10, 8) and (20, 4) with
            // input 25 return 4.
            if (rightNearestPoint == null)
                return leftNearestPoint == null ? -1 : leftNearestPoint.selectionTime;
            if (leftNearestPoint.layersDestroyed == layersDestroyed)
                return leftNearestPoint.selectionTime;
            if (rightNearestPoint.layersDestroyed == layersDestroyed)
                return rightNearestPoint.selectionTime;

            // Points (10, 8) and (20, 4) with input 15 give t = 0.5 and a time of 6.
            float t =
                Mathf.InverseLerp(leftNearestPoint.layersDestroyed, rightNearestPoint.layersDestroyed, layersDestroyed);
            return Mathf.Lerp(leftNearestPoint.selectionTime, rightNearestPoint.selectionTime, t);
        }
        else
        {
            return GameManager.Instance.TimeOfRefreshAfterStopDecreaseRefreshTime;
        }

    }
}
