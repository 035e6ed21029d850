/*
 * Plays the start menu through text commands to check the language dropdown, the scenario list and
 * details panel, and what the map and top bar show when a scenario starts. Expected texts are
 * built from ScenarioController's scenario data passed through Localization, so the assertions
 * follow the shipped data rather than fixed strings. Tags turns a scenario's flag set into the
 * localized labels the details panel should show.
 */
using System;
using System.Linq;
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using Repast.Enums;
using Repast.UI;
using TMPro;
using Xunit;
using Object = UnityEngine.Object;

namespace Repast.Tests
{
    public class MenuTests : GameTest
    {
        static Localization L => Localization.Instance;
        /// <summary>
        /// Finds a scenario by its GameObject name; First throws if none matches.
        /// </summary>
        static ScenarioData Scenario(string id) => ScenarioController.Instance.scenarioDatas.First(s => s.gameObject.name == id);
        /// <summary>
        /// Every ScenarioTag value whose flag is set in the scenario's tags, in enum order, as
        /// localized text.
        /// </summary>
        static string[] Tags(ScenarioData s) => Enum.GetValues(typeof(ScenarioTag)).Cast<ScenarioTag>().Where(t => s.tags.HasFlag(t)).Select(LocalizedEnums.Get).ToArray();

        /// <summary>Version shown; the dropdown switches language both ways; texts set afterwards follow it, prefab labels stay.</summary>
        [Fact]
        public void ChooseLanguage()
        {
            // The version label shows before any interaction.
            Assert.Contains("Version: \"v. 1.0.0\"", Show());
            Run("select Language Norsk");
            Assert.Equal("norsk", L.GetLanguage());
            Run("select Language English");
            Assert.Equal("english", L.GetLanguage());
            var vikings = Scenario("Scenario1_Vikings");
            // Norsk is chosen before Play and the scenario is clicked by its norsk name, so the
            // details must be shown in norsk.
            string shown = Run("select Language Norsk", "click Play", "click " + L.GetLocalizedString(vikings.name, "norsk"), "show");
            Assert.Contains($"Description: \"{L.GetLocalizedString(vikings.description, "norsk")}\"", shown);
            Assert.Contains($"Question: \"{L.GetLocalizedString(vikings.researchQuestion, "norsk")}\"", shown);
            Assert.All(Tags(vikings), t => Assert.Contains($"Text: \"{t}\"", shown));
            // The English name must be gone, while the Back label, which comes from a prefab,
            // stays in English.
            Assert.DoesNotContain(L.GetLocalizedString(vikings.name, "english"), shown);
            Assert.Contains("Label: \"Back\"", shown);
            AssertNoErrors();
        }

        /// <summary>The switch sends a label it does not know to norsk.</summary>
        [Fact]
        public void UnknownLanguageFallsBackToNorsk()
        {
            // Adds an option the game has no language for; Single requires exactly one dropdown in
            // the scene.
            Object.FindObjectsOfType<TMP_Dropdown>().Single().options.Add(new TMP_Dropdown.OptionData("Klingon"));
            Run("select Language Klingon");
            Assert.Equal("norsk", L.GetLanguage());
            AssertNoErrors();
        }

        /// <summary>One list button per scenario; details with one tag per flag replace the previous ones; the animator and what shows follow list/details.</summary>
        [Fact]
        public void BrowseScenarios()
        {
            string list = Run("click Play", "show");
            foreach (var s in ScenarioController.Instance.scenarioDatas)
                Assert.Contains($"Title: \"{L.GetLocalizedString(s.name)}\"\n        Question: \"{L.GetLocalizedString(s.researchQuestion)}\"", list);
            Assert.Equal(ScenarioController.Instance.scenarioDatas.Count, Object.FindObjectsOfType<ScenarioListButton>().Length);
            var vikings = Scenario("Scenario1_Vikings");
            var jul = Scenario("Scenario2_Jul");
            // No Start button exists until a scenario is picked.
            Assert.DoesNotContain("Start [button]", list);
            string picked = Run("click Vikings in Denmark", "show");
            Assert.Contains("{state: TransitionAnimation_toDetails}", picked);
            Assert.Contains($"Name: \"{L.GetLocalizedString(vikings.name)}\"", picked);
            Assert.Contains("Start [button]", picked);
            // Going back to the list hides the details, so Start can no longer be clicked.
            string back = Run("click BackToList", "show");
            Assert.Contains("{state: TransitionAnimation_toList}", back);
            Assert.DoesNotContain("Name: ", back);
            Assert.StartsWith("cannot click Start", Run("click Start"));
            string details = Run("click The Christmas nisse", "show");
            Assert.Contains("{state: TransitionAnimation_toDetails}", details);
            Assert.Contains($"Name: \"{L.GetLocalizedString(jul.name)}\"", details);
            Assert.Contains($"Description: \"{L.GetLocalizedString(jul.description)}\"", details);
            // Tag labels are compared as sorted lists, so their order in the panel does not
            // matter; tags that only the Vikings scenario has must not linger.
            Assert.Equal(Tags(jul).OrderBy(t => t), Object.FindObjectsOfType<ThemeTag>().Select(t => t.GetComponentInChildren<TextMeshProUGUI>().text).OrderBy(t => t));
            Assert.All(Tags(vikings).Except(Tags(jul)), t => Assert.DoesNotContain($"Text: \"{t}\"", details));
            AssertNoErrors();
        }

        /// <summary>Map reveals the unlocked sources one after another; top bar shows question, 0 and the countdown; collected data closed; top-bar tutorial on.</summary>
        [Fact]
        public void StartScenarioShowsMapAndTopBar()
        {
            // At 0.5 s only the first source open from start has been revealed; the rest follow
            // one after another.
            Run("click Play", "click Vikings in Denmark", "click Start", "wait 0.5");
            var data = ScenarioController.Instance.SelectedScenario;
            string[] roots = data.sources.Where(s => s.OpenFromStart).Select(s => L.GetLocalizedString(s.name)).ToArray();
            Assert.True(roots.Length > 1);
            string early = Show();
            Assert.Contains(roots[0], early);
            Assert.DoesNotContain(roots[1], early);
            string map = Run("wait 2", "show");
            foreach (var s in data.sources)
                Assert.Equal(s.OpenFromStart, map.Contains($"Name: \"{L.GetLocalizedString(s.name)}\"\n        Description: \"{L.GetLocalizedString(s.description)}\""));
            Assert.Contains($"Question: \"{L.GetLocalizedString(data.researchQuestion)}\"", map);
            Assert.Contains("Score: \"0\"", map);
            // The countdown starts from realtimeMinutes: with 10 minutes, about 2.5 s in, the
            // clock reads 09:5x, matching ">09:5" built with the 00 format.
            Assert.Contains($">{data.realtimeMinutes - 1:00}:5", map);
            Assert.Contains("OpenCollectedData [button]", map);
            Assert.False(ScreenController.Instance.GetScreen<CollectedDataScreen>().IsOpen);
            // The top bar's first tutorial text shows on start.
            Assert.Contains($"Text: \"{L.GetLocalizedString("TimeAndScore_1")}\"", map);
            AssertNoErrors();
        }

        /// <summary>After a finished scenario a second start is clean: score 0, fresh progress and timer, only its own map buttons.</summary>
        [Fact]
        public void SecondScenarioStartsClean()
        {
            StartScenario();
            // A rated source and a finish leave a nonzero score, so a score that carried over
            // would show.
            Run("click \"A carved runestone\"", "click Ok", "click High", "click Continue", "wait 2",
                "click OpenCollectedData", "click Finish", "wait 2");
            Assert.NotEqual(0, ScenarioController.Instance.Score);
            string map = Run("click Exit", "wait 2", "click The Christmas nisse", "click Start", "wait 4", "show");
            var jul = ScenarioController.Instance.SelectedScenario;
            Assert.Equal("Scenario2_Jul", jul.gameObject.name);
            Assert.Contains("Score: \"0\"", map);
            Assert.Contains($">{jul.realtimeMinutes - 1:00}:5", map);
            // The fresh progress holds no credibility estimates.
            Assert.Empty(ScenarioController.Instance.scenarioProgress.EstimatedCredibility);
            // Only the second scenario's source buttons exist: their count equals its sources, and
            // the runestone from the first scenario is absent.
            Assert.Equal(jul.sources.Count, Object.FindObjectsOfType<SourcesOverviewButton>().Length);
            Assert.DoesNotContain("A carved runestone", map);
            AssertNoErrors();
        }
    }
}
