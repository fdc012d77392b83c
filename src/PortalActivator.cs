/*
 * Gives each portal this object's trigger touches a timer duration chosen from the latest score
 * received through OnScoreChange.
 */
using UnityEngine;

public class PortalActivator : MonoBehaviour
{
    [SerializeField] private float[] scoreRanges;
    [SerializeField] private float[] timerDurations;

    private int score;

    void Awake ()
    {
        NotificationManager.Subscribe (this, "OnScoreChange");
    }

    void OnScoreChange (int score)
    {
        this.score = score;
    }

    void OnTriggerEnter2D (Collider2D collision)
    {
        if (!collision.CompareTag ("Portal"))
            return;

        collision.GetComponent<PortalController>().StartTimer(GetTimerDuration());
    }

    float GetTimerDuration ()
    {
        // Finds i with scoreRanges[i] <= score < scoreRanges[i + 1]. For ranges 0, 10, 20, a score
        // of 15 picks index 1, while scores below 0 or from 20 up get the last duration.
        for (int i = 0; i < scoreRanges.Length - 1; i++)
        {
            if (score >= scoreRanges[i] && score < scoreRanges[i + 1])
                return timerDurations[i];
        }

        return timerDurations[timerDurations.Length - 1];
    }
}
