/*
 * Plays a one-shot score popup. First a particle burst, then after a delay a camera-facing score
 * canvas appears, and its mask slides from maskStartPos to maskEndPos. After that the whole object
 * destroys itself. Init should be called before Start launches the effect, so that the popup is
 * placed and shows the right score.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreEffect : MonoBehaviour {
    [Header("Parameters")]
    [SerializeField] private Vector3 initPosShift;
    [SerializeField] private Vector3 maskStartPos;
    [SerializeField] private Vector3 maskEndPos;

    [Header("References")]
    [SerializeField] private Canvas scoreCanvas;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private Mask scoreMask;
    [SerializeField] private Transform scoreTmpParentTr;
    [SerializeField] private ParticleSystem particle;

    [SerializeField] private float delayBeforeScoreAppear = 0.3f;
    [SerializeField] private float maskShiftDuration = 0.5f;

    private Camera mainCamera;

    private void Awake() {
        mainCamera = Camera.main;
        CameraFacingBillboard billboard = scoreCanvas.GetComponent<CameraFacingBillboard>();
        // The billboard on the canvas is given the main camera, so the score turns to face the
        // player's view.
        billboard.m_Camera = mainCamera;
    }

    private void Start() {
        PlayEffect();
    }

    public void Init(Vector3 position, int score) {
        // initPosShift offsets the popup from the given point, for example to lift it above the
        // object that scored.
        transform.position = position + initPosShift;
        scoreText.text = score.ToString();
    }

    public void PlayEffect() {
        StartCoroutine(Effect());
    }

    private IEnumerator Effect() {
        particle.Play();

        yield return new WaitForSeconds(delayBeforeScoreAppear);

        scoreCanvas.gameObject.SetActive(true);

        // The outer routine waits for the mask animation to end before destroying the object.
        yield return StartCoroutine(MaskShifting());

        Destroy(gameObject);
    }

    private IEnumerator MaskShifting() {
        float timer = 0;
        while (timer < maskShiftDuration) {
            // For example, with a duration of 0.5 and a timer of 0.25 the progress is 0.5, which
            // puts the mask halfway between its start and end positions.
            var progress = Mathf.InverseLerp(0, maskShiftDuration, timer);
            var maskTargetPos = Vector3.Lerp(maskStartPos, maskEndPos, progress);

            // The text is detached before the mask moves and reattached afterwards, keeping its
            // world position. This way only the mask window travels while the digits stay where
            // they are.
            scoreText.transform.SetParent(scoreTmpParentTr, worldPositionStays: true);
            scoreMask.transform.localPosition = maskTargetPos;
            scoreText.transform.SetParent(scoreMask.transform, worldPositionStays: true);

            timer += Time.deltaTime;
            yield return null;
        }
    }
}
