/*
 * Slides a UI element horizontally into place each time it is enabled. It snaps the element's
 * anchored X to a start value, then tweens it to a target X along a custom curve.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets
{
	public class ButtonAppearing : MonoBehaviour
	{
		[SerializeField] private float _startOffsetX;
		[SerializeField] private float _targetPositionX;
		[SerializeField] private float _duration;
		[SerializeField] private AnimationCurve _animationCurve;

		private void OnEnable()
		{
			Appear();
		}

		private void Appear()
		{
			RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = new Vector2(_startOffsetX, rectTransform.anchoredPosition.y);
			rectTransform.DOAnchorPosX(_targetPositionX, _duration).SetEase(_animationCurve);
		}
	}
}
