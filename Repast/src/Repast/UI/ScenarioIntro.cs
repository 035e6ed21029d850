/*
 * Switches from scenario selection into play. DoIntro runs IntroSequence on CoroutineRunner,
 * because this class is not a MonoBehaviour and cannot start coroutines itself. The sequence
 * builds the sources overview layout before showing that screen and hides the selection screen. It
 * then shows the time-and-score and collected-data screens, and initializes the collected-data
 * screen after showing it.
 */
using System.Collections;
using System.Collections.Generic;
using Repast.Controllers;
using Repast.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Repast.UI {
    public class ScenarioIntro {
        public static void DoIntro() {
            CoroutineRunner.StartCoroutine(IntroSequence());
        }

        static IEnumerator IntroSequence() {
            bool wait = false;
            yield return new WaitWhile(() => wait);

            ScreenController.Instance.GetScreen<SourcesOverviewScreen>().CreateLayout();

            ScreenController.Instance.HideScreen<ScenarioSelectionScreen>();
            ScreenController.Instance.ShowScreen<SourcesOverviewScreen>();
            ScreenController.Instance.ShowScreen<TimeAndScoreScreen>();
            ScreenController.Instance.ShowScreen<CollectedDataScreen>();
            ScreenController.Instance.GetScreen<CollectedDataScreen>().Initialize();
        }
    }
}
