/*
 * Serializable pair mapping a destroyed-layer count to a selection time, printable for debugging.
 */
using UnityEngine;
using System;

[Serializable]
public class BlockSelectionTimePoint
{
    public int layersDestroyed = 10;
    public float selectionTime = 8f;

    public override string ToString()
    {
        return string.Format("layersDestroyed: {0}, selectionTime: {1}", layersDestroyed, selectionTime);
    }
}
