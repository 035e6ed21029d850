/*
 * Makes a UI element a draggable entry of a RearrangeableLayoutGroup. A press starts a hold timer,
 * and a drag that begins before holdTimeBeforeDrag is passed to the parent ScrollRect instead.
 * While an item is dragged, Update moves the content each frame, asks the group for a snap index
 * so it can reorder or transfer, and scrolls the list near the viewport edges. On release the
 * content animates back onto its placeholder, layoutTransform. Update also keeps the sizes of the
 * content and the placeholder in sync on each axis.
 */
using System;
using System.Collections;
using LightweightEase;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class RearrangeableLayoutGroup_Item : MonoBehaviour, IDragHandler, IBeginDragHandler, IPointerDownHandler, IPointerUpHandler, IEndDragHandler
{
    public RectTransform rectTransform;
    public RectTransform layoutTransform;
    public CanvasGroup contentCanvasGroup;
    public RearrangeableLayoutGroup rearrangeableList;

    private Vector2 dragOffset;
    /// <summary>
    /// True whenever a press cannot become a drag: before any press, after release, while editing
    /// is locked, or after a drag that started too early.
    /// </summary>
    private bool draggingLocked = true;
    public bool draggingContent;
    private float pointerDownTime;
    private Vector3 cachedDragPointerPosition;
    /// <summary>
    /// Measured once, at the first setup, and reused, so an item keeps its initial size when it is
    /// transferred to another group.
    /// </summary>
    private Vector2? originalContentSize = null;

    private void Update()
    {
        // Once the hold time passes and before any drag begins, the content grows toward a scale
        // of 1.1 as a cue that it can now be dragged.
        if (draggingContent == false && draggingLocked == false && Time.realtimeSinceStartup - pointerDownTime > rearrangeableList.holdTimeBeforeDrag)
            StartCoroutine(ScaleContentAnimation(0.25f, 1.1f));

        if (draggingContent == true)
        {
            // Uses the position cached by OnDrag, so the content keeps tracking and auto-scroll
            // keeps running on frames where the pointer does not move.
            DoDrag(cachedDragPointerPosition);
            AutoScrollOnDrag();
        }

        // On an axis the layout controls, the placeholder size drives the content; otherwise the
        // content drives the placeholder so the layout reserves room for it.
        if (rearrangeableList.layoutControlsHeight)
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, layoutTransform.rect.height);
        else
            layoutTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.height);
        if (rearrangeableList.layoutControlsWidth)
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, layoutTransform.rect.width);
        else
            layoutTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width);
    }

    public void Setup(RectTransform layoutTransform, RearrangeableLayoutGroup rearrangeableList)
    {
        rectTransform = GetComponent<RectTransform>();
        contentCanvasGroup = GetComponent<CanvasGroup>();
        this.layoutTransform = layoutTransform;
        this.rearrangeableList = rearrangeableList;
    }

    public void SetupLayoutAndSizes()
    {
        if (!originalContentSize.HasValue)
        {
            // Rebuilds the layout so the content rect is current before it is read; while the
            // group is inactive the rebuild is skipped and the current rect is recorded as it is.
            ForceUpdateLayout();
            originalContentSize = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
        }

        // The placeholder takes the content's original size, and then the content is placed on it
        // instantly.
        layoutTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalContentSize.Value.x);
        layoutTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, originalContentSize.Value.y);
        MoveContent(false);
    }

    private void ForceUpdateLayout()
    {
        if (!rearrangeableList.gameObject.activeInHierarchy)
        {
            return;
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        rearrangeableList.layoutGroup.CalculateLayoutInputHorizontal();
        rearrangeableList.layoutGroup.CalculateLayoutInputVertical();
        rearrangeableList.layoutGroup.SetLayoutHorizontal();
        rearrangeableList.layoutGroup.SetLayoutVertical();
    }
    
    #region Drag and Drop
    public void OnDrag(PointerEventData eventData)
    {
        // A locked drag is forwarded so that the ScrollRect scrolls normally.
        if (draggingLocked)
        {
            if (rearrangeableList.scrollRect != null)
                rearrangeableList.scrollRect.OnDrag(eventData);
        }
        else
            cachedDragPointerPosition = eventData.position;
    }

    private void DoDrag(Vector2 pointerPosition)
    {
        // Converts the pointer into the content parent's space, and dragOffset keeps the grabbed
        // point under the pointer.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, pointerPosition, Camera.main, out Vector2 localPointerPosition);
        transform.localPosition = localPointerPosition + dragOffset;

        int newSnapIndex = rearrangeableList.GetNewSnapIndexForItem(this);
        // Reorders only when the slot has changed. MoveItem animates the other items, while
        // MoveContent skips this item because draggingContent is true.
        if (newSnapIndex != -1 && newSnapIndex != rearrangeableList.items.IndexOf(this))
            rearrangeableList.MoveItem(this, newSnapIndex);

        if (newSnapIndex == -1)
        {
            // Transfer groups are tried in order only when the item is over no slot in its own
            // group, and full groups are skipped; the first group that reports a slot takes the
            // item and moves it to that slot.
            foreach (RearrangeableLayoutGroup group in rearrangeableList.groupsAllowTransferTo)
            {
                if (group.maxAllowedItemsInGroup != -1 && group.items.Count >= group.maxAllowedItemsInGroup)
                    continue;

                newSnapIndex = group.GetNewSnapIndexForItem(this);
                if (newSnapIndex != -1)
                {
                    group.Transfer(this);
                    group.MoveItem(this, newSnapIndex);
                    break;
                }
            }
        }
    }

    private void AutoScrollOnDrag()
    {
        if (rearrangeableList.scrollRect != null)
        {
            RectTransform viewport = rearrangeableList.scrollRect.viewport;
            // Maps the content's height in the viewport so the bottom is 0 and the top is 1. For
            // example, with pivot 0.5, height 400 and local y -180, the result is -0.45 + 0.5 =
            // 0.05.
            float heightInViewport = Mathf.Clamp01(viewport.transform.InverseTransformPoint(transform.position).y / viewport.rect.height + viewport.pivot.y);

            if (heightInViewport < 0.1f)
            {
                // The speed ramps from the edge to zero at 10% in; at 0.05 it is -250, so the
                // content's y rises by 250 units per second.
                float scrollSpeed = Mathf.Lerp(-500, 0, Mathf.Clamp01(heightInViewport / 0.1f));
                rearrangeableList.scrollRect.content.transform.localPosition -= new Vector3(0f, scrollSpeed * Time.deltaTime);
                return;
            }

            if (heightInViewport > 0.9f)
            {
                // Mirrors the bottom case at the top edge, so the content moves down at up to 500
                // units per second.
                float scrollSpeed = Mathf.Lerp(500, 0, Mathf.Clamp01((1f - heightInViewport) / 0.1f));
                rearrangeableList.scrollRect.content.transform.localPosition -= new Vector3(0f, scrollSpeed * Time.deltaTime);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag that starts before the hold time, or while editing is locked, becomes a scroll
        // instead. draggingLocked stays true, so the later OnDrag and OnEndDrag calls also go to
        // the ScrollRect.
        if (Time.realtimeSinceStartup - pointerDownTime < rearrangeableList.holdTimeBeforeDrag || rearrangeableList.lockEditing)
        {
            if (rearrangeableList.scrollRect != null)
                rearrangeableList.scrollRect.OnBeginDrag(eventData);

            draggingLocked = true;
            return;
        }

        // Content that no longer blocks raycasts lets a drop target under the pointer receive
        // OnDrop. Stopping coroutines halts any move or scale animation that would fight the drag.
        contentCanvasGroup.blocksRaycasts = false;
        StopAllCoroutines();

        draggingContent = true;
        // Draws the dragged content above its sibling content.
        transform.SetAsLastSibling();

        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, Camera.main, out Vector2 localPointerPosition);
        dragOffset = (Vector2)transform.localPosition - localPointerPosition;

        StartCoroutine(ScaleContentAnimation(0.25f, 1.1f));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (rearrangeableList.lockEditing)
            return;

        draggingLocked = false;
        pointerDownTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Ends any drag, whether or not it started. draggingContent must be cleared before
    /// MoveContent, which returns early while dragging.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        contentCanvasGroup.blocksRaycasts = true;
        draggingLocked = true;

        draggingContent = false;

        MoveContent(true);
    }

    /// <summary>
    /// A drag that was not locked needs nothing more here, because OnPointerUp handles the release.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (draggingLocked)
        {
            if (rearrangeableList.scrollRect != null)
                rearrangeableList.scrollRect.OnEndDrag(eventData);
            return;
        }
    }
    #endregion

    public bool WorldPointInLayoutRect(Vector3 worldPoint)
    {
        // Treats the placeholder's pivot as centred and tests the point against ±half its width
        // and height.
        Vector3 localPoint = layoutTransform.InverseTransformPoint(worldPoint);

        if (localPoint.x < -layoutTransform.rect.width / 2)
            return false;
        if (localPoint.y < -layoutTransform.rect.height / 2)
            return false;
        if (localPoint.x > layoutTransform.rect.width / 2)
            return false;
        if (localPoint.y > layoutTransform.rect.height / 2)
            return false;

        return true;
    }

    public void MoveContent(bool animate)
    {
        // Skips snapping while the item is dragged, so the pointer keeps control.
        if (draggingContent)
            return;
        
        StopAllCoroutines();

        // An inactive object cannot run coroutines, so it snaps instantly instead.
        if (animate && gameObject.activeInHierarchy)
        {
            StartCoroutine(MoveContentAnimation(0.25f));
            StartCoroutine(ScaleContentAnimation(0.25f, 1f));
        }
        else
        {
            transform.localPosition = layoutTransform.localPosition;
            contentCanvasGroup.blocksRaycasts = true;
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Interpolates from the scale the item had when this started; the last line sets the exact
    /// target after t passes 1.
    /// </summary>
    IEnumerator ScaleContentAnimation(float animationTime, float targetScale)
    {
        Vector3 currentScaleV3 = transform.localScale;
        Vector3 targetScaleV3 = Vector3.one * targetScale;

        float t = 0;

        while (t < 1)
        {
            transform.localScale = Vector3.Lerp(currentScaleV3, targetScaleV3, t);
            yield return null;
            t += Time.deltaTime / animationTime;
        }

        transform.localScale = targetScaleV3;
    }

    IEnumerator MoveContentAnimation(float animationTime)
    {
        Vector2 startPosition = transform.localPosition;
        // Raycasts stay off while the content moves. The target is read again each frame, so the
        // content follows a placeholder that is still moving.
        contentCanvasGroup.blocksRaycasts = false;
        yield return null;

        float t = 0;

        while (t < 1)
        {
            transform.localPosition = Vector2.Lerp(startPosition, layoutTransform.localPosition, t);
            yield return null;
            t += Time.deltaTime / animationTime;
        }

        transform.localPosition = layoutTransform.localPosition;
        contentCanvasGroup.blocksRaycasts = true;
    }
}
