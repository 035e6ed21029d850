using Repast.Controllers;
using Repast.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    /// <summary>
    /// Window of the information gathered as relevant, one tile each with a filter toggle per
    /// source. The screen stays shown through a scenario; the window inside opens and closes.
    /// </summary>
    public class CollectedDataScreen : ScreenBase
    {
        [SerializeField] private CollectedDataScreenOpenCloseAnimation openCloseAnimation;
        [SerializeField] private ScrollViewCollectedInfo scrollView;
        [SerializeField] private SourceFilters sourceFilters;
        [SerializeField] private Button openButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button finishButton;

        public event Action onOpen;
        public event Action onClose;

        public bool IsOpen { get; private set; }

        private void Awake()
        {
            openButton.onClick.AddListener(() => Open(true, true));
            closeButton.onClick.AddListener(() => Close(true));
            finishButton.onClick.AddListener(ClickedFinish);
        }

        /// <summary>
        /// Clears the last scenario's tiles and toggles, closes the window at once and follows the
        /// current scenario's progress.
        /// </summary>
        public void Initialize()
        {
            scrollView.RemoveAllTiles();
            sourceFilters.RemoveAllToggles();
            Close(false);
            ScenarioController.Instance.scenarioProgress.onInformationGathered += OnInformationGathered;
        }

        /// <summary>
        /// The source's toggle is added before the tile, so the tile starts visible.
        /// </summary>
        private void OnInformationGathered(InformationData information)
        {
            if (!sourceFilters.HasSourceToggle(information.source))
            {
                sourceFilters.AddSource(information.source);
            }
            scrollView.AddInformation(information);
        }

        /// <summary>
        /// With canClose false the close button is hidden, so the window stays open.
        /// </summary>
        public void Open(bool animate, bool canClose)
        {
            IsOpen = true;
            closeButton.gameObject.SetActive(canClose);
            openCloseAnimation.Open(animate);
            scrollView.Show();
            scrollView.SnapData();
            onOpen?.Invoke();
        }

        public void Close(bool animate)
        {
            IsOpen = false;
            openCloseAnimation.Close(animate);
            scrollView.Hide();
            scrollView.RemoveNewCardsIndicators();
            onClose?.Invoke();
        }

        private void ClickedFinish()
        {
            ScreenController.Instance.HideScreen<SourcesOverviewScreen>();
            ScreenController.Instance.HideScreen<TimeAndScoreScreen>();
            ScreenController.Instance.HideScreen<SourceCredibilityScreen>();
            ScreenController.Instance.HideScreen<SourceInvestigationScreen>();
            Hide();
            ScreenController.Instance.ShowScreen<SummaryScreen>();
        }
    }
}
