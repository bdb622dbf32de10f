/*
 * Pairs a text with a TextMeshProTag and returns the text wrapped in that tag's markup.
 */
using UnityEngine;

[System.Serializable]
public class TextMeshProParameterWithTag : ISerializationCallbackReceiver
{
    public string Text;
    public TextMeshProTag Tag;

    public TextMeshProParameterWithTag()
    {
        Text = string.Empty;
        Tag = new TextMeshProTag();
    }

    /// <summary>
    /// Empty virtual callbacks that subclasses can override to hook Unity serialization.
    /// </summary>
    public virtual void OnBeforeSerialize()
    { }

    public virtual void OnAfterDeserialize()
    { }

    public string GetTextWrappedInTag()
    {
        return Tag.WrapInTag(Text);
    }
}
