using GameControl;
using UnityEngine;

/// <summary>
/// A floor tile. In a challenge level it shows the colour wanted there; a cube placed on it paints it
/// with the cube's colour, and undo paints it back.
/// </summary>
public class FloorTile : MonoBehaviour
{
    [SerializeField] private COLORS color = COLORS.None;

    private COLORS _prevColor;
    private bool _hasPrevColor; //false when the last paint changed nothing (same colour) or was undone
    private Material _defaultMaterial; //the prefab's material, for colours with no floor material

    public COLORS Color => color;

    public void Paint(COLORS newColor)
    {
        _hasPrevColor = newColor != color;
        _prevColor = color;
        SetColor(newColor);
    }

    /// <summary>
    /// Undoes the last paint. False when it changed nothing or was already undone.
    /// </summary>
    public bool TryToPaintToPrevColor()
    {
        if (!_hasPrevColor) return false;
        _hasPrevColor = false;
        SetColor(_prevColor);
        return true;
    }

    private void SetColor(COLORS newColor)
    {
        color = newColor;
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (_defaultMaterial == null) _defaultMaterial = meshRenderer.material;
        Material floorMaterial = GameManager.Instance.GetMaterial(newColor, false, false, true);
        meshRenderer.material = floorMaterial ? GameManager.Instance.GetMaterialInstance(floorMaterial) : _defaultMaterial;
    }
}
