/*
 * Lays out one button per source of the selected scenario on a scrollable content panel, and pans
 * that panel to a chosen button. CreateLayout must run before Show, because Show looks up every
 * unlocked source in the button dictionary. Each time the screen is shown, unlocked sources whose
 * buttons are not yet revealed are revealed one after another behind an input blocker. If there
 * are none, the view snaps to the selected button.
 */
using LightweightEase;
using Repast.Controllers;
using Repast.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Repast.UI
{
    public class SourcesOverviewScreen : ScreenBase
    {
        [SerializeField] RectTransform contentParent;

        [SerializeField] SourcesOverviewButton sourcesOverviewButtonPrefab;

        [SerializeField] GameObject inputBlocker;
        /// <summary>
        /// Scenario coordinates are multiplied by scale, and border adds a margin on every side of
        /// the content.
        /// </summary>
        public const float scale = 60;
        public const float border = 1000;

        private Dictionary<SourceData, SourcesOverviewButton> sourceOverviewButtons = new Dictionary<SourceData, SourcesOverviewButton>();

        public override void Show(bool animate = true, Action onDone = null)
        {
            base.Show(animate, onDone);

            List<SourceData> sources = new List<SourceData>();

            foreach (var source in ScenarioController.Instance.scenarioProgress.UnlockedSources)
            {
                if (!(sourceOverviewButtons[source].Revealed))
                {
                    sources.Add(source);
                }
            }

            if (sources.Count != 0)
            {
                StartCoroutine(RevealAnimations(sources));
            }

            else
            {
                if (SourcesOverviewButton.SelectedButton != null)
                    SnapToSource(SourcesOverviewButton.SelectedButton, false);
            }
        }

        public void CreateLayout()
        {
            ClearOldButtons();

            var scenario = ScenarioController.Instance.SelectedScenario;
            Rect contentRect = scenario.GetContentRect();

            // Example: a content rect of 20 × 10 units gives 1200 × 600, plus 2000 on each axis,
            // so 3200 × 2600.
            contentParent.sizeDelta = contentRect.size * scale;
            contentParent.sizeDelta += new Vector2(2 * border, 2 * border);

            if (scenario.sources.Any())
            {
                foreach (var source in scenario.sources)
                {
                    SourcesOverviewButton button = Instantiate(sourcesOverviewButtonPrefab, contentParent);

                    // Offsetting by rect.min puts the lowest source at (border, border). A source
                    // 2 and 3 units above rect.min lands at (1120, 1180).
                    button.transform.localPosition = (source.transform.localPosition - (Vector3)contentRect.min) * scale + new Vector3(border, border, 0);
                    button.Setup(source);
                    sourceOverviewButtons.Add(source, button);
                }

                // First throws if no source has OpenFromStart set, so a scenario with sources
                // needs at least one such source.
                SnapToSource(scenario.sources.First(s => s.OpenFromStart), false);

            }
        }

        void ClearOldButtons()
        {
            foreach (var entry in sourceOverviewButtons)
            {
                Destroy(entry.Value.gameObject);
            }
            sourceOverviewButtons.Clear();
        }

        public void SnapToSource(SourceData sourceData, bool animate)
        {
            SnapToSource(sourceOverviewButtons[sourceData], animate);
        }

        public void SnapToSource(SourcesOverviewButton sourceDataButton, bool animate)
        {
            // Example: a button at (1120, 1180) on a 1920 × 1080 screen gives (-160, -640), which
            // places the button half the screen's size from the content origin.
            Vector2 target = -(Vector2)sourceDataButton.transform.localPosition + (transform as RectTransform).rect.size / 2;
            if (animate)
                StartCoroutine(CommonAnimations.AnimateTransformLocalPosition(contentParent.transform, target, Ease.QuadInOut, 1.5f));
            else
                contentParent.transform.localPosition = target;
        }

        private IEnumerator RevealAnimations(IEnumerable<SourceData> sources)
        {
            inputBlocker.SetActive(true);
            // The input blocker stays on for the whole sequence, including this delay, so clicks
            // cannot interrupt the panning or the reveals.
            yield return new WaitForSeconds(.25f);

            int counter = 0;

            foreach (var source in sources)
            {
                // Only the first pending source gets a pan and the slow reveal. Later sources use
                // the speedy reveal in place, so the view stays on the first one.
                if (counter == 0)
                {
                    SnapToSource(source, true);
                    yield return new WaitForSeconds(.25f);
                    SourcesOverviewButton sourceButton = sourceOverviewButtons[source];
                    yield return StartCoroutine(sourceButton.RevealAnimation(false));

                    // Last() walks the sequence again on each check. It only skips the trailing
                    // pause after the final source.
                    if (source != sources.Last())
                        yield return new WaitForSeconds(.5f);
                }
                else
                {
                    SourcesOverviewButton sourceButton = sourceOverviewButtons[source];
                    yield return StartCoroutine(sourceButton.RevealAnimation(true));
                    if (source != sources.Last())
                        yield return new WaitForSeconds(.1f);
                }
                counter++;
            }
            // Pans back to the selected button and waits 1 s, shorter than the 1.5 s pan, before
            // input is unblocked.
            if (SourcesOverviewButton.SelectedButton != null)
            {
                yield return new WaitForSeconds(.5f);
                SnapToSource(SourcesOverviewButton.SelectedButton, true);
                yield return new WaitForSeconds(1f);
            }

            inputBlocker.SetActive(false);
        }
    }
}
