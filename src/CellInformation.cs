using System;

/// <summary>
/// Saved record of one cube of the field or one coloured floor tile.
/// </summary>
[Serializable]
public class CellInformation
{
    public V3Int Position;
    public COLORS Color;

    public CellInformation(V3Int position, COLORS color)
    {
        this.Position = position;
        this.Color = color;
    }
}
