/*
 * Serializable color and percent size that wrap text in TextMeshPro color and size tags.
 */
using UnityEngine;

[System.Serializable]
public class TextMeshProTag : ISerializationCallbackReceiver
{
	/// <summary>
	/// Serialized flag so the default reset in OnAfterDeserialize runs only on the first load.
	/// </summary>
	[SerializeField, HideInInspector]
	bool hasAlreadyBeenSerialized;

	public Color Color = Color.white;
	public int Size = 100;

	public TextMeshProTag()
	{
		Color = Color.white;
		Size = 100;
	}

	public void OnBeforeSerialize()
	{ }

	/// <summary>
	/// The first load resets to white at 100 and sets the flag; later loads keep the stored values.
	/// </summary>
	public void OnAfterDeserialize()
	{
		if(hasAlreadyBeenSerialized == true)
		{
			return;
		}

		Color = Color.white;
		Size = 100;

		hasAlreadyBeenSerialized = true;
	}

	public string WrapInTag(string text)
	{
		// Example: white at size 100 gives <color=#ffffff><size=100%>text</size></color>.
		return string.Format("<color={0}><size={1}>{2}</size></color>", Helpful.HexConverter(Color), Size + "%", text);
	}
}
