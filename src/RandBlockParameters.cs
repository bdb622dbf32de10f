/*
 * Serializable bundle of a block prefab, an integer Y rotation and a COLORS value.
 */
using System;
using Blocks;

[Serializable]
public class RandBlockParameters
{
    public Block BlockPrefab;
    public int RndRotY;
    public COLORS Color;

    public RandBlockParameters()
    {

    }
    /// <summary>
    /// Copies the three fields; the Block prefab reference is shared with the source, not cloned.
    /// </summary>
    public RandBlockParameters(RandBlockParameters rbp)
    {
        BlockPrefab = rbp.BlockPrefab;
        RndRotY = rbp.RndRotY;
        Color = rbp.Color;
    }
    public RandBlockParameters(Block block, int rndRotY, COLORS color)
    {
        BlockPrefab = block;
        RndRotY = rndRotY;
        Color = color;
    }
}
