// Stand-in for UnityStandardAssets.ImageEffects.Grayscale (a camera image effect): only a Behaviour that can be enabled; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
    }

    public class Grayscale : ImageEffectBase
    {
    }
}
