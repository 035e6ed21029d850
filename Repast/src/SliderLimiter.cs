/*
 * Shows a selected range [Min, Max], given as fractions of the parent's width, by resizing and
 * moving this RectTransform over its parent. It eases with QuadInOut over one second or jumps, and
 * the width is rounded to a multiple of 22 units.
 */
using UnityEngine;
using System.Collections;
using LightweightEase;

public class SliderLimiter : MonoBehaviour
{
    private RectTransform rectTransform;
    private RectTransform rectParentTransform;
    public float Min { get; private set; }
    public float Max { get; private set; }

    private float SliderWidth => rectParentTransform.rect.width;

    void Awake()
    {
        // The casts throw if this object or its parent has no RectTransform.
        rectTransform = (RectTransform)transform;
        rectParentTransform = (RectTransform)transform.parent;
        Min = 0f;
        Max = 1f;
    }

    public void Set(float min, float max, bool animate = true)
    {
        Min = min;
        Max = max;

        // For example, with a parent 440 wide, min 0.25 and max 0.75, the span is 0.5 and the
        // centre is 0.5, giving a width of 220 and x = 220 − 220 = 0, so a local x of 0 is the
        // parent's middle.
        float percentage = max - min;
        float position = min + percentage / 2f;
        float targetWidth = RoundToNearestSegmentLength(SliderWidth * percentage, 22);
        float targetXPos = position * SliderWidth - SliderWidth / 2f;

        StopAllCoroutines();
        // With an animation time of 0, t becomes infinite after the first frame, so an instant set
        // still lands one frame later.
        StartCoroutine(Animate(targetWidth, targetXPos, animate ? 1f : 0f));
    }

    private int RoundToNearestSegmentLength(float input, int segmentLength)
    {
        // A negative width, where max is below min, becomes 0.
        input = Mathf.Max(0, input);
        return (Mathf.RoundToInt(input / segmentLength) * segmentLength);
    }

    IEnumerator Animate(float targetWidth, float targetXPos, float animationTime)
    {
        float startWidth = rectTransform.rect.width;
        float startXPos = rectTransform.localPosition.x;

        float t = 0f;
        while (t < 1)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Ease.QuadInOut(startWidth, targetWidth, t));
            rectTransform.localPosition = new Vector3(Ease.QuadInOut(startXPos, targetXPos, t), 0f, 0f);
            yield return null;
            t += Time.deltaTime / animationTime;
        }

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetWidth);
        rectTransform.localPosition = new Vector3(targetXPos, 0f, 0f);
    }
}
