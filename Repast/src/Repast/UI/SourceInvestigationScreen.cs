/*
 * Drives the screen where the player researches a source for information notes. Each finished
 * research draws a random information item that this source hasn't yet given, and spawns a
 * draggable note for it at the research button. While that note is unplaced, the leave button
 * stays disabled. Placing the note re-enables leaving and, if any items remain, the research
 * button. Leaving logs how many notes were sorted correctly, destroys the notes, unlocks any new
 * child sources with a popup listing them, and returns to the sources overview.
 */
using Repast.Controllers;
using Repast.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace Repast.UI
{
    public class SourceInvestigationScreen : ScreenBase
    {
        [SerializeField]
        private ResearchButton investigateButton;
        [SerializeField]
        private Button leaveInvestigationButton;
        [SerializeField]
        private FlipObject pictureFlipObject;
        [SerializeField]
        private LargeSourcePicture picture;
        [SerializeField]
        private TextMeshProUGUI sourceName;
        [SerializeField]
        private InformationNote informationNotePrefab;
        [SerializeField]
        private SourceZoomPopupScreen sourceZoomPopupScreen;
        [SerializeField]
        private Button openSourceZoomPopupScreenButton;
        
        [SerializeField]
        private Transform relevantSpot;
        [SerializeField]
        private Transform ignoreSpot;

        /// <summary>
        /// Only notes spawned since the last leave are kept here, because the list is cleared when
        /// the player leaves.
        /// </summary>
        private List<InformationNote> informationNotes = new List<InformationNote>();

        /// <summary>
        /// Refilled from the progress on every Show, and shrunk by one each time a note is spawned.
        /// </summary>
        private List<InformationData> unacquiredInformation;

        private SourceData source;
        
        /// <summary>
        /// Per component instance, so the tutorial plays on the first Show that still has
        /// information to give.
        /// </summary>
        private bool firstTimeOpen = true;
        private float timeSinceShow;

        private void Awake()
        {
            investigateButton.onResearchDone += InvestigateResearchDone;
            leaveInvestigationButton.onClick.AddListener(ClickedLeaveInvestigateButton);
        }

        private IEnumerator ShowFlipAnimation()
        {
            // Unflipped first, so the reveal always plays from the same face.
            if(pictureFlipObject.Flipped)
            {
                pictureFlipObject.Flip(false);
            }

            // The flip button graphic is hidden during the automatic flip and shown again once it
            // is done.
            pictureFlipObject.buttonGraphic.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            pictureFlipObject.Flip(true);
            yield return new WaitForSeconds(1.5f);
            pictureFlipObject.buttonGraphic.gameObject.SetActive(true);
            pictureFlipObject.Flip(true);
        }


        public void Show(SourceData source)
        {
            this.source = source;

            base.Show();
            sourceName.text = LocalizationSystem.Localization.Instance.GetLocalizedString(source.name);
            GetUnacquiredInformationData();

            picture.Set(source);

            // When nothing is left to acquire, research is disabled and the flip and tutorial are
            // skipped.
            if (unacquiredInformation != null && unacquiredInformation.Count == 0)
            {
                investigateButton.SetButtonInactive();
            }
            else
            {
                investigateButton.ReEnableButton(false);
                StartCoroutine(ShowFlipAnimation());

                if (firstTimeOpen)
                {
                   Tutorial.TutorialSystem.Instance.StartTutorial(GetTutorial());
                }
                firstTimeOpen = false;
            }

            timeSinceShow = Time.time;

            sourceZoomPopupScreen.SetPicture(source.sprite);
            // Removing before adding keeps exactly one listener, however often Show is called.
            openSourceZoomPopupScreenButton.onClick.RemoveListener(OpenSourceZoomPopupScreen);
            openSourceZoomPopupScreenButton.onClick.AddListener(OpenSourceZoomPopupScreen);
        }

        public void OpenSourceZoomPopupScreen()
        {
            sourceZoomPopupScreen.OpenPopup();
        }

        private void InvestigateResearchDone()
        {
            if (unacquiredInformation.Count == 0)
            {
                return;
            }

            // The drawn item is removed from the list, so the same item can't be drawn twice in
            // one visit.
            var informationData = unacquiredInformation[UnityEngine.Random.Range(0, unacquiredInformation.Count)];
            unacquiredInformation.Remove(informationData);

            // Leaving is blocked until the note is placed, which ensures every tracked note has
            // been sorted when the player leaves.
            leaveInvestigationButton.interactable = false;

            var note = Instantiate(informationNotePrefab, this.transform);
            note.transform.position = investigateButton.transform.position;
            note.Setup(informationData);
            // The button's world position doubles as the note's home, so a note dropped away from
            // both spots returns there.
            note.GetComponent<InformationNoteDrag>().Setup(relevantSpot, ignoreSpot, investigateButton.transform.position, () =>
            {
                leaveInvestigationButton.interactable = true;
                // Research is turned back on only while items remain, so the last note leaves the
                // button inactive.
                if (unacquiredInformation.Count > 0)
                {
                     investigateButton.ReEnableButton(true);
                }
            });

            informationNotes.Add(note);
        }

        private void ClickedLeaveInvestigateButton()
        {
            // Send analytics event
            var score = 0;
            var relevantInformation = ScenarioController.Instance.scenarioProgress.RelevantInformation;
            var ignoredInformation = ScenarioController.Instance.scenarioProgress.GetIgnoredInformationData();

            foreach(var note in informationNotes)
            {
                // A note with score 0 counts as correct wherever it lands. A positive note counts
                // only if it is in the relevant list, and a negative note only if it is in the
                // ignored list. For example, notes scored 2 (relevant), -1 (relevant) and 0
                // (ignored) give 2 correct out of 3.
                if(note.Information.informationScore == 0)
                {
                    score++;
                }

                if (note.Information.informationScore > 0 && relevantInformation.Contains(note.Information))
                {
                    score++;
                }
                else if(note.Information.informationScore < 0 && ignoredInformation.Contains(note.Information))
                {
                    score++;
                }
            }

            var tag = "SourceInvestigationDone";
            var parameters = new Dictionary<string, object>()
            {
                { "Scenario", ScenarioController.Instance.SelectedScenario.name },
                { "Source", source.name },
                { "Number of information evaluated", informationNotes.Count },
                { "Number of information evaluated correctly", score },
                { "Time spend", Mathf.RoundToInt(Time.time - timeSinceShow) }
            };

            AnalyticsEvent.Custom(tag, parameters);

            // Delete the notes here, from now on we have their location saved in the progress controller
            // And as such we don't need them any more
            foreach(var note in informationNotes)
            {
                Destroy(note.gameObject);
            }
            informationNotes.Clear();

            Hide();

            // Child sources not yet unlocked are unlocked on leaving; their names are shown in a
            // popup, and the map comes back once it is closed.
            var newSources = source.GetChildSources().Where((s) => { return !ScenarioController.Instance.scenarioProgress.UnlockedSources.Contains(s); }).ToList();
            
            if (newSources.Count > 0)
            {
                // The popup text is the localized heading, a blank line, then one " - name" line
                // per source. Each source is unlocked as it is added.
                var text = LocalizationSystem.Localization.Instance.GetLocalizedString("UnlockedNewSources") + "\n";
                foreach (var sourceData in newSources)
                {
                    text += "\n - " + LocalizationSystem.Localization.Instance.GetLocalizedString(sourceData.name);
                    ScenarioController.Instance.scenarioProgress.UnlockSource(sourceData);
                }

                Popup.Show("", text, () => ScreenController.Instance.ShowScreen<SourcesOverviewScreen>());
            }
            else
            {
                ScreenController.Instance.ShowScreen<SourcesOverviewScreen>();
            }
        }


        private void GetUnacquiredInformationData()
        {
            // Copied to a list so that drawing notes can remove entries.
            unacquiredInformation = ScenarioController.Instance.scenarioProgress.GetUnacquiredInformationData(source).ToList();
        }

        public override Queue<Tutorial.Hint> GetTutorial()
        {
            var result = new Queue<Tutorial.Hint>();

            result.Enqueue(new Tutorial.Hint(picture.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceInvestigation_1"), Tutorial.Hint.TextPosition.LEFT, 200));
            result.Enqueue(new Tutorial.Hint(pictureFlipObject.buttonGraphic.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceInvestigation_2"), Tutorial.Hint.TextPosition.RIGHT, 100));
            result.Enqueue(new Tutorial.Hint(investigateButton.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceInvestigation_3"), Tutorial.Hint.TextPosition.RIGHT, 130));

            // These two hints use the overload with extra vector arguments, and both pass the same
            // (0, 50) value.
            result.Enqueue(new Tutorial.Hint(relevantSpot.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceInvestigation_4"), Vector2.zero, new Vector2(0, 50), Tutorial.Hint.TextPosition.LEFT, 150));
            result.Enqueue(new Tutorial.Hint(ignoreSpot.transform, LocalizationSystem.Localization.Instance.GetLocalizedString("SourceInvestigation_5"), Vector2.zero, new Vector2(0, 50), Tutorial.Hint.TextPosition.RIGHT, 150));

            return result;
        }
    }
}
