/*
 * Drives the game through text commands to check the collected-data screen, the timer and score
 * text, the finish summary, the PDF exports and the timeout path. Each test starts a scenario and
 * uses Gather to rate a source and file researched notes as relevant. It then opens the
 * collected-data window and compares what Show prints against ScenarioController's
 * scenarioProgress. The helpers read that progress through Localization, so the assertions compare
 * displayed note texts rather than data objects. Window narrows Show's dump to the lines under the
 * CollectedDataScreen clone, so tile and label counts ignore other screens.
 */
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using Repast.UI;
using ThisOtherThing.UI.Shapes;
using UnityEngine;
using Xunit;

namespace Repast.Tests
{
    public class CollectedDataAndReportTests : GameTest
    {
        /// <summary>
        /// Builds the export path under the folder that GameTest points XDG_CONFIG_HOME at, and
        /// deletes any file left there so a later read can only see what the current test exported.
        /// </summary>
        static string Report(string name)
        {
            string path = Path.Combine(DataFolder, "unity3d", "Repast", name);
            if (File.Exists(path)) File.Delete(path);
            return path;
        }
        static ScenarioProgress Progress => ScenarioController.Instance.scenarioProgress;
        static string Text(InformationData info) => Localization.Instance.GetLocalizedString(info.infoKey);
        /// <summary>
        /// Texts of RelevantInformation in its current order; tests capture this before dragging
        /// because dragging changes the order.
        /// </summary>
        string[] Included => Progress.RelevantInformation.Select(Text).ToArray();
        string Primary(int i) => Text(Progress.primaryInformation[i]);
        /// <summary>
        /// Keeps the lines after the first line equal to CollectedDataScreen(Clone), for as long as
        /// they start with a space, which are the window's indented children; if that line is
        /// absent the result is empty.
        /// </summary>
        string Window() => string.Join("\n", Show().Split('\n').SkipWhile(l => l != "CollectedDataScreen(Clone)").Skip(1).TakeWhile(l => l.StartsWith(" ")));
        /// <summary>
        /// Counts occurrences by splitting: "a x a" split on "a" gives three pieces, so two
        /// matches.
        /// </summary>
        static int Count(string text, string part) => text.Split(part).Length - 1;

        // Rates the source, places count researched notes as relevant, leaves.
        void Gather(string source, int count)
        {
            // Each click must find its button on screen, so the order follows the dialogs as they
            // appear for the source.
            Run($"click \"{source}\"", "click Ok", "click High", "click Continue", "click Score", "click Ok");
            for (int i = 0; i < count; i++)
            {
                // The wait lets the researched note appear before it is read.
                Run("click Research", "wait 8");
                // The newest note is the last line holding Body:, and its text is whatever sits
                // between the first pair of double quotes on that line.
                string note = Show().Split('\n').Last(l => l.Contains("Body:")).Split('"')[1];
                Run($"drag \"{note}\" RelevantSpot");
            }
            Run("click Leave", "click Ok");
        }

        void OpenWithNotes(int runestone, int interview = 0)
        {
            StartScenario();
            Gather("A carved runestone", runestone);
            // Interview notes are added after the runestone ones, so their texts follow them in
            // Included.
            if (interview > 0)
                Gather("Interview with an archaeologist", interview);
            Run("click OpenCollectedData");
        }

        /// <summary>Score text follows play; the arc shrinks, flashes under 10 %; at 0 s the source screen closes, EndGameTime shows.</summary>
        [Fact]
        public void TimeAndScore()
        {
            StartScenario();
            Gather("A carved runestone", 1);
            // A nonzero score shows the score moved after one gather, before the displayed text is
            // compared with it.
            Assert.NotEqual(0, ScenarioController.Instance.Score);
            Assert.Contains($"Score: \"{ScenarioController.Instance.Score}\"", Show());
            var arc = ScreenController.Instance.GetScreen<TimeAndScoreScreen>().GetComponentInChildren<Arc>();
            float length = arc.ArcProperties.Length;
            var color = arc.ShapeProperties.FillColor;
            // Reopening the source and waiting until 30 s remain should leave the arc between 1 %
            // and 10 % of its length.
            Run("click \"A carved runestone\"", $"wait {ScenarioController.Instance.TimeRemaining - 30}");
            Assert.InRange(arc.ArcProperties.Length, 0.01f, 0.1f);
            // The arc was almost full after the gather, and the fill colour captured then must
            // differ now.
            Assert.True(length > 0.9f && arc.ShapeProperties.FillColor != color);
            // Forty more seconds pass zero while the source screen opened above is still showing.
            Run("wait 40");
            Assert.Contains("Time is up!", Show());
            Assert.True(ScreenController.Instance.GetScreen<SourceInvestigationScreen>().Hidden);
            AssertNoErrors();
        }

        /// <summary>One tile per relevant note, new until closed; a drag into the primary list makes a primary clue.</summary>
        [Fact]
        public void SortCollectedData()
        {
            OpenWithNotes(3);
            string shown = Window();
            Assert.Equal(3, Count(shown, "InformationTile(Clone)"));
            // Every freshly placed note carries the New label until the window has been closed
            // once.
            Assert.Equal(3, Count(shown, "\"New\""));
            Assert.Contains("Drag your primary clues here", shown);
            // Dropping the second note on PrimaryList makes it the first primary clue and removes
            // the empty-list hint.
            Run($"drag \"{Included[1]}\" PrimaryList");
            Assert.Equal(Included[1], Primary(0));
            Assert.DoesNotContain("Drag your primary clues here", Window());
            Run("click CloseCollectedData", "click OpenCollectedData");
            Assert.DoesNotContain("\"New\"", Window());
            AssertNoErrors();
        }

        /// <summary>Finish shows rank, evaluation, the primary clues' abstract; after Exit a new scenario starts clean.</summary>
        [Fact]
        public void FinishAndSummary()
        {
            OpenWithNotes(2);
            // Finish is clicked with one primary clue, so the abstract must contain that clue's
            // text.
            Run($"drag \"{Included[0]}\" PrimaryList", "click Finish");
            string shown = Show();
            Assert.Contains("Rank: \"", shown);
            Assert.Contains("BalanceEvaluation: \"", shown);
            // Only the text after the Abstract label is searched, so the clue's tile elsewhere
            // cannot satisfy the check.
            Assert.Contains(Primary(0), shown.Split("Abstract:")[1]);
            Assert.DoesNotContain("TimeAndScoreScreen", shown);
            Assert.DoesNotContain("OpenCollectedData", shown);
            // Exiting and starting the second scenario through the menu checks that no tile, clue
            // or score carries over.
            Run("click Exit", "click The Christmas nisse", "click Start", "wait 3", "click OpenCollectedData");
            shown = Window();
            Assert.Equal(0, Count(shown, "InformationTile(Clone)"));
            Assert.Contains("Drag your primary clues here", shown);
            Assert.Contains("Score: \"0\"", Show());
            AssertNoErrors();
        }

        /// <summary>With the 64x48 pictures the report exports to Output.pdf and its popup shows.</summary>
        [Fact]
        public void ExportReport()
        {
            // Clearing the file first means the reader below opens the newly written report.
            string path = Report("Output.pdf");
            OpenWithNotes(2);
            Run("click Finish", "click Export", "wait 2");
            Assert.Contains("Your report has been saved as a PDF.", Show());
            // A report built from two notes must run to at least three pages.
            Assert.True(new PdfReader(path).NumberOfPages >= 3);
            AssertNoErrors();
        }

        /// <summary>AllSourcesPDF.pdf is the shipped PDF, and the popup shows.</summary>
        [Fact]
        public void ExportAllSources()
        {
            string path = Report("AllSourcesPDF.pdf");
            OpenWithNotes(1);
            Run("click Finish", "click \"All sources\"");
            Assert.Contains("Your report has been saved as a PDF.", Show());
            // The exported file must equal the All_Source_Overview resource byte for byte.
            Assert.Equal(Resources.Load<TextAsset>("PDFs/All_Source_Overview").bytes, File.ReadAllBytes(path));
            AssertNoErrors();
        }

        /// <summary>The timeout opens the collected data for good: no close button, no second popup.</summary>
        [Fact]
        public void TimeoutOpensCollectedDataForGood()
        {
            StartScenario();
            // Waiting 600 s runs out the clock; after Ok the collected data must be open and stay
            // open.
            Run("wait 600", "click Ok", "wait 5");
            Assert.True(ScreenController.Instance.GetScreen<CollectedDataScreen>().IsOpen);
            string shown = Show();
            Assert.DoesNotContain("CloseCollectedData", shown);
            Assert.DoesNotContain("Time is up!", shown);
            AssertNoErrors();
        }

        /// <summary>Dragging in the included list sets RelevantInformation's order (the report's); a missed drop snaps home.</summary>
        [Fact]
        public void DragSetsReportOrder()
        {
            OpenWithNotes(3);
            string[] before = Included;
            // Dropping the third note on the first inserts it before that note: [a, b, c] becomes
            // [c, a, b].
            Run($"drag \"{before[2]}\" \"{before[0]}\"");
            Assert.Equal(new[] { before[2], before[0], before[1] }, Included);
            // The tiles' Body lines in the window must list the notes in the same order as
            // RelevantInformation.
            Assert.Equal(Included, Window().Split('\n').Where(l => l.Contains("Body:")).Select(l => l.Split('"')[1]));
            // Finish is not a list, so this drop misses and the order stays as it was.
            Run($"drag \"{before[1]}\" Finish");
            Assert.Equal(new[] { before[2], before[0], before[1] }, Included);
            AssertNoErrors();
        }

        /// <summary>A filter off hides its tiles and locks both lists until it is on again.</summary>
        [Fact]
        public void FilterLocksReordering()
        {
            OpenWithNotes(2, 1);
            // The two runestone notes were gathered first, so index 2 is the interview note.
            string interview = Included[2];
            var lists = ScreenController.Instance.GetScreen<CollectedDataScreen>().GetComponentsInChildren<RearrangeableLayoutGroup>();
            // Turning filter toggle 1 off leaves one of the three tiles showing and sets
            // lockEditing on every rearrangeable list.
            Run("click SourceFilterToggle(Clone) 1");
            Assert.Equal(1, Count(Window(), "InformationTile(Clone)"));
            Assert.All(lists, l => Assert.True(l.lockEditing));
            // While the lists are locked, dragging to PrimaryList leaves primaryInformation empty.
            Run($"drag \"{interview}\" PrimaryList");
            Assert.Empty(Progress.primaryInformation);
            Run("click SourceFilterToggle(Clone) 1");
            Assert.Equal(3, Count(Window(), "InformationTile(Clone)"));
            Assert.All(lists, l => Assert.False(l.lockEditing));
            AssertNoErrors();
        }

        /// <summary>A full primary list refuses a fourth clue; the bin moves a note, a primary clue too, to ignored.</summary>
        [Fact]
        public void PrimaryLimitAndBin()
        {
            OpenWithNotes(3, 1);
            string[] notes = Included;
            Run($"drag \"{notes[0]}\" PrimaryList");
            // Dropping on notes[0], which is now in the primary list, adds each note to that list.
            Run($"drag \"{notes[1]}\" \"{notes[0]}\"", $"drag \"{notes[2]}\" \"{notes[0]}\"");
            Assert.Equal(3, Progress.primaryInformation.Count);
            // A fourth clue dropped there is refused, and the count stays at three.
            Run($"drag \"{notes[3]}\" \"{notes[0]}\"");
            Assert.Equal(3, Progress.primaryInformation.Count);
            // Binning moves notes to the ignored pool in the order they were binned, and notes[0]
            // also leaves the primary clues.
            Run($"drag \"{notes[3]}\" Bin", $"drag \"{notes[0]}\" Bin");
            // notes[1] and notes[2] are still in RelevantInformation while they are primary, so a
            // primary clue is also an included note.
            Assert.Equal(new[] { notes[1], notes[2] }, Included);
            Assert.Equal(new[] { notes[3], notes[0] }, Progress.GetIgnoredInformationData().Select(Text));
            Assert.DoesNotContain(Progress.primaryInformation, i => Text(i) == notes[0]);
            Assert.Equal(2, Count(Window(), "InformationTile(Clone)"));
            // Binning the last two primary clues empties the list and brings back the hint.
            Run($"drag \"{notes[1]}\" Bin", $"drag \"{notes[2]}\" Bin");
            Assert.Contains("Drag your primary clues here", Window());
            AssertNoErrors();
        }
    }
}
