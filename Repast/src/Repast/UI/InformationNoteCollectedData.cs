/*
 * Adds a "new" indicator to a collected-data note and hides it each time the collected-data screen
 * raises onClose. It subscribes in Start and unsubscribes in OnDestroy, so destroyed tiles stop
 * receiving that event.
 */
using UnityEngine;

namespace Repast.UI
{

    public class InformationNoteCollectedData : InformationNote
    {
        public NewIndicator newCardIndicator;

        private CollectedDataScreen collectedDataScreen;

        private void HideNewIndicator()
        {
            this.newCardIndicator.Hide();
        }

        private void Start()
        {
            this.collectedDataScreen = Controllers.ScreenController.Instance.GetScreen<CollectedDataScreen>();
            this.collectedDataScreen.onClose += HideNewIndicator;
        }

        private void OnDestroy()
        {
            // If the tile is destroyed before Start runs, the screen field was never set, so there
            // is nothing to unsubscribe.
            if (this.collectedDataScreen != null)
            {
                this.collectedDataScreen.onClose -= HideNewIndicator;
            }
        }
    }
}
