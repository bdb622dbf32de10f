// Stands in for small Unity engine types: LayerMask, PrimitiveType, RenderSettings, QualitySettings,
// SystemInfo, UnityException, ICanvasRaycastFilter, ISerializationCallbackReceiver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layers: Unity's built-in ones plus the game's (see src/Layers.cs).
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
            ["SimpleBlock"] = 8, ["Floor"] = 9, ["ChooseBlockMenu"] = 10,
        };

        public static int NameToLayer(string layerName) =>
            layerName != null && Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public enum PrimitiveType { Cube = 3 }

    public sealed class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public sealed class SystemInfo
    {
        public static string deviceModel => "StandIn";
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Lets a UI element accept or reject a raycast at a screen point (asked by GraphicRaycaster).</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>Called around (de)serialization of objects that implement it.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
