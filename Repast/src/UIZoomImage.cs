/*
 * Zooms its own transform by adding a uniform amount to the scale, from scroll input or from
 * ZoomIn and ZoomOut. The scale is kept between its value at Awake and maxZoom times that value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Must be used with a picture in unity as this script increases the picture size dynamically when it is scrolled to.
/// </summary>
public class UIZoomImage : MonoBehaviour, IScrollHandler
{
    [SerializeField] float zoomSpeed = 0.1f;
    [SerializeField] float maxZoom = 10;
    private Vector3 initialScale;
    /// <summary>
    /// With the default zoomSpeed, each button press changes the scale by 5 * 0.1 = 0.5 on every
    /// axis.
    /// </summary>
    private float manualZoomDelta = 5f;

    void Awake()
    {
        // Captured at Awake; ResetZoom and both clamp bounds depend on it.
        initialScale = transform.localScale;
    }

    public void OnScroll(PointerEventData eventData)
    {
        ZoomImage(eventData.scrollDelta.y);
    }

    public void ResetZoom()
    {
        transform.localScale = initialScale;
    }

    private Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        // Clamped per axis; for an initial scale of 1 and a maxZoom of 10, each axis stays within
        // 1 to 10.
        desiredScale = Vector3.Max(initialScale, desiredScale);
        desiredScale = Vector3.Min(initialScale * maxZoom, desiredScale);
        return desiredScale;
    }

    public void ZoomIn()
    {
        ZoomImage(manualZoomDelta);
    }

    public void ZoomOut()
    {
        ZoomImage(-manualZoomDelta);
    }

    private void ZoomImage(float deltaZoom)
    {
        var deltaSize = Vector3.one * (deltaZoom * zoomSpeed);
        var desiredScale = transform.localScale + deltaSize;
        desiredScale = ClampDesiredScale(desiredScale);
        transform.localScale = desiredScale;
    }
}
