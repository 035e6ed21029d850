/*
 * Shows a source picture in a popup whose close, zoom in and zoom out buttons are wired in Start.
 * Opening activates the visuals, resets the zoom and scales the inner panel from zero to full
 * size. Closing scales the panel back to zero and then deactivates the visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using LightweightEase;
public class SourceZoomPopupScreen : MonoBehaviour
{
    [SerializeField] private Image sourceImage;
    [SerializeField] private GameObject popupVisuals;
    [SerializeField] private Transform popupVisualsInner;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button zoomInButton;
    [SerializeField] private Button zoomOutButton;
    /// <summary>
    /// Each animation uses half of this, 0.25 seconds.
    /// </summary>
    private float animationTime = 0.5f;
    [SerializeField] private UIZoomImage uiZoomImage;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.onClick.AddListener(ClosePopup);
        zoomInButton.onClick.AddListener(ZoomIn);
        zoomOutButton.onClick.AddListener(ZoomOut);
    }

    public void SetPicture(Sprite newSprite)
    {
        sourceImage.sprite = newSprite;
    }

    public void OpenPopup()
    {
        // Stops a running close so it cannot shrink and deactivate the reopened popup.
        StopAllCoroutines();
        StartCoroutine(OpenAnimation());
        popupVisuals.SetActive(true);
        // Every open starts at the initial zoom, whatever zoom the last viewing left.
        uiZoomImage.ResetZoom();
    }

    public void ClosePopup()
    {
        StartCoroutine(CloseAnimation());
    }

    public void ZoomIn()
    {
        uiZoomImage.ZoomIn();
    }

    public void ZoomOut()
    {
        uiZoomImage.ZoomOut();
    }

    private System.Collections.IEnumerator OpenAnimation()
    {
        popupVisualsInner.localScale = Vector3.zero;

        // The scaling runs as its own coroutine; the wait below keeps this coroutine alive for the
        // same duration.
        StartCoroutine(CommonAnimations.AnimateTransformScale(popupVisualsInner, Vector3.one, Ease.SinOut, animationTime / 2f));

        yield return new WaitForSeconds(animationTime / 2);
    }

    private System.Collections.IEnumerator CloseAnimation()
    {
        popupVisualsInner.localScale = Vector3.one;

        StartCoroutine(CommonAnimations.AnimateTransformScale(popupVisualsInner, Vector3.zero, Ease.SinOut, animationTime / 2f));

        // Waits as long as the shrink takes, so the visuals are hidden only after it ends.
        yield return new WaitForSeconds(animationTime / 2);

        popupVisuals.SetActive(false);
    }
}
