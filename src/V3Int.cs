using System;
using UnityEngine;

/// <summary>
/// Integer index of a cell in the field: x = floor row, y = layer (height), z = floor column.
/// A struct, so a copy can be changed and written back without touching the original.
/// </summary>
[Serializable]
public struct V3Int
{
    public int x;
    public int y;
    public int z;

    public V3Int(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static V3Int operator +(V3Int a, V3Int b)
    {
        return new V3Int(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static V3Int operator -(V3Int a)
    {
        return new V3Int(-a.x, -a.y, -a.z);
    }

    public static bool operator ==(V3Int a, V3Int b)
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static bool operator !=(V3Int a, V3Int b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is V3Int other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }
}
