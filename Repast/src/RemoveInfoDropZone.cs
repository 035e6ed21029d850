using LocalizationSystem;
using Repast.Controllers;
using Repast.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class RemoveInfoDropZone : MonoBehaviour, IDropHandler
{
    /// <summary>
    /// A dragged object may carry both components. Each is handled on its own, so a note can be
    /// recorded as ignored (and no longer a primary clue) and also removed from its list.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        InformationNoteCollectedData droppedNoteData = eventData.pointerDrag.GetComponent<InformationNoteCollectedData>();
        RearrangeableLayoutGroup_Item droppedItem = eventData.pointerDrag.GetComponent<RearrangeableLayoutGroup_Item>();

        if (droppedNoteData != null)
        {
            ScenarioController.Instance.scenarioProgress.AddIgnoredInformation(droppedNoteData.Information);
            ScenarioController.Instance.scenarioProgress.primaryInformation.Remove(droppedNoteData.Information);
        }

        if (droppedItem != null)
        {
            droppedItem.rearrangeableList.RemoveItem(droppedItem);
            // The remaining items animate to close the gap.
            droppedItem.rearrangeableList.SnapAllElementsToPosition();
        }
    }
}
