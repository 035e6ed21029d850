/*
 * Keeps one note tile per collected InformationData, in two reorderable groups: included and
 * primary. Events from those groups write back to the scenario progress. Transfers between the
 * groups add data to or remove it from primaryInformation, and moves inside the included group
 * update the order through SetOrder. Source filters show or hide tiles. While any tile is hidden,
 * editing is locked in both groups. When the scenario ends, both groups are emptied and the tile
 * map is reset.
 */
using System.Collections.Generic;
using UnityEngine;
using LightweightEase;
using Repast.Data;
using Repast.Controllers;

namespace Repast.UI
{
    public class ScrollViewCollectedInfo : MonoBehaviour
    {
        [SerializeField] InformationNoteCollectedData informationTilePrefab;
        [SerializeField] SourceFilters sourceFilters;

        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] GameObject primaryCluesHint;


        [SerializeField] RearrangeableLayoutGroup primaryInformationTiles;
        [SerializeField] RearrangeableLayoutGroup includedInformationTiles;

        /// <summary>
        /// Holds at most one tile per data item. It is used for lookups in MoveIncludedItem and for
        /// visibility passes in OnFiltersChanged.
        /// </summary>
        private Dictionary<InformationData, InformationNoteCollectedData> informationTiles = new Dictionary<InformationData, InformationNoteCollectedData>();

        private void Start()
        {
            sourceFilters.onFiltersChanged += OnFiltersChanged;
            ScenarioController.Instance.onScenarioEnded += Cleanup;

            // A transfer reported by the included group removes the data from primaryInformation,
            // and one reported by the primary group adds it.
            includedInformationTiles.onItemMoved += IncludedItemMoved;
            includedInformationTiles.onItemTransferred += RemoveFromPrimary;

            primaryInformationTiles.onItemTransferred += AddToPrimary;
            primaryInformationTiles.onItemRemoved += PrimaryItemRemoved;
        }

        /// <summary>
        /// Raised when a tile leaves the primary list for good, on the bin or at a scenario's end;
        /// the hint shows again once that list is empty.
        /// </summary>
        private void PrimaryItemRemoved(GameObject item)
        {
            primaryCluesHint.gameObject.SetActive(primaryInformationTiles.items.Count == 0);
        }

        private void AddToPrimary(GameObject item, RearrangeableLayoutGroup targetGroup)
        {
            var data = item.GetComponent<InformationNoteCollectedData>().Information;
            ScenarioController.Instance.scenarioProgress.primaryInformation.Add(data);

            // The count is read after the transfer, so the hint disappears as soon as the first
            // tile lands in the primary group.
            primaryCluesHint.gameObject.SetActive(primaryInformationTiles.items.Count == 0);
        }

        private void RemoveFromPrimary(GameObject item, RearrangeableLayoutGroup targetGroup)
        {
            var data = item.GetComponent<InformationNoteCollectedData>().Information;
            ScenarioController.Instance.scenarioProgress.primaryInformation.Remove(data);

            primaryCluesHint.gameObject.SetActive(primaryInformationTiles.items.Count == 0);
        }

        /// <summary>
        /// StopAllCoroutines cancels an unfinished fade from Hide, so the two fades never run
        /// against each other.
        /// </summary>
        public void Show()
        {
            canvasGroup.blocksRaycasts = true;

            StopAllCoroutines();
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 1f, Ease.QuadInOut, 0.5f));
        }

        public void Hide()
        {
            canvasGroup.blocksRaycasts = false;

            StopAllCoroutines();
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 0f, Ease.QuadInOut, 0.5f));
        }

        public void SnapData()
        {
            includedInformationTiles.SnapAllElementsToPosition(true);
            primaryInformationTiles.SnapAllElementsToPosition(true);
        }

        /// <summary>
        /// Passes the group's new index straight through to SetOrder as the data's order.
        /// </summary>
        private void IncludedItemMoved(GameObject item, int newPosition)
        {
            var data = item.GetComponent<InformationNoteCollectedData>().Information;
            ScenarioController.Instance.scenarioProgress.SetOrder(data, newPosition);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the data has no tile. Unhooking the handler keeps an
        /// order that comes from the scenario progress from being written back to it.
        /// </summary>
        public void MoveIncludedItem(InformationData data, int newPosition)
        {
            includedInformationTiles.onItemMoved -= IncludedItemMoved; // prevent from looping
            includedInformationTiles.MoveItem(informationTiles[data].gameObject.GetComponent<RearrangeableLayoutGroup_Item>(), newPosition);
            includedInformationTiles.onItemMoved += IncludedItemMoved;
        }

        private void IgnoredItemMoved(GameObject item, int newPosition)
        {

        }

        private void Cleanup()
        {
            // Copies the items first, because RemoveItem changes the group's list while the loop
            // runs.
            var includedItems = new List<RearrangeableLayoutGroup_Item>(includedInformationTiles.items);
            foreach (var item in includedItems)
            {
                includedInformationTiles.RemoveItem(item, true);
            }

            var primaryItems = new List<RearrangeableLayoutGroup_Item>(primaryInformationTiles.items);
            foreach (var item in primaryItems)
            {
                primaryInformationTiles.RemoveItem(item, true);
            }

            // A fresh map lets the same data get a new tile in the next scenario.
            informationTiles = new Dictionary<InformationData, InformationNoteCollectedData>();
        }

        public void AddInformation(InformationData information)
        {
            // Adding the same data twice is ignored.
            if (informationTiles.ContainsKey(information)) { return; }
            var infoTile = Instantiate(informationTilePrefab);
            infoTile.Setup(information);
            // IsOn returns false for a source with no toggle, so such a tile starts hidden.
            infoTile.gameObject.SetActive(sourceFilters.IsOn(information.source));

            informationTiles.Add(information, infoTile);

            includedInformationTiles.AddItem(infoTile.transform as RectTransform);
            // A hidden new tile locks reordering as a filter change would.
            OnFiltersChanged();
        }

        /// <summary>
        /// Applies every filter state and locks editing in both groups if even one tile is hidden.
        /// For example, with three tiles of which one belongs to a source that is switched off,
        /// that tile is hidden and both groups are locked. Once every tile is visible again, both
        /// groups unlock.
        /// </summary>
        private void OnFiltersChanged()
        {
            bool lockEditing = false;

            foreach (var tile in informationTiles)
            {
                bool on = sourceFilters.IsOn(tile.Key.source);
                tile.Value.gameObject.SetActive(on);

                if (!on)
                {
                    lockEditing = true;
                }
            }

            includedInformationTiles.lockEditing = lockEditing;
            primaryInformationTiles.lockEditing = lockEditing;
        }

        /// <summary>
        /// Destroys every mapped tile and empties the map, so AddInformation accepts the same data
        /// again afterwards.
        /// </summary>
        public void RemoveAllTiles()
        {
            foreach (var item in informationTiles.Values)
            {
                Destroy(item.gameObject);
            }
            informationTiles.Clear();
        }

        public void RemoveNewCardsIndicators()
        {
            foreach (var item in informationTiles.Values)
            {
                // Deactivates the indicator object directly rather than calling its Hide method.
                item.newCardIndicator.gameObject.SetActive(false);
            }
        }
    }
}
