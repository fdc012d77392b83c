/*
 * Shows one skin in the selection grid. The face image fills in proportion to unlock progress, a
 * new badge follows a per-skin PlayerPrefs flag, and pressing the cell asks SkinManager to select
 * its skin.
 */
using UnityEngine;

public class SkinCellView : MonoBehaviour
{
    [SerializeField] public Transform checkMarkTransform;
    [SerializeField] private UnityEngine.UI.Image backgroundImage;
    [SerializeField] private UnityEngine.UI.Image skinFaceImage;
    [SerializeField] private UnityEngine.UI.Button selectButton;
    [SerializeField] private UnityEngine.UI.Image newSign;

    /// <summary>
    /// Stays -1 until InitCell runs.
    /// </summary>
    public int skinId = -1;

    public void InitCell (SkinManager skinManager, SkinData skin, int skinId)
    {
        backgroundImage.sprite = skin.previewSprite;
        skinFaceImage.sprite = skin.previewSprite;
        skinFaceImage.fillAmount = skin.GetUnlockedProgress();
        selectButton.onClick.AddListener (() => 
                                          {
                                              skinManager.SelectSkin (skinId);
                                          });

        // The badge shows when the saved Skin_{id}_new value is above 0 and is hidden when the key
        // is missing.
        SetNew (PlayerPrefs.GetInt (string.Format ("Skin_{0}_new", skinId), 0) > 0);

        this.skinId = skinId;
    }

    public void SetSkinStatus (float progress)
    {
        skinFaceImage.fillAmount = progress;
    }

    public void SetNew (bool state)
    {
        newSign.gameObject.SetActive (state);
    }
}
