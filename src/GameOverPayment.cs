/*
 * Shows the credit cost of continuing after a game over. On Awake it fills its TextMeshPro label
 * with the amount that GameManager's decreaseCreditsValues lists for the configured reason.
 */
using System;
using TMPro;
using UnityEngine;

public class GameOverPayment : MonoBehaviour {
    [SerializeField] private GameOverReason gameOverReason;

	private TextMeshProUGUI creditsText;

	[SerializeField] private string creditsTextPattern = "(-{0} credits)";

	private void Awake() 
	{
		// Runs in Awake, so GameManager.Instance must already exist; the label is written once and
		// not refreshed later.
		creditsText = GetComponent<TextMeshProUGUI>();
		WriteCreditsText();
	}

    private void Start()
    {
    }

	private void WriteCreditsText()
	{
		creditsText.text = String.Format(creditsTextPattern,GetPaymentByGameOverReason(gameOverReason).ToString());
	}

    /// <summary>
    /// Example: a BLOCKS_OVER cost of 3 shows "(-3 credits)". An unknown reason logs an error and
    /// shows 0.
    /// </summary>
    private int GetPaymentByGameOverReason(GameOverReason reason) {

        switch (reason)
        {
            case GameOverReason.BLOCKS_OVER:
				return GameControl.GameManager.Instance.decreaseCreditsValues.Add5Blocks;
            case GameOverReason.BLOCK_IS_ABOVE_BORDER:
                return GameControl.GameManager.Instance.decreaseCreditsValues.RemoveTopFiveLayers;
            case GameOverReason.LIFE_ENDED:
                return GameControl.GameManager.Instance.decreaseCreditsValues.IncreaseOneHp;
            case GameOverReason.TIME_IS_OUT:
                return GameControl.GameManager.Instance.decreaseCreditsValues.Add30Seconds;
            default:
                Debug.LogError("There is not such gameover reason: " + reason);
                return 0;
        }
    }
}
