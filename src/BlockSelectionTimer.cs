/*
 * Runs one countdown coroutine that fills an image and then calls a callback. StartTimer and
 * StopTimer share the stored coroutine, and StartTimer does nothing until Init(true) has been
 * called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameControl;

public class BlockSelectionTimer : MonoBehaviour 
{
    [SerializeField] private Image fillImage;

    private bool isActive;
    private IEnumerator timer_cor;


    public void Init( bool activate )
    {
        isActive = activate;
    }


    public void StartTimer( float blockSelectionTime, System.Action onFinished, bool restartIfAlreadyStarted = true )
    {
        if ( !gameObject.activeInHierarchy )
            return;

        if (!isActive)
            return;

        if ( timer_cor != null )
        {
            if ( restartIfAlreadyStarted )
                StopCoroutine( timer_cor );  
            else
                return;  // timer have already started and should not restart ( restartIfAlreadyStarted == false )
        }

        // A time of exactly -1 turns the timer off. On a restart, the previous run has already
        // been stopped by this point.
        if ( blockSelectionTime == -1 )
            return; // timer is disabled

        timer_cor = Timer( blockSelectionTime, onFinished );
        StartCoroutine( timer_cor );
    }


    public void StopTimer()
    {
        if ( timer_cor != null )
            StopCoroutine( timer_cor );
        timer_cor = null;
    }

    private IEnumerator Timer( float selectionTime, System.Action onFinished )
    {
        // Only when no popup is showing does it mark one as shown and wait for the manager's timer
        // popup to close before counting starts.
        if ( !GameValues.PopUpShowing )
        {
            GameValues.SetPopUpShow();
            yield return new WaitUntil( () => GameManager.Instance.TimerPopUpClosed );
        }

        float timer = 0;

        while ( timer < selectionTime )
        {
            // For example, 4 s with 1 s elapsed gives a fill of 0.25.
            float fillCoef = timer / selectionTime;
            fillImage.fillAmount = fillCoef;

            timer += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        onFinished();
        timer_cor = null;
    }


}
