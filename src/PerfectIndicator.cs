/*
 * Draws two bars that grow inward from the top corners of the view to show progress toward a
 * perfect state, driven by notifications. A perfect-state update animates both bars to a width
 * proportional to the percent. An OnPerfect message arms a flag so that the next finished fill
 * shrinks both bars to zero over the given cooldown. Game over resets them.
 */
using UnityEngine;
using DG.Tweening;

public class PerfectIndicator : MonoBehaviour
{
    [SerializeField] private Transform leftPart;
    [SerializeField] private Transform rightPart;
    [SerializeField] private Transform portalReleaseTransform;

    [SerializeField] private AnimationCurve horizontalScaleCurve;
    [SerializeField] private AnimationCurve verticalScaleCurve;

    private Camera cam;
    private float cameraWidth;

    /// <summary>
    /// Largest width of one bar: half of the camera width left over after the portal releaser's X
    /// scale.
    /// </summary>
    private float maxIndicatorWidth;
    private float coolDownDuration;

    private Tween fillTween;
    private bool isPerfect;

    private void Awake()
    {
        cam = Camera.main;

        AdaptIndicator();

        NotificationManager.Subscribe (this, "OnPerfectStateUpdate");
        NotificationManager.Subscribe (this, "OnGameOver");
        NotificationManager.Subscribe (this, "OnPerfect");
        NotificationManager.Subscribe (this, "OnCameraRectChanged");
    }

    private void Start ()
    {
        
    }

    private void OnCameraRectChanged ()
    {
        AdaptIndicator ();
    }

    private void AdaptIndicator ()
    {
        // Full visible width of an orthographic camera. For example, size 5 and aspect 0.5 give 5
        // units; with a releaser X scale of 1, each bar's maximum is (5 - 1) / 2 = 2.
        cameraWidth = cam.orthographicSize * cam.aspect * 2;

        Vector3 newRightPartRelPos = new Vector3 (cameraWidth / 2, cam.orthographicSize, rightPart.localPosition.z);
        rightPart.transform.localPosition = newRightPartRelPos;
        leftPart.transform.localPosition = new Vector3 (-newRightPartRelPos.x, newRightPartRelPos.y, newRightPartRelPos.z);

        maxIndicatorWidth = (cameraWidth - portalReleaseTransform.localScale.x) / 2;
    }

    private void Fill (float percent, float transitionDuration)
    {
        percent = Mathf.Clamp01 (percent);

        float originalYScale = leftPart.transform.localScale.y;

        float lerpVal = 0;

        // Completing the previous fill and any scale tweens first keeps an older animation from
        // writing scales after this one starts.
        if (fillTween != null)
            fillTween.Kill (true);

        leftPart.transform.DOKill (true);
        rightPart.transform.DOKill (true);

        fillTween = DOTween.To (
            () => lerpVal,
            (val) =>
            {
                // The tween drives lerpVal from 0 to 1, and both curves are sampled at it. For
                // example, percent 0.5, a maximum width of 2 and a horizontal curve value of 1
                // give an X scale of 1.
                leftPart.localScale = new Vector3 (percent * maxIndicatorWidth * horizontalScaleCurve.Evaluate (val), originalYScale * verticalScaleCurve.Evaluate (val), leftPart.localScale.z);
                rightPart.localScale = new Vector3 (percent * maxIndicatorWidth * horizontalScaleCurve.Evaluate (val), originalYScale * verticalScaleCurve.Evaluate (val), rightPart.localScale.z);
            },
            1,
            transitionDuration)
            .OnComplete (
                () =>
                {
                    // isPerfect is read when the fill ends, so OnPerfect must arrive before then
                    // to start the cooldown; only the left bar's completion clears the flag.
                    if (isPerfect)
                    {
                        leftPart.DOScaleX (0, coolDownDuration).OnComplete (
                            () =>
                            {
                                isPerfect = false;
                            }).SetEase (Ease.Linear);
                        rightPart.DOScaleX (0, coolDownDuration).SetEase (Ease.Linear);
                    }
                }
                );
    }

    private void Reset ()
    {
        if (fillTween != null)
            fillTween.Kill (true);

        // Stops running tweens without completing them, then shrinks both bars over 0.25 seconds.
        leftPart.transform.DOKill ();
        rightPart.transform.DOKill ();

        leftPart.DOScaleX (0, 0.25f);
        rightPart.DOScaleX (0, 0.25f);

        isPerfect = false;
    }

    private void OnPerfectStateUpdate (float perfectPercent)
    {
        Fill (perfectPercent, 0.25f);
    }

    private void OnPerfect (float cooldown)
    {
        isPerfect = true;
        coolDownDuration = cooldown;
    }

    private void OnGameOver ()
    {
        Reset ();
    }
}
