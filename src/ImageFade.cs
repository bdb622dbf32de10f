/*
 * Fades a UI image back and forth forever with DOTween; each finished tween flips the direction
 * flag and starts the next tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ImageFade : MonoBehaviour {
    private bool _inOut;
    [SerializeField] private float _minFade, _maxFade, _duration;
    [SerializeField] private Image _targetImage;

    internal bool MustBeInvisible = true;

    private void Start() {
        FadeLoop();
    }

    private void FadeLoop() {
        // If MustBeInvisible is false the target alpha is 0. Otherwise _inOut picks _maxFade or
        // _minFade, and the first tween goes to _minFade because _inOut starts false.
        float destination = MustBeInvisible ? (_inOut ? _maxFade : _minFade) : 0;
        _targetImage.DOFade(destination, _duration)
                    .OnComplete(() => {
                                    _inOut = !_inOut;
                                    FadeLoop();
                                });
    }
}
