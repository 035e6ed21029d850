/*
 * Drives a scenario's source flow through text commands given to Run, and checks results in the
 * Show dump, the shared Score, the log and the scenario's progress. Each test starts a scenario,
 * then rates a source's credibility, researches and sorts its notes, and leaves it. The helpers
 * below hold the click orders these steps need. Rating comes first because research, the sorting
 * spots and Leave all belong to the investigation screen that scoring opens.
 */
using System.Collections.Generic;
using System.Linq;
using Repast.Controllers;
using Repast.Data;
using Repast.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Repast.Tests
{
    public class SourceTests : GameTest
    {
        /// <summary>
        /// Index i names the toggle for credibility i, and a source's credibility value indexes
        /// this array, so the order must run from lowest to highest.
        /// </summary>
        static readonly string[] Levels = { "VeryLow", "Low", "Undecided", "High", "VeryHigh" };
        static ScenarioProgress Progress => ScenarioController.Instance.scenarioProgress;
        static int Score => ScenarioController.Instance.Score;
        /// <summary>
        /// Resolves a localization key to its displayed string, so asserts compare against what the
        /// UI actually shows.
        /// </summary>
        static string Text(string key) => LocalizationSystem.Localization.Instance.GetLocalizedString(key);
        /// <summary>
        /// Matches the source object's GameObject name, not its display title; First throws when no
        /// source has that name.
        /// </summary>
        static SourceData Source(string id) => ScenarioController.Instance.SelectedScenario.sources.First(s => s.gameObject.name == id);
        /// <summary>
        /// Picks the note that currently takes pointer input; Single fails the test unless exactly
        /// one note does.
        /// </summary>
        static InformationNote NewNote() => Object.FindObjectsOfType<InformationNoteDrag>().Single(n => n.GetComponent<CanvasGroup>().blocksRaycasts).GetComponent<InformationNote>();
        /// <summary>
        /// Returns the first dump line whose trimmed text starts with the prefix; First throws if
        /// there is none.
        /// </summary>
        string Line(string start) => Show().Split('\n').First(l => l.Trim().StartsWith(start));

        /// <summary>
        /// Clicking Score and Ok after Continue dismisses the investigation intro, so the caller
        /// ends on the investigation screen, as RateCredibility checks.
        /// </summary>
        void Rate(string name, string level) =>
            Run($"click \"{name}\"", "click Ok", "click " + level, "click Continue", "click Score", "click Ok");

        string Research()
        {
            // The wait gives the research step time to deliver the note before NewNote looks for
            // it.
            Run("click Research", "wait 8");
            return Text(NewNote().Information.infoKey);
        }

        // Intro popup, Back, exact rating scores 20 (effect, analytics), a click goes on via the intro.
        [Fact]
        public void RateCredibility()
        {
            StartScenario();
            Assert.Contains(Text("CredibilityIntro"), Run("click \"A carved runestone\"", "show"));
            Assert.Contains("SourcesOverviewScreen", Run("click Ok", "click Back", "show"));
            // Choosing the source's own credibility index is an exact match, which scores 20 by
            // the distance table.
            Run("click \"A carved runestone\"", "click Ok", "click " + Levels[Source("Runestone").credibility], "click Continue");
            Assert.Contains("analytics: AssignedCredibility", Log.ToString());
            Assert.Equal(20, Score);
            Assert.Contains("Label: \"20\"", Show());
            Assert.Contains(Text("InvestigationIntro"), Run("click Score", "show"));
            Assert.Contains("SourceInvestigationScreen", Run("click Ok", "show"));
            AssertNoErrors();
        }

        // One unseen note per research, relevant +10 x score, gauge, Completed, Leave reports and unlocks.
        [Fact]
        public void InvestigateSource()
        {
            StartScenario();
            Rate("A carved runestone", "VeryHigh");
            string gauge = Line("Slider");
            var seen = new HashSet<InformationData>();
            // The loop runs once per information of the source, so it draws every note, and
            // seen.Add returns false on any repeat.
            foreach (var _ in Source("Runestone").informations)
            {
                int before = Score;
                string text = Research();
                var info = NewNote().Information;
                Assert.True(seen.Add(info));
                Assert.Contains(text, Show());
                Run($"drag \"{text}\" RelevantSpot");
                // A note with informationScore 3 dropped on RelevantSpot raises Score by 30.
                Assert.Equal(before + 10 * info.informationScore, Score);
            }
            // The gauge line was read before any research, so a difference shows that the slider
            // moved.
            Assert.NotEqual(gauge, Line("Slider"));
            Assert.Contains("Completed", Line("Status"));
            Assert.Contains(Text("UnlockedNewSources"), Run("click Leave", "show"));
            Assert.Contains("analytics: SourceInvestigationDone", Log.ToString());
            Assert.Contains("SourcesOverviewScreen", Run("click Ok", "show"));
            AssertNoErrors();
        }

        // The back shows description, fact and estimate; zoom opens and closes.
        [Fact]
        public void LookAtPicture()
        {
            StartScenario();
            Rate("A carved runestone", "High");
            Run("wait 3", "click Flip", "wait 1");
            var runestone = Source("Runestone");
            string back = Line("BackgroundInfo");
            Assert.Contains(Text(runestone.description), back);
            Assert.Contains(Text(runestone.backgroundInformations.First(b => b.openFromStart).infoKey), back);
            Assert.Contains(Text("High"), Line("Credibility"));
            Assert.Contains("ZoomedPicture", Run("click OpenZoom", "show"));
            Assert.DoesNotContain("ZoomedPicture", Run("click CloseZoom", "show"));
            AssertNoErrors();
        }

        // Zoom opens at 1x and stays within 1x..10x by buttons and wheel.
        [Fact]
        public void ZoomClamped()
        {
            StartScenario("The Christmas nisse");
            // Runs the commands and then reads the x scale of the only zoom image.
            float Zoom(params string[] commands) { Run(commands); return Object.FindObjectsOfType<UIZoomImage>().Single().transform.localScale.x; }
            Assert.Equal(1f, Zoom("click \"An old Christmas card\"", "click Ok", "click OpenZoom"));
            // One ZoomIn step from 1x gives 1.5, compared to three decimal places.
            Assert.Equal(1.5f, Zoom("click ZoomIn"), 3);
            // The large scroll followed by ZoomIn would pass 10x, so a result of exactly 10 shows
            // the upper clamp.
            Assert.Equal(10f, Zoom("scroll ZoomedPicture 200", "click ZoomIn"), 3);
            Assert.Equal(1f, Zoom("click CloseZoom", "click OpenZoom"));
            // At 1x, both ZoomOut and a negative scroll leave the scale at the lower bound.
            Assert.Equal(1f, Zoom("click ZoomOut", "scroll ZoomedPicture -50"));
            AssertNoErrors();
        }

        // Credibility score by distance, from either side.
        [Fact]
        public void CredibilityScoreByDistance()
        {
            StartScenario();
            Run("click \"A carved runestone\"", "click Ok");
            var group = Object.FindObjectsOfType<CredibilityToggleGroup>().Single();
            // Each tuple is (chosen, target, expected); the score is 20 minus 10 per step of
            // distance in either direction, so (3,0) is 3 steps, giving -10, and (3,4) is 1 step,
            // giving 10.
            foreach (var (level, target, expected) in new[] { (0, 0, 20), (0, 1, 10), (0, 2, 0), (0, 3, -10), (0, 4, -20), (3, 4, 10), (3, 0, -10) })
            {
                Run("click " + Levels[level]);
                int before = Score;
                // Scores directly against the target index; only the change in Score is compared,
                // not the total.
                group.CalculateAndShowScore(target, "");
                Assert.Equal(expected, Score - before);
            }
        }

        // A researched fact disables toggles outside its range, clearing a choice there; clicks on them are refused.
        [Fact]
        public void ResearchedFactNarrowsToggles()
        {
            StartScenario();
            // VeryLow is chosen before the fact is researched, so the narrowing has a choice to
            // clear.
            Run("click \"A carved runestone\"", "click Ok", "click VeryLow", "click ResearchFact", "wait 8");
            var fact = Source("Runestone").backgroundInformations.First(b => !b.openFromStart);
            Assert.Contains(Text(fact.infoKey), Show());
            for (int i = 0; i < Levels.Length; i++)
                Assert.Equal(i >= fact.credibilityIndicator.min && i <= fact.credibilityIndicator.max, !Line(Levels[i] + " [").Contains("not interactable"));
            Assert.Contains("[toggle off]", Line("VeryLow ["));
            // With its choice cleared, the screen offers no Continue.
            Assert.DoesNotContain("Continue", Show());
            Assert.StartsWith("cannot click VeryLow", Run("click VeryLow"));
            Assert.Contains("[toggle off]", Line("VeryLow ["));
            AssertNoErrors();
        }

        // A missed drop snaps home unscored, ignore scores -10 x score, Leave waits, a rated source reopens in investigation.
        [Fact]
        public void NotePilesAndLeave()
        {
            StartScenario();
            Rate("A carved runestone", "VeryHigh");
            int before = Score;
            string text = Research();
            var info = NewNote().Information;
            // Leave is refused while a drawn note is still unsorted.
            Assert.StartsWith("cannot click Leave", Run("click Leave"));
            // SourceName is not a drop spot, so this drop counts as a miss.
            Run($"drag \"{text}\" SourceName", "wait 1");
            Assert.Equal(before, Score);
            // The missed note snaps back to the Research button's position.
            Assert.Equal(GameObject.Find("Research").transform.position, NewNote().transform.position);
            Assert.StartsWith("cannot click Leave", Run("click Leave"));
            Run($"drag \"{text}\" IgnoreSpot");
            Assert.Equal(before - 10 * info.informationScore, Score);
            Assert.Contains(info, Progress.GetIgnoredInformationData());
            // An empty reply means Leave was accepted once the only note was sorted.
            Assert.Equal("", Run("click Leave"));
            Assert.Contains("SourceInvestigationScreen", Run("click Ok", "wait 3", "click \"A carved runestone\"", "show"));
            AssertNoErrors();
        }

        // A child is locked until its parent is left, then unlocked once and revealed; the message only when something unlocked.
        [Fact]
        public void ChildSourceUnlocksOnLeave()
        {
            StartScenario();
            var unlocked = new List<SourceData>();
            // Records every unlock event, so the test can check that the child unlocks only once.
            Progress.onSourceUnlocked += unlocked.Add;
            Assert.StartsWith("cannot click", Run("click \"A book of sagas\""));
            Rate("A carved runestone", "VeryHigh");
            Assert.Contains(Text("UnlockedNewSources"), Run("click Leave", "show"));
            Run("click Ok", "wait 4");
            Assert.True(Object.FindObjectsOfType<SourcesOverviewButton>().Single(b => b.GetComponentsInChildren<TextMeshProUGUI>().Any(t => t.text == "A book of sagas")).Revealed);
            // Leaving the parent a second time unlocks nothing, so no unlock message appears.
            string map = Run("click \"A carved runestone\"", "click Leave", "show");
            Assert.DoesNotContain(Text("UnlockedNewSources"), map);
            Assert.Contains("SourcesOverviewScreen", map);
            // Both leaves together raised exactly one unlock, for the saga book.
            Assert.Equal(new[] { Source("SagaBook") }, unlocked);
            Assert.Contains("SourceCredibilityScreen", Run("click \"A book of sagas\"", "show"));
            AssertNoErrors();
        }
    }
}
