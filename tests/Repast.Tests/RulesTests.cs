/*
 * Checks the game's rules on its classes directly rather than through the screen. It covers
 * whether shipped scenarios are linked and fully translated, and how Localization switches
 * language and fails on unknown input. It also covers how ScenarioProgress moves notes between its
 * relevant, ignored and unacquired pools, and how ScoreEvaluation and AbstractGeneration turn
 * progress into scores, ranks and text. Scenarios and sources are found by their localization
 * keys, the Vikings sources by the Vik_<Name>_Name pattern. Most tests build their own
 * ScenarioProgress, but DepthWidthAndRank replaces the controller's, since the scores are read
 * through the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using Repast.Enums;
using Repast.Utilities;
using Xunit;

namespace Repast.Tests
{
    public class RulesTests : GameTest
    {
        /// <summary>
        /// Single throws unless exactly one scenario has this key.
        /// </summary>
        static ScenarioData Scenario(string key) => ScenarioController.Instance.scenarioDatas.Single(s => s.name == key);
        static SourceData Source(string name) => Scenario("Vik_Name").sources.Single(s => s.name == "Vik_" + name + "_Name");
        static string L(string key) => Localization.Instance.GetLocalizedString(key);

        /// <summary>Both scenarios load joined, and every key the data and enums name exists in english and norsk.</summary>
        [Fact]
        public void ShippedScenariosAreJoinedAndTranslated()
        {
            var scenarios = ScenarioController.Instance.scenarioDatas;
            Assert.Equal(new[] { "Jul_Name", "Vik_Name" }, scenarios.Select(s => s.name).OrderBy(n => n));
            var keys = new List<string>();
            foreach (var scenario in scenarios)
            {
                // Collects every key that the scenario, its sources, their background notes and
                // their notes refer to.
                keys.AddRange(new[] { scenario.name, scenario.description, scenario.researchQuestion });
                foreach (var source in scenario.sources)
                {
                    // Each source must point back at its own scenario object, and each note at its
                    // own source.
                    Assert.Same(scenario, source.scenario);
                    Assert.All(source.informations, i => Assert.Same(source, i.source));
                    keys.AddRange(new[] { source.name, source.description, source.credibilityDescription });
                    keys.AddRange(source.backgroundInformations.Select(b => b.infoKey));
                    keys.AddRange(source.informations.SelectMany(i => new[] { i.infoKey, i.relevanceDescription }));
                }
            }
            // Enum names are looked up with the Tag_, SourceType_ and InformationType_ prefixes.
            keys.AddRange(Enum.GetNames(typeof(ScenarioTag)).Select(n => "Tag_" + n));
            keys.AddRange(Enum.GetNames(typeof(SourceType)).Select(n => "SourceType_" + n));
            keys.AddRange(Enum.GetNames(typeof(InformationType)).Select(n => "InformationType_" + n));
            foreach (var k in keys)
                Assert.All(new[] { "english", "norsk" }, l => Assert.NotEmpty(Localization.Instance.GetLocalizedString(k, l)));
        }

        /// <summary>Language switch lower-cases and fires only on a change; unknown key or language throws.</summary>
        [Fact]
        public void LanguageSwitchAndUnknownKeys()
        {
            var loc = Localization.Instance;
            int changes = 0;
            Action count = () => changes++;
            loc.OnLanguageChanged += count;
            try
            {
                // The language is already english, so "English" lower-cases to the current value
                // and fires no event.
                loc.SetLanguage("English");
                Assert.Equal((0, "High"), (changes, L("High")));
                // "Norsk" changes the language once; "norsk" is the same after lower-casing, so
                // the count stays at 1.
                loc.SetLanguage("Norsk");
                loc.SetLanguage("norsk");
                Assert.Equal((1, "norsk", "Høy"), (changes, loc.GetLanguage(), L("High")));
                // An unknown key throws an Exception whose message names the key, and an unknown
                // language throws too.
                Assert.Contains("NoSuchKey", Assert.Throws<Exception>(() => L("NoSuchKey")).Message);
                Assert.Throws<Exception>(() => loc.GetLocalizedString("High", "klingon"));
            }
            finally
            {
                // The handler is removed and english restored because Localization.Instance is
                // shared by every test.
                loc.OnLanguageChanged -= count;
                loc.SetLanguage("english");
            }
        }

        /// <summary>Unlocks fire once; notes move between pools; SetOrder keeps one copy; sources in first-seen order.</summary>
        [Fact]
        public void ProgressPoolsAndOrder()
        {
            var (rune, arch, saga) = (Source("Runestone"), Source("ArchaeologistInterview"), Source("SagaBook"));
            var p = new ScenarioProgress(Scenario("Vik_Name"));
            // A new progress starts with the Vikings sources that are open from start, runestone
            // then interview.
            Assert.Equal(new[] { rune, arch }, p.UnlockedSources);
            int unlocks = 0, gathered = 0, ignored = 0;
            p.onSourceUnlocked += s => unlocks++;
            p.onInformationGathered += i => gathered++;
            p.onInformationIgnored += i => ignored++;
            // Saga twice and runestone once: only the first saga unlock fires an event and adds a
            // source.
            foreach (var s in new[] { saga, saga, rune })
                p.UnlockSource(s);
            Assert.Equal((1, 3), (unlocks, p.UnlockedSources.Count));

            var (r1, r2, a1) = (rune.informations[0], rune.informations[1], arch.informations[0]);
            foreach (var i in new[] { a1, r1, r2 })
                p.AddRelevantInformation(i);
            // Sources in the answer follow first appearance in RelevantInformation; a1 comes
            // first, so the interview comes before the runestone.
            Assert.Equal(new[] { arch, rune }, p.GetAllSourcesIncludedInAnswer());
            // Moving r2 to index 0 drops its old entry, so [a1, r1, r2] becomes [r2, a1, r1] and
            // the runestone now leads.
            p.SetOrder(r2, 0);
            Assert.Equal(new[] { r2, a1, r1 }, p.RelevantInformation);
            Assert.Equal(new[] { rune, arch }, p.GetAllSourcesIncludedInAnswer());

            // Ignoring a1 takes it out of the relevant pool.
            p.AddIgnoredInformation(a1);
            Assert.Equal(new[] { r2, r1 }, p.RelevantInformation);
            // Unacquired notes exclude both relevant and ignored ones: the runestone has one left
            // and the interview two, and the ignored a1 still counts as collected.
            Assert.Equal((1, 2), (p.GetUnacquiredInformationData(rune).Count, p.GetUnacquiredInformationData(arch).Count));
            Assert.Equal((true, false), (p.HasCollectedAnyInformationFromSource(arch), p.HasCollectedAnyInformationFromSource(saga)));
            // Re-adding a1 moves it back from ignored: processed stays at 3, gathered counts all
            // four additions and ignored its single event.
            p.AddRelevantInformation(a1);
            Assert.Equal((0, 3, 4, 1), (p.GetIgnoredInformationData().Count, p.GetNumberOfProcessedInformation(), gathered, ignored));
            Assert.DoesNotContain("should not happen", Log.ToString());
            // Adding a note that is already relevant logs a line containing "should not happen".
            p.AddRelevantInformation(a1);
            Assert.Contains("should not happen", Log.ToString());

            p.UnlockBackgroundInformation(rune, rune.backgroundInformations[1]);
            // A second unlock of the same background note adds no copy.
            p.UnlockBackgroundInformation(rune, rune.backgroundInformations[1]);
            Assert.Single(p.GetUnlockedBackgroundInformation(rune));
            // A progress only knows its own scenario's sources; another scenario's source raises
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => p.GetUnacquiredInformationData(Scenario("Jul_Name").sources[0]));
        }

        /// <summary>Depth/width scores and their three bands; rank from score and use, a negative score as 0.</summary>
        [Fact]
        public void DepthWidthAndRank()
        {
            StartScenario();
            var c = ScenarioController.Instance;
            var (rune, arch) = (Source("Runestone"), Source("ArchaeologistInterview"));
            // With nothing gathered both scores are 0 and the combined score is 0.5.
            Assert.Equal((0f, 0f, 0.5f), (c.DepthScore, c.WidthScore, ScoreEvaluation.GetDWScore()));
            rune.informations.ForEach(c.scenarioProgress.AddRelevantInformation);
            // All runestone notes give depth 1, width 0.2 and the depth evaluation.
            Assert.Equal((1f, 0.2f), (c.DepthScore, c.WidthScore));
            Assert.Equal(L("YouEvaluationDepth"), ScoreEvaluation.GetDWScoreString());
            c.scenarioProgress.AddRelevantInformation(arch.informations[0]);
            // One interview note raises the combined score to about 0.633, which falls in the
            // balance band.
            Assert.Equal(0.6333f, ScoreEvaluation.GetDWScore(), 3);
            Assert.Equal(L("YouEvaluationBalance"), ScoreEvaluation.GetDWScoreString());

            // The controller's progress is replaced so the scores below read only this set: the
            // first note of every source gives depth 0.4 and width 1.
            c.scenarioProgress = new ScenarioProgress(c.SelectedScenario);
            c.SelectedScenario.sources.ForEach(s => c.scenarioProgress.AddRelevantInformation(s.informations[0]));
            Assert.Equal((0.4f, 1f), (c.DepthScore, c.WidthScore));
            Assert.Equal(L("YouEvaluationWidth"), ScoreEvaluation.GetDWScoreString());

            c.Score = 100;
            // With this progress the max score is 100; a score of 100 gives rank 3 and 50 gives
            // rank 2.
            Assert.Equal((100, 3, L("Rank3")), (ScoreEvaluation.GetMaxScore(), ScoreEvaluation.GetRank(), ScoreEvaluation.GetRankText()));
            c.Score = 50;
            Assert.Equal(2, ScoreEvaluation.GetRank());
            // A negative score ranks as 0.
            c.Score = -50;
            Assert.Equal(0, ScoreEvaluation.GetRank());
            // An estimate on every source, with the remaining notes ignored, raises the max score
            // to 360, and a score of 360 gives rank 4.
            foreach (var source in c.SelectedScenario.sources)
            {
                c.scenarioProgress.SetEstimatedCredibility(source, 2);
                source.informations.Skip(1).ToList().ForEach(c.scenarioProgress.AddIgnoredInformation);
            }
            c.Score = 360;
            Assert.Equal((360, 4), (ScoreEvaluation.GetMaxScore(), ScoreEvaluation.GetRank()));
            AssertNoErrors();
        }

        /// <summary>Empty gives ""; one paragraph per clue from its type's prototypes; a type without prototypes gives "{1} ({0})".</summary>
        [Fact]
        public void AbstractFromPrimaryClues()
        {
            // No clues give the empty string.
            Assert.Equal("", AbstractGeneration.GetAbstract(new List<InformationData>()));
            var (rune, arch, saga) = (Source("Runestone"), Source("ArchaeologistInterview"), Source("SagaBook"));
            var (r1, a1, s1) = (rune.informations[0], arch.informations[0], saga.informations[0]);
            // Paragraphs are separated by a blank line and follow input order; each fills a
            // prototype with {0} the source name and {1} the note text.
            var paragraphs = AbstractGeneration.GetAbstract(new[] { a1, r1, s1 }).Split("\n\n");
            Assert.Equal(3, paragraphs.Length);
            Assert.Equal(string.Format(L("interviewPrototype1"), L(arch.name), L(a1.infoKey)), paragraphs[0]);
            Assert.Equal(string.Format(L("itemPrototype1"), L(rune.name), L(r1.infoKey)), paragraphs[1]);
            // The book paragraph may use either book prototype, so both are accepted.
            Assert.Contains(paragraphs[2], new[] { "bookPrototype1", "bookPrototype2" }.Select(k => string.Format(L(k), L(saga.name), L(s1.infoKey))));

            // A copy of the runestone is changed so the shipped source keeps its type.
            var other = UnityEngine.Object.Instantiate(rune.gameObject).GetComponent<SourceData>();
            other.type = SourceType.Other;
            // A source type without prototypes gives the note text followed by the source name in
            // brackets.
            Assert.Equal(L(r1.infoKey) + " (" + L(rune.name) + ")", AbstractGeneration.GetAbstract(new[] { other.informations[0] }));
        }
    }
}
