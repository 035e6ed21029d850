/*
 * Copies the width and height of a reference RectTransform onto a LayoutElement, as either its
 * preferred size or its min size. It checks every frame, in edit mode as well as play mode, and
 * writes only when the sizes differ.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetLayoutSizeToRefRect : MonoBehaviour
{
    [SerializeField] private RectTransform rectTransfromReference;
    [SerializeField] private LayoutElement layoutElement;
    private enum Type
    {
        Preferred,
        Min 
    }
    /// <summary>
    /// Chooses which LayoutElement pair receives the size; the other pair is set to -1.
    /// </summary>
    [SerializeField] private Type type;

    // Update is called once per frame
    void Update()
    {
        // Does nothing until both references are assigned.
        if (rectTransfromReference == null || layoutElement == null) { return; }

        // Compares against the pair the current mode writes, so switching mode triggers one
        // rewrite on the next frame.
        if (rectTransfromReference.rect.width != GetCurrentWidth() || rectTransfromReference.rect.height != GetCurrentHeight())
        {
            UpdateSize(rectTransfromReference.rect.width, rectTransfromReference.rect.height);
        }
    }

    private void UpdateSize(float width, float height)
    {
        if(type == Type.Preferred)
        {
            // -1 tells the layout system to ignore that value, so only the chosen pair takes
            // effect.
            layoutElement.minHeight = -1;
            layoutElement.minWidth = -1;
            layoutElement.preferredHeight = height;
            layoutElement.preferredWidth = width;
        }
        else
        {
            layoutElement.minHeight = height;
            layoutElement.minWidth = width;
            layoutElement.preferredHeight = -1;
            layoutElement.preferredWidth = -1;
        }
    }

    private float GetCurrentHeight()
    {
        if(type == Type.Preferred)
        {
            return layoutElement.preferredHeight;
        }
        else
        {
            return layoutElement.minHeight;
        }
    }

    private float GetCurrentWidth()
    {
        if(type == Type.Preferred)
        {
            return layoutElement.preferredWidth;
        }
        else
        {
            return layoutElement.minWidth;
        }
    }
}
