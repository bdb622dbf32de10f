/*
 * Serializable layer names for blocks, floor and choose menu, with defaults.
 */
using System;

[Serializable]
public class Layers
{
    public string BlockLayer = "SimpleBlock";
    public string FloorLayer = "Floor";
    public string ChooseMenuLayer = "ChooseBlockMenu";
}
