/*
 * Animates a TextMeshPro number from its shown value to a new integer along an animation curve.
 * exactValue holds the latest target, while numberValue holds the fractional value being
 * displayed. Init must set both before effects play, and disabling the object cancels any
 * animation and snaps the text to the target.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ChangeNumberEffect : MonoBehaviour
{
    [SerializeField] private AnimationCurve effectCurve;

    [Header("Parameters:")]
    [SerializeField] private float duration = 2f;
    [SerializeField] private bool useUnscaledTime = true;

    private TextMeshProUGUI textMesh;
    private float numberValue;
    private int exactValue;

    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }


    private void OnDisable()
    {
        StopAllCoroutines();
        numberValue = exactValue;
        textMesh.text = exactValue.ToString();
    }


    public void Init( int initialNumberValue )
    {
        numberValue = initialNumberValue;
        exactValue = initialNumberValue;
        textMesh.text = initialNumberValue.ToString();
    }


    public void PlayNumberEffect( int targetValue )
    {
        // The change is measured from the previous target, not from the shown value. A call made
        // during a running effect starts a second coroutine whose steps add on top: 10→20 followed
        // by 20→25 adds +10 and +5, which together reach 25.
        int addition = targetValue - exactValue;
        exactValue = targetValue;

        if ( gameObject.activeInHierarchy )
        {
            StartCoroutine( NumberEffect( targetValue, addition ) );
        }
        else
        {
            numberValue = exactValue;
            textMesh.text = exactValue.ToString();
        }
    }


    private IEnumerator NumberEffect( int targetValue, int addition )
    {
        float diff = addition;
        float timer = 0;
        float numberStepsSum = 0f;

        while ( timer < duration )
        {
            float progress = timer / duration;
            float progStep = ( useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime ) / duration;

            // Each frame adds the curve's rise over this frame's slice of progress, multiplied by
            // the total change. When the curve runs from 0 to 1, these steps add up to roughly
            // diff.
            float numberStep = ( effectCurve.Evaluate( progress + progStep ) - effectCurve.Evaluate( progress ) ) * diff;
            numberStepsSum += numberStep;

            numberValue += numberStep;
            textMesh.text = Mathf.RoundToInt( numberValue ).ToString();

            timer += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            yield return null;
        }

        // Adds back whatever the per-frame steps missed or overshot, so the total added is exactly
        // diff and the text lands on the target.
        numberValue += ( diff - numberStepsSum );
        textMesh.text = Mathf.RoundToInt( numberValue ).ToString();
    }
}
