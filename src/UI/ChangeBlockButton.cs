/*
 * Each frame, enables the block-change button only during the tutorial or when credits cover the
 * refresh cost from the GameManager. A missing button is left untouched.
 */
using GameControl;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	[RequireComponent(typeof(Button))]
	public class ChangeBlockButton : MonoBehaviour
	{
		[SerializeField] private Button _button;
		private GameManager _gm;

		void Start()
		{
			_gm = GameManager.Instance;
		}

		void Update()
		{
			ChangeInteractableDependOnCreditsAmount();
		}

		private void ChangeInteractableDependOnCreditsAmount()
		{
			if (_button == null) return; //If tutorial - no block change, no button

			_button.interactable = _gm.TutorialStart || GameValues.Credits >= _gm.decreaseCreditsValues.RefreshBlockButton;
		}
	}
}
