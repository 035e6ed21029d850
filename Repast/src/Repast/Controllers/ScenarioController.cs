/*
 * Keeps the state of the scenario being played: the selected scenario, its score, its progress
 * record and its real-time clock. A shared instance and the list of scenario prefabs from
 * Resources are created when the game loads. StartScenario resets the clock, the score and the
 * progress, runs the intro, then raises onScenarioStarted. QuitScenario returns to scenario
 * selection, clears the scenario and the progress, then raises onScenarioEnded. DepthScore and
 * WidthScore are computed again from the current progress on every read.
 */
using Repast.Data;
using Repast.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Repast.UI;

namespace Repast.Controllers
{
    public class ScenarioController
    {
        public static ScenarioController Instance { get; private set; }
        public List<ScenarioData> scenarioDatas;
        public ScenarioData SelectedScenario { get; private set; }

        private int _score;
        public event Action<int> onScoreUpdated;
        /// <summary>
        /// The setter raises onScoreUpdated only when the value changes, so assigning the same
        /// value again notifies nobody.
        /// </summary>
        public int Score
        {
            get { return _score; }
            set
            {
                if (value != _score)
                {
                    _score = value;
                    if (onScoreUpdated != null)
                        onScoreUpdated(_score);
                }
            }
        }

        public ScenarioProgress scenarioProgress;

        public float ScenarioStartTime { get; private set; }
        public float ScenarioMaxTime { get; private set; }
        /// <summary>
        /// Seconds left, measured against Time.time. The value drops below zero once the limit
        /// passes, because it is not clamped here.
        /// </summary>
        public float TimeRemaining { get { return ScenarioMaxTime - (Time.time - ScenarioStartTime); } }

        /// <summary>
        /// Averages, over the sources included in the answer, the share of each source's
        /// informations already acquired. A source with 4 informations and 1 unacquired gives 0.75,
        /// and one with 2 and none unacquired gives 1, so the result is 0.875. With no included
        /// sources the result is 0.
        /// </summary>
        public float DepthScore
        {
            get
            {
                IReadOnlyCollection<SourceData> relevantSources = scenarioProgress.GetAllSourcesIncludedInAnswer();
                if(relevantSources.Count == 0)
                {
                    return 0;
                }
                float depthScore = 0;
                foreach(SourceData source in relevantSources)
                {
                    float totalInfo = source.informations.Count();
                    depthScore += (totalInfo - scenarioProgress.GetUnacquiredInformationData(source).Count) / totalInfo;
                }
                return depthScore / relevantSources.Count;
            }
        }

        /// <summary>
        /// Share of the scenario's sources that are included in the answer. For example, 3 of 12
        /// gives 0.25.
        /// </summary>
        public float WidthScore
        {
            get
            {
                return (float)scenarioProgress.GetAllSourcesIncludedInAnswer().Count / SelectedScenario.sources.Count;
            }
        }

        /// <summary>
        /// Runs once when the game loads, so the instance exists before any screen reads it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void Init()
        {
            Instance = new ScenarioController();
            Instance.scenarioDatas = Resources.LoadAll<ScenarioData>("Data/Scenarios").ToList();
        }

        public event Action onScenarioStarted;

        public void StartScenario(ScenarioData scenario)
        {
            SelectedScenario = scenario;
            ScenarioStartTime = Time.time;
            // Minutes converted to seconds. For example, 30 gives 1800.
            ScenarioMaxTime = SelectedScenario.realtimeMinutes * 60;
            Score = 0;
            // The progress has to exist before onScenarioStarted fires, because subscribers attach
            // to its events during that call.
            scenarioProgress = new ScenarioProgress(SelectedScenario);

            ScenarioIntro.DoIntro();

            if (onScenarioStarted != null)
                onScenarioStarted();
        }

        /// <summary>
        /// Gives every source a random credibility estimate from -2 to 2. Each information is
        /// marked relevant or ignored at even odds, and the first three relevant ones also go into
        /// primaryInformation. Then the PDF export starts.
        /// </summary>
        private void DebugReport()
        {
            foreach (SourceData source in SelectedScenario.sources)
            {
                scenarioProgress.SetEstimatedCredibility(source, UnityEngine.Random.Range(-2, 3));

                foreach (InformationData info in source.informations)
                {
                    if(UnityEngine.Random.value > 0.5f)
                    {
                        scenarioProgress.AddRelevantInformation(info);
                        if(scenarioProgress.primaryInformation.Count < 3)
                        {
                            scenarioProgress.primaryInformation.Add(info);
                        }
                    }
                    else
                    {
                        scenarioProgress.AddIgnoredInformation(info);
                    }
                }
            }

            CoroutineRunner.StartCoroutine(PDFExporter.ExportPDF());
        }

        /// <summary>
        /// Moving the start time forward by timeOffset seconds adds that many seconds to
        /// TimeRemaining. A negative offset takes time away.
        /// </summary>
        public void TimeCheat(int timeOffset)
        {
            ScenarioStartTime += timeOffset;
        }

        public event Action onScenarioEnded;

        public void QuitScenario()
        {
            ScreenController.Instance.ShowScreen<ScenarioSelectionScreen>(false);
            ScreenController.Instance.GetScreen<ScenarioSelectionScreen>().OpenScenariosList();
            ScreenController.Instance.HideScreen<SummaryScreen>(false);
            ScreenController.Instance.HideScreen<CollectedDataScreen>(false);
            // These are cleared before onScenarioEnded fires, so handlers already see them as
            // null.
            SelectedScenario = null;
            scenarioProgress = null;
            if(onScenarioEnded != null)
                onScenarioEnded();
        }
    }
}
