/*
 * A clickable source icon that toggles between full and half opacity on each click and reports
 * every state change through a callback.
 */
using ThisOtherThing.UI.Shapes;
using System;
using ThisOtherThing.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Repast.Data;

public class SourceFilterToggle : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Ellipse sourceSprite;

    private Action onChange;

    private bool on = true;
    public bool On {
        get => on;
        set {
            on = value;
            // Alpha is 1 when on and 0.5 when off; the mesh is rebuilt so the new fill shows.
            sourceSprite.ShapeProperties.FillColor = new Color(1f, 1f, 1f, value ? 1f : 0.5f);
            sourceSprite.ForceMeshUpdate();

            // Fires on every assignment, even an unchanged value, and does nothing before Setup
            // stores a callback.
            onChange?.Invoke();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        On =! On;
    }

    public void Setup(SourceData sourceData, Action onChange)
    {
        this.onChange = onChange;
        sourceSprite.Sprite = sourceData.sprite;
    }
}
