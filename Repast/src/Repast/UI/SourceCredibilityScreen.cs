/*
 * Drives the screen where the player judges how credible a source is before investigating it. Show
 * fills in the source's picture and texts and spreads its background information over randomly
 * chosen buttons. Items flagged openFromStart are revealed at once. Each of the other items is
 * revealed, in queue order, when any hidden button finishes its research, and its credibility
 * indicator then limits the toggle group. Picking a credibility shows the confirm button.
 * Confirming logs an analytics event, stores the estimate, shows the score, and waits for a click
 * or 30 seconds. It then hands the source to SourceInvestigationScreen, showing an intro popup on
 * the very first pass.
 */
using Repast.Controllers;
using Repast.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Repast.UI
{
    public class SourceCredibilityScreen : ScreenBase
    {
        [SerializeField]
        private LargeSourcePicture picture;
        [SerializeField]
        private TextMeshProUGUI textSourceName;
        [SerializeField]
        private TextMeshProUGUI textSourceDescription;
        [SerializeField]
        private Button startInvestigationButton;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private CredibilityToggleGroup credibilityToggleGroup;
        [SerializeField]
        private BackgroundInformationButton[] backgroundInformationButtons;
        [SerializeField]
        private SourceZoomPopupScreen sourceZoomPopupScreen;
        [SerializeField]
        private Button openSourceZoomPopupScreenButton;

        /// <summary>
        /// Holds the background items that aren't open from the start, in source order. Each
        /// finished research takes the next one, whichever button was used.
        /// </summary>
        private Queue<BackgroundInformationData> backgroundInformationToReveal;

        private SourceData sourceData;

        /// <summary>
        /// Keeps the last chosen value even after the choice is cleared; it is read only when the
        /// confirm button is pressed.
        /// </summary>
        private int selectedCredibility;
        /// <summary>
        /// Despite its name, this holds the Time.time value when Show ran, and the elapsed seconds
        /// are derived from it later.
        /// </summary>
        private float timeSinceShow;

        private void Start()
        {
            startInvestigationButton.onClick.AddListener(EndCredibilityInvestigation);
            openSourceZoomPopupScreenButton.onClick.AddListener(OpenSourceZoomPopupScreen);
            backButton.onClick.AddListener(GoBack);
        }

        public void Show(SourceData sourceData)
        {
            // No estimate has been stored yet, so this is the player's first source. When the
            // intro popup closes, the tutorial starts. GetTutorial needs an active background
            // button, and those are activated further down in Show.
            if(ScenarioController.Instance.scenarioProgress.EstimatedCredibility.Count == 0)
            {
                Popup.Show("", LocalizationSystem.Localization.Instance.GetLocalizedString("CredibilityIntro"), () =>
                {
                    Tutorial.TutorialSystem.Instance.StartTutorial(GetTutorial());
                });
            }

            this.sourceData = sourceData;

            base.Show();
            // The confirm button stays hidden until SetSelectedCredibility receives a value.
            startInvestigationButton.gameObject.SetActive(false);
            picture.Set(sourceData);
            textSourceName.text = LocalizationSystem.Localization.Instance.GetLocalizedString(sourceData.name);
            textSourceDescription.text = LocalizationSystem.Localization.Instance.GetLocalizedString(sourceData.description);
            sourceZoomPopupScreen.SetPicture(sourceData.sprite);
            SetupBackgroundInformationButtons(sourceData.backgroundInformations);
            SetButtonsInteractable(true, null);

            timeSinceShow = Time.time;
        }

        public void OpenSourceZoomPopupScreen()
        {
            sourceZoomPopupScreen.OpenPopup();
        }

        /// <summary>
        /// A null value only hides the confirm button and leaves selectedCredibility unchanged.
        /// </summary>
        public void SetSelectedCredibility(int? value)
        {
            if (value != null)
            {
                selectedCredibility = value.Value;
                startInvestigationButton.gameObject.SetActive(true);
            }
            else
            {
                startInvestigationButton.gameObject.SetActive(false);
            }
        }

        private void GoBack()
        {
            Hide();
            ScreenController.Instance.GetScreen<SourcesOverviewScreen>().Show();
        }

        private void EndCredibilityInvestigation()
        {
            var tag = "AssignedCredibility";
            var parameters = new Dictionary<string, object>()
            {
                {"Scenario", ScenarioController.Instance.SelectedScenario.name },
                {"Source", sourceData.name },
                {"Player assigned credibility", selectedCredibility },
                {"Real credibility", sourceData.credibility },
                {"Number of background research done", ScenarioController.Instance.scenarioProgress.GetUnlockedBackgroundInformation(sourceData).Count },
                {"Time spend", Mathf.RoundToInt(Time.time - timeSinceShow) }
            };

            AnalyticsEvent.Custom(tag, parameters);

            startInvestigationButton.OnDeselect(null); // Get it to reset its highlighted state
            StartCoroutine(EndCredibilityCheckRoutine());
        }

        private void SetupBackgroundInformationButtons(IEnumerable<BackgroundInformationData> backgroundInformations)
        {
            foreach (var button in backgroundInformationButtons)
            {
                button.gameObject.SetActive(false);
                // Buttons are hidden and rewired on every Show, so buttons left over from a
                // previous source start hidden.
                button.Setup(OnBackgroundResearchButtonClicked, OnBackgroundInfoResearchDoneButton);
            }

            var buttonList = new List<BackgroundInformationButton>(backgroundInformationButtons);

            // Each open item takes a random free button, is revealed at once and is unlocked in
            // the progress. The array needs at least as many buttons as the source has background
            // items, or the random index fails once the list is empty.
            foreach (var data in backgroundInformations.Where((d) => { return d.openFromStart; }))
            {
                var button = buttonList[UnityEngine.Random.Range(0, buttonList.Count)];
                button.gameObject.SetActive(true);
                buttonList.Remove(button);

                button.Reveal(data);
                ScenarioController.Instance.scenarioProgress.UnlockBackgroundInformation(sourceData, data);
            }

            backgroundInformationToReveal = new Queue<BackgroundInformationData>(backgroundInformations.Where((d) => { return !d.openFromStart; }));
            // This reserves one random visible but unrevealed button per queued item. For example,
            // with 5 buttons, 2 open items and 1 queued item, 3 buttons show and 2 stay hidden.
            for (int i = 0; i < backgroundInformationToReveal.Count; i++)
            {
                var button = buttonList[UnityEngine.Random.Range(0, buttonList.Count)];
                button.gameObject.SetActive(true);
                buttonList.Remove(button);
            }
        }

        private void OnBackgroundResearchButtonClicked(BackgroundInformationButton button)
        {
            // While one button researches, all the others are locked so that only one reveal runs
            // at a time.
            SetButtonsInteractable(false, button);
        }

        private void OnBackgroundInfoResearchDoneButton(BackgroundInformationButton button)
        {
            // The item comes from the front of the queue, so its content depends on reveal order
            // and not on which button was clicked.
            var data = backgroundInformationToReveal.Dequeue();
            button.Reveal(data);
            SetButtonsInteractable(true, button);
            ApplyLimitToToggles(data.credibilityIndicator);
            ScenarioController.Instance.scenarioProgress.UnlockBackgroundInformation(sourceData, data);
        }

        private void SetButtonsInteractable(bool interactable, BackgroundInformationButton ignore)
        {
            foreach (var button in backgroundInformationButtons)
            {
                // The ignored button is left in whatever state it manages itself.
                if (button != ignore)
                {
                    button.SetInteractable(interactable);
                }
            }
        }

        public void ApplyLimitToToggles(RangedFloat range)
        {
            credibilityToggleGroup.ApplyLimit(range);
        }

        private IEnumerator EndCredibilityCheckRoutine()
        {
            // Input to this screen is blocked until the routine finishes, so no second confirm or
            // research can start while the score is showing.
            canvasGroup.blocksRaycasts = false;
            // The estimate is stored before the score is shown. The later first-time check looks
            // only at investigation data, not at this value.
            ScenarioController.Instance.scenarioProgress.SetEstimatedCredibility(sourceData, selectedCredibility);

            credibilityToggleGroup.CalculateAndShowScore(sourceData.credibility, LocalizationSystem.Localization.Instance.GetLocalizedString(sourceData.credibilityDescription));

            // Wait one frame to ensure that clicking ist valid to continue
            yield return null;
            // The result stays up until the first left mouse release or until 30 seconds of scaled
            // frame time have passed, whichever comes first.
            float waitTime = 30;

            while (waitTime > 0)
            {
                if (UnityEngine.Input.GetMouseButtonUp(0)) // Click anywhere to continue
                {
                    break;
                }
                else
                {
                    waitTime -= Time.deltaTime;
                }
                yield return null;
            }

            // At the very first time you do this, we will show you some extra information
            if (ScenarioController.Instance.scenarioProgress.RelevantInformation.Count == 0 && ScenarioController.Instance.scenarioProgress.GetIgnoredInformationData().Count == 0)
            {
                var waitingForPopup = true;
                Popup.Show("", LocalizationSystem.Localization.Instance.GetLocalizedString("InvestigationIntro"), () =>
                {
                    waitingForPopup = false;
                });

                // The routine pauses until the popup's close callback clears the flag.
                yield return new WaitWhile(() => waitingForPopup);
            }



            canvasGroup.blocksRaycasts = true;
            Hide();
            ScreenController.Instance.GetScreen<SourceInvestigationScreen>().Show(sourceData);
        }

        public override Queue<Tutorial.Hint> GetTutorial()
        {
            var result = new Queue<Tutorial.Hint>();

            result.Enqueue(new Tutorial.Hint(picture.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceCredibility_1"), Tutorial.Hint.TextPosition.RIGHT, 200));
            // First throws if no background button is active, so this must run after
            // SetupBackgroundInformationButtons has shown at least one.
            var background = backgroundInformationButtons.First((b) => { return b.gameObject.activeSelf; });
            result.Enqueue(new Tutorial.Hint(background.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceCredibility_2"), Tutorial.Hint.TextPosition.AUTO, 150));

            return result;
        }
    }
}
