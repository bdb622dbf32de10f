/*
 * Defines an inspector-editable asset holding a list of weights, each paired with a
 * GameControl.BlockType.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Block Weights Value")]
public class BlockWeightsValue : ScriptableObject
{
	public List<BlockParameters> ParametersList = new List<BlockParameters>();
}

[System.Serializable]
public class BlockParameters
{
	public float Weight;
	public GameControl.BlockType Type;
}
