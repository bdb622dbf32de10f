/*
 * Persists in-progress games for two modes by writing static ChallengeModeData and ClassicModeData
 * objects with BinaryFormatter to files under Application.persistentDataPath. Both share the
 * GeneralModeData fields, and each adds its own block lists and counters. Loading replaces the
 * static object only when GameValues reports a saved game. A nested binder limits which types the
 * formatter may create while reading.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameControl;
using Random = UnityEngine.Random;

/// <summary>
/// BinaryFormatter writes every instance field, internal ones included, plus the inherited
/// GeneralModeData fields.
/// </summary>
[Serializable]
public class ChallengeModeData : GeneralModeData
{
    internal int ConfigCnt;
    internal int HP;
    internal int CountOfBlocks;
    internal float ProgressBarFillImg;
    /// <summary>
    /// Arrays pass the load check by their element type, so this grid is accepted only if
    /// CellInformation is.
    /// </summary>
    internal CellInformation[,] FloorInformationArr;
    internal List<BlockInformationChallengeMode> CurrentBlocks = new List<BlockInformationChallengeMode>();
    internal List<BlockInformationChallengeMode> PreviousBlocks = new List<BlockInformationChallengeMode>();
}
[Serializable]
public class ClassicModeData : GeneralModeData
{
    internal int DestroyedLayersAmount;
    internal float MoveBlockTime;
    internal bool TimerPopUpClosed;
    internal List<BlockInformationClassicMode> CurrentBlocks = new List<BlockInformationClassicMode>();
    internal List<BlockInformationClassicMode> PreviousBlocks = new List<BlockInformationClassicMode>();
}
[Serializable]
public class GeneralModeData {
    //Score system
    internal float Score;
    internal int UndoUsesAmount;
    internal int Turn;
    internal int HighestBlockIndex;
    internal bool GameOverRunning;
    internal CellInformation[,,] CellInformationArr;
}
public class GameProgress : MonoBehaviour {
    /// <summary>
    /// Save writes these objects as they stand; Load swaps in a new instance, so references held to
    /// the old one are not updated.
    /// </summary>
    public static ClassicModeData SaveDataClassicMode = new ClassicModeData();
    public static ChallengeModeData SaveDataChallengeMode = new ChallengeModeData();

    sealed class SaveDataBinder : SerializationBinder {
        /// <summary>
        /// Called for each type named in the stream. It resolves the type by name and assembly and
        /// throws SerializationException, stopping deserialization, if the type cannot be found or
        /// fails IsAllowed.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type)) {
                throw new SerializationException("Unexpected type in save file: " + typeName);
            }
            return type;
        }
        /// <summary>
        /// Accepts arrays by element type, primitives, enums, strings, System.Collections.Generic
        /// types whose arguments all pass, and any type from this class's own assembly.
        /// List&lt;BlockInformationClassicMode&gt; passes because its argument is local, while
        /// Dictionary&lt;string, System.Type&gt; fails on System.Type.
        /// </summary>
        static bool IsAllowed(Type type) {
            if (type.IsArray) {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) {
                return true;
            }
            if (type.IsGenericType) {
                if (type.Namespace != "System.Collections.Generic") {
                    return false;
                }
                foreach (var arg in type.GetGenericArguments()) {
                    if (!IsAllowed(arg)) {
                        return false;
                    }
                }
                return true;
            }
            return type.Assembly == typeof(GameProgress).Assembly;
        }
    }

    /// <summary>
    /// File.Create overwrites any earlier save; no binder is set, since it only affects reading.
    /// </summary>
    public static void SaveClassicMode() {
        var bf = new BinaryFormatter();
        var file = File.Create(Application.persistentDataPath
                               + "/"
                               + GameValues.Instance.SavedFileNameClassicMode);
        bf.Serialize(file, SaveDataClassicMode);
        file.Close();
    }
    public static void LoadClassicMode() {
        // Without a saved game the current static object is left unchanged.
        if (GameValues.Instance.HasSavedGameClassicMode) {
            var bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            using var file = File.Open(Application.persistentDataPath
                                 + "/"
                                 + GameValues.Instance.SavedFileNameClassicMode, FileMode.Open);
            SaveDataClassicMode = (ClassicModeData)bf.Deserialize(file);
            file.Close();
        }
    }
    public static void SaveChallengeMode() {
        var bf = new BinaryFormatter();
        var file = File.Create(Application.persistentDataPath
                               + "/"
                               + GameValues.Instance.SavedFileNameChallengeMode);
        bf.Serialize(file, SaveDataChallengeMode);
        file.Close();
    }
    /// <summary>
    /// Same flow as the classic pair, using the challenge-mode file name and flag.
    /// </summary>
    public static void LoadChallengeMode() {
        if (GameValues.Instance.HasSavedGameChallengeMode) {
            var bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            using var file = File.Open(Application.persistentDataPath
                                 + "/"
                                 + GameValues.Instance.SavedFileNameChallengeMode, FileMode.Open);
            SaveDataChallengeMode = (ChallengeModeData)bf.Deserialize(file);
            file.Close();
        }
    }
}
[Serializable]
public class BlockInformationClassicMode 
{
    public GameControl.BlockType BlockType;
    public int RandRotY;
    /// <summary>
    /// Fields are public and usually set through this constructor, but BinaryFormatter restores
    /// them on load without calling it.
    /// </summary>
    public BlockInformationClassicMode(GameControl.BlockType blockType, int rndRotY)
    {
        this.BlockType = blockType;
        this.RandRotY = rndRotY;
    }
}
[Serializable]
public class BlockInformationChallengeMode
{
    public GameControl.BlockType BlockType;
    public COLORS Color;
    public BlockInformationChallengeMode(GameControl.BlockType blockType, COLORS color)
    {
        this.BlockType = blockType;
        this.Color = color;
    }
}
