/*
 * Stores local particle points and, when the object is selected in the editor, draws each one as a
 * red wire sphere.
 */
using UnityEngine;

public class BlockData : MonoBehaviour
{
    public Vector3[] particlePoints;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        for (int i = 0; i < particlePoints.Length; i++)
        {
            Gizmos.DrawWireSphere(transform.TransformPoint(particlePoints[i]), .1f);
        }
    }
}
