// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TMP_Asset, TMP_FontAsset. No DOFade here (src has its own).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private Material m_fontMaterial;

        public virtual string text { get => m_text; set => m_text = value; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        /// <summary>The material in use: the one set, else the font's.</summary>
        public Material fontMaterial
        {
            get => m_fontMaterial != null ? m_fontMaterial : (m_fontAsset != null ? m_fontAsset.material : null);
            set => m_fontMaterial = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
