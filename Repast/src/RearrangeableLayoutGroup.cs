/*
 * Keeps an ordered list of draggable items whose visible content lives under contentParent, while
 * each item has an empty placeholder RectTransform under this object's LayoutGroup. The layout
 * positions the placeholders, and each item's content then jumps or animates onto its own
 * placeholder. AddItem, Transfer, RemoveItem and MoveItem keep the items list, the placeholders
 * and the callbacks in step, and SnapAllElementsToPosition sends every item back to its
 * placeholder. GetNewSnapIndexForItem tells a dragged item which slot it is over; the item uses
 * that to reorder within this group or to move into another group.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LightweightEase;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class RearrangeableLayoutGroup : MonoBehaviour
{
    public enum LayoutGroupType
    {
        HORIZONTAL,
        VERTICAL,
        GRID
    }

    public Action<GameObject> onItemAdded;
    public Action<GameObject> onItemRemoved;
    public Action<GameObject, RearrangeableLayoutGroup> onItemTransferred;
    public Action<GameObject, int> onItemMoved;

    public bool lockEditing = false;
    public float holdTimeBeforeDrag = 0.25f;
    public Transform contentParent;
    /// <summary>
    /// The order in this list is the logical order used as the snap index and reported by
    /// onItemMoved.
    /// </summary>
    [NonSerialized] public List<RearrangeableLayoutGroup_Item> items = new List<RearrangeableLayoutGroup_Item>();
    public List<RearrangeableLayoutGroup> groupsAllowTransferTo;
    /// <summary>
    /// -1 means no limit; otherwise items from other groups stop transferring in once Count reaches
    /// this value.
    /// </summary>
    public int maxAllowedItemsInGroup = -1;
    [NonSerialized] public ScrollRect scrollRect;

    public LayoutGroup layoutGroup;
    public bool layoutControlsWidth;
    public bool layoutControlsHeight;

    /// <summary>
    /// Start sets this from whichever horizontal, vertical or grid layout it finds first, and
    /// GetNewSnapIndexForItem uses it to decide how overlap is tested.
    /// </summary>
    private LayoutGroupType layoutGroupType;

    void Start()
    {
        // Assigned before the children are wrapped, because each AddItem forces a layout pass on
        // it through SetupLayoutAndSizes.
        layoutGroup = GetComponent<LayoutGroup>();
        scrollRect = GetComponentInParent<ScrollRect>();

        foreach (RectTransform toAdd in contentParent)
        {
            AddItem(toAdd);
        }

        HorizontalLayoutGroup horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
        if (horizontalLayoutGroup != null)
        {
            // These flags decide the direction of Update's size sync: on a controlled axis the
            // placeholder size drives the content, otherwise the content drives the placeholder.
            layoutControlsWidth = horizontalLayoutGroup.childControlWidth;
            layoutControlsHeight = horizontalLayoutGroup.childControlHeight;
            layoutGroupType = LayoutGroupType.HORIZONTAL;
            return;
        }
        
        VerticalLayoutGroup verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
        if (verticalLayoutGroup != null)
        {
            layoutGroupType = LayoutGroupType.VERTICAL;
            layoutControlsWidth = verticalLayoutGroup.childControlWidth;
            layoutControlsHeight = verticalLayoutGroup.childControlHeight;
            return;
        }
        
        GridLayoutGroup gridLayoutGroup = GetComponent<GridLayoutGroup>();
        if (gridLayoutGroup != null)
        {
            layoutGroupType = LayoutGroupType.GRID;
            // A grid layout always sets the cell size, so both axes count as controlled.
            layoutControlsWidth = true;
            layoutControlsHeight = true;
            return;
        }
        
        Debug.LogError("No layoutgroup found");
    }

    public RearrangeableLayoutGroup_Item AddItem(RectTransform item)
    {
        item.transform.SetParent(contentParent, false);

        // The placeholder is a new GameObject appended as the last child, so the layout places it
        // after the existing ones, matching items.Add below.
        GameObject itemLayoutGameObject = new GameObject(item.name + "_Layout");
        RectTransform itemLayoutTransform = itemLayoutGameObject.AddComponent<RectTransform>();
        itemLayoutTransform.SetParent(transform, false);

        RearrangeableLayoutGroup_Item rearrangeableItem = item.gameObject.AddComponent<RearrangeableLayoutGroup_Item>();
        rearrangeableItem.Setup(itemLayoutTransform, this);
        rearrangeableItem.SetupLayoutAndSizes();

        // Runs before the new item is in items, so only the existing items jump instantly onto
        // their shifted placeholders; the new item was already placed by its own MoveContent.
        SnapAllElementsToPosition(false);
        items.Add(rearrangeableItem);

        onItemAdded?.Invoke(rearrangeableItem.gameObject);
        return rearrangeableItem;
    }

    public void Transfer(RearrangeableLayoutGroup_Item item)
    {
        // Detaches the item from its old group first, and that group's remaining items animate to
        // close the gap.
        item.rearrangeableList.items.Remove(item);
        item.rearrangeableList.SnapAllElementsToPosition(true);

        items.Add(item);
        item.rearrangeableList = this;
        item.layoutTransform.SetParent(transform, false);
        // Keeping the world position leaves the content where the pointer has it, so the final
        // snap animates from there; the placeholder needs no such care because the layout will
        // place it.
        item.transform.SetParent(contentParent, true);
        item.SetupLayoutAndSizes();

        onItemTransferred?.Invoke(item.gameObject, this);

        SnapAllElementsToPosition();
    }

    public void RemoveItem(int position, bool destroyGameobject = true)
    {
        // An invalid position throws from the List indexer.
        RemoveItem(items[position], destroyGameobject);
    }

    public void RemoveItem(RearrangeableLayoutGroup_Item item, bool destroyGameobject = true)
    {
        items.Remove(item);

        onItemRemoved?.Invoke(item.gameObject);

        // When destroyGameobject is false, only the item component and its placeholder go, so the
        // content survives as a plain child of contentParent. Destroy is deferred, so
        // item.layoutTransform can still be read on the next line.
        Destroy(item);
        Destroy(item.layoutTransform.gameObject);
        if (destroyGameobject)
            Destroy(item.gameObject);
    }

    public void MoveItem(int currentPosition, int newPosition)
    {
        MoveItem(items[currentPosition], newPosition);
    }

    public void MoveItem(RearrangeableLayoutGroup_Item item, int position)
    {
        items.Remove(item);
        items.Insert(position, item);
        item.layoutTransform.SetSiblingIndex(position + 1);

        onItemMoved?.Invoke(item.gameObject, position);

        SnapAllElementsToPosition(true);
    }

    public int GetNewSnapIndexForItem(RearrangeableLayoutGroup_Item item)
    {
        Vector2 pos = item.transform.localPosition;

        // An empty group has no placeholder to overlap, so it accepts the item at index 0 when the
        // item's world Y is within 0.25 units of the group's.
        if (items.Count == 0 && Mathf.Abs(item.transform.position.y - transform.position.y) < 0.25f)
            return 0;

        for (int i = 0; i < items.Count; i++)
        {
            if (item == items[i])
                continue;

            if (items[i].WorldPointInLayoutRect(item.transform.position))
            {
                // In a grid, or for an item that is not yet in this group, overlapping any
                // placeholder claims that index.
                if (layoutGroupType == LayoutGroupType.GRID || items.Contains(item) == false)
                    return Mathf.Clamp(i, 0, items.Count - 1);

                if (layoutGroupType == LayoutGroupType.VERTICAL)
                {
                    // Within a vertical list the item must be less than half its own placeholder
                    // height from the other centre; for example, with 100-unit rows it must be
                    // within 50 above or below before the two swap.
                    if (Mathf.Abs(pos.y - items[i].layoutTransform.localPosition.y) < item.layoutTransform.rect.height / 2)
                        return i;
                    continue;
                }

                if (layoutGroupType == LayoutGroupType.HORIZONTAL)
                {
                    if (Mathf.Abs(pos.x - items[i].layoutTransform.localPosition.x) < item.layoutTransform.rect.width / 2)
                        return i;
                    continue;
                }
            }
        }
        // -1 means the item is over no other placeholder, and DoDrag then tries the transfer
        // groups.
        return -1;
    }

    public void SnapAllElementsToPosition(bool animate = true)
    {
        // Forces a layout pass so that placeholder positions are current before the items read
        // them.
        Canvas.ForceUpdateCanvases();
        foreach (var item in items)
        {
            item.MoveContent(animate);
        }
    }
}
