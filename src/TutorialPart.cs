/*
 * Runs a scripted tutorial on a tower part: every non-portal collider is untagged, then each step
 * makes one target destroyable, shows a pointer hand at that step's finger position, and
 * optionally pauses the hexagon until the player destroys the target. fingerPositions,
 * targetColliders and delaysBeforePause are indexed by step together, and SetHexagon must be
 * called before the first step ends. When all steps finish, all non-portal colliders become
 * destroyable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPart : MonoBehaviour {
    private const string DestroyableTagName = "Destroyable";
    private const string UntaggedTagName = "Untagged";
    private const string PortalTagName = "Portal";

    [SerializeField]
    private Transform pointerHand;
    [SerializeField]
    private Transform[] fingerPositions;
    [SerializeField]
    private Collider2D[] targetColliders;
    [SerializeField]
    private float[] delaysBeforePause;

    private Collider2D[] allColliders;
    private HexagonController hexagon;
    private int currentStep = -1;

    private int StepCount { get { return fingerPositions.Length; } }

    private void Start() {
        allColliders = GetComponentsInChildren<Collider2D>();
        SetAllCollidersActive(false);
        StartCoroutine(StartTutorial());
    }

    public void SetHexagon(HexagonController hexagon) {
        this.hexagon = hexagon;
    }

    private void SetAllCollidersActive(bool state) {
        for (int i = 0; i < allColliders.Length; i++) {
            // Skips destroyed colliders and leaves portal-tagged ones untouched.
            if (allColliders[i] && allColliders[i].tag != PortalTagName) {
                allColliders[i].tag = state ? DestroyableTagName : UntaggedTagName;
            }
        }
    }

    private bool NextStep() {
        if (++currentStep >= StepCount) {
            return false;
        }

        pointerHand.gameObject.SetActive(false);
        return true;
    }

    private IEnumerator StartTutorial() {
        while (NextStep()) {
            var pauseCoroutine = StartCoroutine(PauseAfter(delaysBeforePause[currentStep]));
            // A destroyed Unity object compares equal to null, which ends the step.
            yield return new WaitUntil(() => targetColliders[currentStep] == null);
            // Stopped in case the target disappeared before the delayed pause ran, so it cannot
            // pause the hexagon later.
            if (pauseCoroutine != null) {
                StopCoroutine(pauseCoroutine);
            }
            hexagon.PauseHexagon(false);
        }
        pointerHand.gameObject.SetActive(false);
        SetAllCollidersActive(true);
    }

    private IEnumerator PauseAfter(float time) {
        // A negative delay skips the pause; otherwise the target only becomes destroyable after
        // this wait.
        if (time >= 0) {
            yield return new WaitForSeconds(time);
            hexagon.PauseHexagon(true);
        }

        pointerHand.localPosition = fingerPositions[currentStep].localPosition;
        pointerHand.gameObject.SetActive(true);
        targetColliders[currentStep].tag = DestroyableTagName;
    }
}
