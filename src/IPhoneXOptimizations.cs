/*
 * Adjusts the scene layout for tall screens once, at Awake. When the camera's width-to-height
 * aspect is above 0.5, nothing changes. Otherwise it sets a new orthographic size, moves the wave
 * objects, enlarges the skin grid cells, stretches the portal releasers and puts the dead zone at
 * the new bottom edge. It also raises the static isiPhoneX flag for other code to read.
 */
using UnityEngine;

public class IPhoneXOptimizations : MonoBehaviour
{
    /* Reflects Design Guidelines for iPhone X */

    [SerializeField] private Camera cam;
    [SerializeField] private float cameraSize;

    [Header("Waves")]
    [SerializeField] private Transform bottomWavesTransform;
    [SerializeField] private float bottomWavesPosY;
    [SerializeField] private Transform topWavesTransform;
    [SerializeField] private float topWavesPosY;

    [Header("Skin Scroller")]
    [SerializeField] private UnityEngine.UI.GridLayoutGroup skinSelectionGrid;
    [SerializeField] private float skinSelectionCellSize;

    [Header("Perfect Indicator and Portal Releaser")]
    [SerializeField] private float portalReleaserHeight;
    [SerializeField] private Transform[] portalReleaserTransforms;
    [SerializeField] private Transform[] portalReleaserAdditionals;

    [Header("Dead zone")]
    [SerializeField] private Transform deadZoneTransform;

    /// <summary>
    /// Stays false unless Awake takes the tall-screen path; being static, it is shared by every
    /// instance and is never reset here.
    /// </summary>
    public static bool isiPhoneX = false;

    private void Awake ()
    {
        // For example, an aspect of 0.5625 returns here, while 0.46 goes on to the changes below.
        if (cam.aspect > 0.5)
            return;

        print("Tall device!");

        isiPhoneX = true;

        cam.orthographicSize = cameraSize;

        bottomWavesTransform.position = new Vector3 (bottomWavesTransform.position.x, bottomWavesPosY, bottomWavesTransform.position.z);
        topWavesTransform.position = new Vector3 (topWavesTransform.position.x, topWavesPosY, topWavesTransform.position.z);

        skinSelectionGrid.cellSize = new Vector2 (skinSelectionCellSize, skinSelectionCellSize);

        for (int i = 0; i < portalReleaserTransforms.Length; i++)
            portalReleaserTransforms[i].localScale = new Vector3 (portalReleaserTransforms[i].localScale.x, portalReleaserHeight, portalReleaserTransforms[i].localScale.z);
        // Only the releasers' Y scale changes above; here the companion objects move down by half
        // the configured height in local space, e.g. a height of 2 lowers each by 1.
        for (int i = 0; i < portalReleaserAdditionals.Length; i++)
            portalReleaserAdditionals[i].localPosition = new Vector3 (portalReleaserAdditionals[i].localPosition.x, portalReleaserAdditionals[i].localPosition.y - portalReleaserHeight / 2, portalReleaserAdditionals[i].localPosition.z);

        // Runs after the size change, so with a size of 6 the dead zone goes to world y = -6,
        // which is the view's bottom edge only while the camera sits at y = 0.
        deadZoneTransform.position = new Vector3 (deadZoneTransform.position.x, -cam.orthographicSize, deadZoneTransform.position.z);
    }
}
