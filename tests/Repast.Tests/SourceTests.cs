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
        static readonly string[] Levels = { "VeryLow", "Low", "Undecided", "High", "VeryHigh" };
        static ScenarioProgress Progress => ScenarioController.Instance.scenarioProgress;
        static int Score => ScenarioController.Instance.Score;
        static string Text(string key) => LocalizationSystem.Localization.Instance.GetLocalizedString(key);
        static SourceData Source(string id) => ScenarioController.Instance.SelectedScenario.sources.First(s => s.gameObject.name == id);
        static InformationNote NewNote() => Object.FindObjectsOfType<InformationNoteDrag>().Single(n => n.GetComponent<CanvasGroup>().blocksRaycasts).GetComponent<InformationNote>();
        static SourcesOverviewButton MapButton(string name) =>
            Object.FindObjectsOfType<SourcesOverviewButton>().Single(b => b.GetComponentsInChildren<TextMeshProUGUI>().Any(t => t.text == name));
        string Line(string start) => Show().Split('\n').First(l => l.Trim().StartsWith(start));

        // Rates a source for the first time and goes on to its investigation.
        void Rate(string name, string level)
        {
            Run($"click \"{name}\"", "click Ok", "click " + level, "click Continue", "click Score", "click Ok");
        }

        // Researches once and returns the new note's text.
        string Research()
        {
            Run("click Research", "wait 8");
            return Text(NewNote().Information.infoKey);
        }

        /// <summary>Job 5: intro popup, exact rating scores 20 with analytics, click goes on through the intro to investigation; Back returns to the map.</summary>
        [Fact]
        public void RateCredibility()
        {
            StartScenario();
            Assert.Contains(Text("CredibilityIntro"), Run("click \"A carved runestone\"", "show"));
            Run("click Ok", "click Back");
            Assert.DoesNotContain("SourceCredibilityScreen", Show());
            Assert.Contains("SourcesOverviewScreen", Show());
            Run("click \"A carved runestone\"", "click Ok", "click " + Levels[Source("Runestone").credibility], "click Continue");
            Assert.Contains("analytics: AssignedCredibility", Log.ToString());
            Assert.Equal(20, Score);
            Assert.Contains("Label: \"20\"", Show());
            Assert.Contains(Text("InvestigationIntro"), Run("click Score", "show"));
            Run("click Ok");
            Assert.Contains("SourceInvestigationScreen", Show());
            AssertNoErrors();
        }

        /// <summary>Job 6: each research gives one unseen note, relevant scores +10 x score, the gauge moves, Completed at the end, Leave reports and unlocks.</summary>
        [Fact]
        public void InvestigateSource()
        {
            StartScenario();
            Rate("A carved runestone", "VeryHigh");
            string gauge = Line("Slider");
            var seen = new HashSet<InformationData>();
            foreach (var _ in Source("Runestone").informations)
            {
                int before = Score;
                string text = Research();
                var info = NewNote().Information;
                Assert.True(seen.Add(info));
                Assert.Contains(text, Show());
                Run($"drag \"{text}\" RelevantSpot");
                Assert.Equal(before + 10 * info.informationScore, Score);
            }
            Assert.NotEqual(gauge, Line("Slider"));
            Assert.Contains("Completed", Line("Status"));
            Assert.Contains(Text("UnlockedNewSources"), Run("click Leave", "show"));
            Assert.Contains("analytics: SourceInvestigationDone", Log.ToString());
            Run("click Ok");
            Assert.Contains("SourcesOverviewScreen", Show());
            AssertNoErrors();
        }

        /// <summary>Job 7: the back shows description, unlocked fact and estimate; zoom opens, zooms and closes.</summary>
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
            Run("click OpenZoom", "click ZoomIn", "scroll ZoomedPicture 10", "click ZoomOut");
            Assert.Contains("ZoomedPicture", Show());
            Run("click CloseZoom");
            Assert.DoesNotContain("ZoomedPicture", Show());
            AssertNoErrors();
        }

        /// <summary>Zoom opens at 1x and stays between 1x and 10x by buttons and wheel, on the Christmas scenario's rating screen.</summary>
        [Fact]
        public void ZoomClamped()
        {
            StartScenario("The Christmas nisse");
            Run("click \"An old Christmas card\"", "click Ok", "click OpenZoom");
            float Zoom() => Object.FindObjectsOfType<UIZoomImage>().Single().transform.localScale.x;
            Assert.Equal(1f, Zoom());
            Run("click ZoomIn");
            Assert.Equal(1.5f, Zoom(), 3);
            Run("scroll ZoomedPicture 200");
            Assert.Equal(10f, Zoom(), 3);
            Run("click ZoomIn");
            Assert.Equal(10f, Zoom(), 3);
            Run("click CloseZoom", "click OpenZoom");
            Assert.Equal(1f, Zoom());
            Run("click ZoomOut", "scroll ZoomedPicture -50");
            Assert.Equal(1f, Zoom());
            AssertNoErrors();
        }

        /// <summary>Score by distance through CredibilityToggleGroup: 20, 10, 0, -10, -20 from either side.</summary>
        [Fact]
        public void CredibilityScoreByDistance()
        {
            StartScenario();
            Run("click \"A carved runestone\"", "click Ok");
            var group = Object.FindObjectsOfType<CredibilityToggleGroup>().Single();
            foreach (var (level, target, expected) in new[] { (0, 0, 20), (0, 1, 10), (0, 2, 0), (0, 3, -10), (0, 4, -20), (3, 4, 10), (3, 0, -10) })
            {
                Run("click " + Levels[level]);
                int before = Score;
                group.CalculateAndShowScore(target, "");
                Assert.Equal(expected, Score - before);
            }
        }

        /// <summary>A researched fact disables toggles outside its range and clears a choice there; a click on one is refused.</summary>
        [Fact]
        public void ResearchedFactNarrowsToggles()
        {
            StartScenario();
            Run("click \"A carved runestone\"", "click Ok", "click VeryLow", "click ResearchFact", "wait 8");
            var fact = Source("Runestone").backgroundInformations.First(b => !b.openFromStart);
            Assert.Contains(Text(fact.infoKey), Show());
            for (int i = 0; i < Levels.Length; i++)
                Assert.Equal(i >= fact.credibilityIndicator.min && i <= fact.credibilityIndicator.max, !Line(Levels[i] + " [").Contains("not interactable"));
            Assert.Contains("[toggle off]", Line("VeryLow ["));
            Assert.DoesNotContain("Continue", Show());
            Assert.StartsWith("cannot click VeryLow", Run("click VeryLow"));
            Assert.Contains("[toggle off]", Line("VeryLow ["));
            Run("click VeryHigh");
            Assert.Contains("Continue", Show());
            AssertNoErrors();
        }

        /// <summary>Ignore scores -10 x score, a missed drop snaps home unscored, Leave waits for the note, a rated source opens in investigation.</summary>
        [Fact]
        public void NotePilesAndLeave()
        {
            StartScenario();
            Rate("A carved runestone", "VeryHigh");
            int before = Score;
            string text = Research();
            var info = NewNote().Information;
            Assert.StartsWith("cannot click Leave", Run("click Leave"));
            Run($"drag \"{text}\" SourceName", "wait 1");
            Assert.Equal(before, Score);
            Assert.Contains(info, Progress.GetUnaquiredInformationData(Source("Runestone")));
            Assert.Equal(NewNote().transform.position, GameObject.Find("Research").transform.position);
            Assert.StartsWith("cannot click Leave", Run("click Leave"));
            Run($"drag \"{text}\" IgnoreSpot");
            Assert.Equal(before - 10 * info.informationScore, Score);
            Assert.Contains(info, Progress.GetIgnoredInformationData());
            Assert.Equal("", Run("click Leave"));
            Run("click Ok", "wait 3", "click \"A carved runestone\"");
            Assert.DoesNotContain("SourceCredibilityScreen", Show());
            Assert.Contains("SourceInvestigationScreen", Show());
            AssertNoErrors();
        }

        /// <summary>Issue 4: a child is locked until its parent's investigation is left, unlocked once, revealed; the message shows only when something was unlocked.</summary>
        [Fact]
        public void ChildSourceUnlocksOnLeave()
        {
            StartScenario();
            var unlocked = new List<SourceData>();
            Progress.onSourceUnlocked += unlocked.Add;
            Assert.StartsWith("cannot click", Run("click \"A book of sagas\""));
            Assert.DoesNotContain(Source("SagaBook"), Progress.UnlockedSources);
            Rate("A carved runestone", "VeryHigh");
            Assert.StartsWith("cannot click", Run("click \"A book of sagas\""));
            Assert.Contains(Text("UnlockedNewSources"), Run("click Leave", "show"));
            Run("click Ok", "wait 4");
            Assert.True(MapButton("A book of sagas").Revealed);
            Assert.StartsWith("cannot click", Run("click \"A Viking fan website\""));
            Run("click \"A carved runestone\"", "click Leave");
            Assert.DoesNotContain(Text("UnlockedNewSources"), Show());
            Assert.Contains("SourcesOverviewScreen", Show());
            Assert.Equal(new[] { Source("SagaBook") }, unlocked);
            Assert.Equal("", Run("click \"A book of sagas\""));
            Assert.Contains("SourceCredibilityScreen", Show());
            AssertNoErrors();
        }
    }
}
