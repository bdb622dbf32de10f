using UnityEngine;
using UnityEngine.UI;

public class Watermark : MonoBehaviour
{
    Image image;
    private void Awake()
    {
        // Requires an Image on this same GameObject.
        image = GetComponent<Image>();
    }
    public void WatermarkCondition()
    {
        // Only ever enables the image; hiding goes through WatermarkDisable.
        if(GameControl.GameValues.AdsRemoved)
        image.enabled = true;
    }

    public void WatermarkDisable()
    {
        image.enabled = false;
    }
}

namespace Watermarks { } //named by GameManager's `using Watermarks;`; Watermark itself stays global
