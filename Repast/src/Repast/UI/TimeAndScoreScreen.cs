/*
 * Heads-up screen that shows the research question, the score and the depth and width slider. It
 * opens its own tutorial the first time it is shown. It follows ScenarioController events to
 * refresh the score text. On every scenario start it subscribes to the progress events, so the
 * slider is recalculated whenever information is gathered or ignored. The help button picks the
 * most relevant open screen and starts that screen's tutorial.
 */
using Repast.UI;
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using Repast.Tutorial;
using Repast.Utilities;
using System.Collections.Generic;
using TMPro;
using ThisOtherThing.UI.Shapes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    public class TimeAndScoreScreen : ScreenBase
    {
        [SerializeField] private ResearchQuestionWidget researchQuestionWidget;
        [SerializeField] private TextMeshProUGUI scoreValueText;
        [SerializeField] private Slider dwScoreSlider;
        [SerializeField] private Button helpButton;

        [SerializeField] private Transform depthWidthSlider;
        [SerializeField] private Transform depthIcon;
        [SerializeField] private Transform widthIcon;
        [SerializeField] private Transform sliderHandle;
        [SerializeField] private Transform timeLabel;

        private bool firstTimeOpen = true;

        /// <summary>
        /// The question is set before base.Show, so the screen never appears with stale text. The
        /// tutorial is requested only on the first Show of this instance, and TutorialSystem
        /// ignores it if the player has already skipped.
        /// </summary>
        public override void Show(bool animate = true, Action onDone = null)
        {
            researchQuestionWidget.SetQuestion(ScenarioController.Instance.SelectedScenario.researchQuestion);

            base.Show(animate, onDone);

            if(firstTimeOpen)
                TutorialSystem.Instance.StartTutorial(GetTutorial());

            firstTimeOpen = false;
        }

        private void Awake()
        {
            ScenarioController.Instance.onScoreUpdated += OnScoreUpdated;
            ScenarioController.Instance.onScenarioStarted += OnScenarioStarted;
            ScenarioController.Instance.onScenarioEnded += OnScenarioEnded;

            // Calling OnScenarioStarted here reads scenarioProgress, which requires a scenario to
            // be running already when this screen wakes.
            OnScenarioStarted();
            OnScoreUpdated(0);

            helpButton.onClick.AddListener(ClickedHelp);
        }

        private void ClickedHelp()
        {
            TutorialSystem.Instance.StartTutorial(GetTutorialScreen().GetTutorial());
        }

        /// <summary>
        /// Checks screens in a fixed priority order: CollectedDataScreen if it is open, then
        /// SourceCredibilityScreen if it is not hidden, then SourceInvestigationScreen. If none of
        /// these apply, it uses this screen.
        /// </summary>
        private ScreenBase GetTutorialScreen()
        {
            if(ScreenController.Instance.GetScreen<CollectedDataScreen>().IsOpen)
            {
                return ScreenController.Instance.GetScreen<CollectedDataScreen>();
            }
            else if(!ScreenController.Instance.GetScreen<SourceCredibilityScreen>().Hidden)
            {
                return ScreenController.Instance.GetScreen<SourceCredibilityScreen>();
            }
            else if(!ScreenController.Instance.GetScreen<SourceInvestigationScreen>().Hidden)
            {
                return ScreenController.Instance.GetScreen<SourceInvestigationScreen>();
            }
            return this;
        }

        /// <summary>
        /// The slider is recalculated from ScoreEvaluation, whichever information raised the event.
        /// A null argument is passed to force a refresh.
        /// </summary>
        private void UpdateDWScore(InformationData information)
        {
            dwScoreSlider.value = ScoreEvaluation.GetDWScore();
        }

        private void OnScenarioStarted()
        {
            // Subscribed again for each new progress object, because StartScenario replaces it.
            ScenarioController.Instance.scenarioProgress.onInformationGathered += UpdateDWScore;
            ScenarioController.Instance.scenarioProgress.onInformationIgnored += UpdateDWScore;

            UpdateDWScore(null);
        }

        private void OnScenarioEnded()
        {
            // Detaches only when a progress object is still present.
            if(ScenarioController.Instance.scenarioProgress != null)
            {
                ScenarioController.Instance.scenarioProgress.onInformationGathered -= UpdateDWScore;
                ScenarioController.Instance.scenarioProgress.onInformationIgnored -= UpdateDWScore;
            }

            // Ends any coroutines this screen started, so none of them keeps running into the next
            // scenario.
            this.StopAllCoroutines();
        }

        private void OnDestroy()
        {
            // The null check covers the case where the controller instance is not set while this
            // object is being destroyed.
            if(ScenarioController.Instance != null)
            {
                ScenarioController.Instance.onScoreUpdated -= OnScoreUpdated;
                ScenarioController.Instance.onScenarioStarted -= OnScenarioStarted;
                ScenarioController.Instance.onScenarioEnded -= OnScenarioEnded;
            }
        }

        private void OnScoreUpdated(int score)
        {
            scoreValueText.text = score.ToString();
        }

        /// <summary>
        /// Builds seven hints in a fixed order: time label, research question, the whole screen,
        /// depth and width slider, depth icon, width icon and slider handle. The text comes from
        /// localization keys. Offsets and hole radii are in the overlay's local units.
        /// </summary>
        public override Queue<Hint> GetTutorial()
        {
            Queue<Hint> hints = new Queue<Hint>();

            hints.Enqueue(new Hint
            (
                target: timeLabel,
                text: Localization.Instance.GetLocalizedString("TimeAndScore_1"),
                offset: Vector2.zero,
                textOffset: new Vector2(100, -50),
                textPosition: Hint.TextPosition.LEFT,
                holeSize: 100
            ));

            hints.Enqueue(new Hint
            (
                target: researchQuestionWidget.transform,
                text: Localization.Instance.GetLocalizedString("TimeAndScore_2"),
                offset: new Vector3(100, -20, 0),
                textOffset: Vector2.zero,
                textPosition: Hint.TextPosition.DOWN,
                holeSize: 150
            ));

            hints.Enqueue(new Hint
            (
                target: this.transform,
                text: Localization.Instance.GetLocalizedString("TimeAndScore_3"),
                offset: Vector2.zero,
                textOffset: new Vector2(-320, -50),
                textPosition: Hint.TextPosition.UP,
                holeSize: 400
            ));

            hints.Enqueue(new Hint
            (
                target: depthWidthSlider,
                text: Localization.Instance.GetLocalizedString("WidthAndDepth_1"),
                offset: Vector2.zero,
                textOffset: new Vector2(20, -20),
                textPosition: Hint.TextPosition.LEFT,
                holeSize: 150
            ));

            hints.Enqueue(new Hint
            (
                target: depthIcon,
                text: Localization.Instance.GetLocalizedString("WidthAndDepth_2"),
                offset: Vector2.zero,
                textOffset: new Vector2(70, -70),
                textPosition: Hint.TextPosition.LEFT,
                holeSize: 50
            ));

            hints.Enqueue(new Hint
            (
                target: widthIcon,
                text: Localization.Instance.GetLocalizedString("WidthAndDepth_3"),
                offset: Vector2.zero,
                textOffset: new Vector2(70, -70),
                textPosition: Hint.TextPosition.LEFT,
                holeSize: 50
            ));

            hints.Enqueue(new Hint
            (
                target: sliderHandle,
                text: Localization.Instance.GetLocalizedString("WidthAndDepth_4"),
                offset: Vector2.zero,
                textOffset: new Vector2(50, -10),
                textPosition: Hint.TextPosition.LEFT,
                holeSize: 50
            ));

            return hints;
        }
    }
}
