using System;
using System.Collections.Generic;
using System.Linq;
using Repast.Controllers;
using Repast.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Repast.Tests
{
    public class TutorialAndPopupTests : GameTest
    {
        static string Hint(string text) => $"Text: \"{text}\"";
        static string[] Hints<T>() where T : ScreenBase => ScreenController.Instance.GetScreen<T>().GetTutorial().Select(h => h.text).ToArray();
        static string Text(string key) => LocalizationSystem.Localization.Instance.GetLocalizedString(key);
        static Popup OnePopup() => Object.FindObjectsOfType<Popup>().Single();

        /// <summary>Key A on the start screen; the top bar's hints step on with OK and close after the last; Help on the map replays them.</summary>
        [Fact]
        public void TutorialOverlay()
        {
            string start = Hints<StartScreen>().Single();
            Assert.Contains(Hint(start), Run("key A", "show"));
            Assert.DoesNotContain(Hint(start), Run("click OK", "show"));
            Run("click Play", "click Vikings in Denmark", "click Start", "wait 3");
            string[] bar = Hints<TimeAndScoreScreen>();
            Assert.True(bar.Length > 1);
            foreach (var hint in bar)
            {
                string shown = Show();
                Assert.Contains(Hint(hint), shown);
                Assert.Single(bar, h => shown.Contains(Hint(h)));
                Run("click OK", "wait 1");
            }
            Assert.DoesNotContain("OK [button]", Show());
            Assert.Contains(Hint(bar[0]), Run("click Help", "wait 1", "show"));
            AssertNoErrors();
        }

        /// <summary>Skip ends every tutorial for the session: A, the top bar's first open, the credibility tutorial and Help show nothing more.</summary>
        [Fact]
        public void SkipEndsEveryTutorial()
        {
            Run("key A", "click Skip");
            Assert.DoesNotContain("Skip [button]", Run("key A", "show"));
            Run("click Play", "click Vikings in Denmark", "click Start", "wait 3");
            Assert.DoesNotContain("Skip [button]", Show());
            Run("click \"A carved runestone\"", "click Ok", "click Help", "wait 1");
            Assert.DoesNotContain("Skip [button]", Show());
            AssertNoErrors();
        }

        /// <summary>Help shows the hints of the screen in front (credibility), not the top bar's.</summary>
        [Fact]
        public void HelpShowsFrontScreensHints()
        {
            Run("click Play", "click Vikings in Denmark", "click Start", "wait 3", "click \"A carved runestone\"", "click Help", "wait 1");
            string shown = Show();
            Assert.Contains(Hint(Text("SourceCredibility_1")), shown);
            Assert.DoesNotContain(Hint(Text("TimeAndScore_1")), shown);
            AssertNoErrors();
        }

        /// <summary>Custom content replaces headline and body, gets a layout size, one button per entry runs its own action and closes the popup.</summary>
        [Fact]
        public void CustomContentPopup()
        {
            var content = new GameObject("Custom", typeof(RectTransform)).GetComponent<RectTransform>();
            content.sizeDelta = new Vector2(300, 200);
            var note = new GameObject("Note", typeof(RectTransform), typeof(TextMeshProUGUI));
            note.GetComponent<TextMeshProUGUI>().text = "Custom words";
            note.transform.SetParent(content, false);
            var ran = new List<string>();
            Popup.Show(content, new Dictionary<string, Action> { { "Yes", () => ran.Add("Yes") }, { "No", () => ran.Add("No") } });
            string shown = Run("wait 1", "show");
            Assert.Contains("CanvasPopup(Clone) {state: Open}", shown);
            Assert.Contains("Note: \"Custom words\"", shown);
            Assert.Contains("Label: \"Yes\"", shown);
            Assert.Contains("Label: \"No\"", shown);
            Assert.DoesNotContain("Headline", shown);
            Assert.DoesNotContain("Cancel", shown);
            Assert.Equal(300, content.GetComponent<LayoutElement>().preferredWidth);
            Assert.Equal(200, content.GetComponent<LayoutElement>().preferredHeight);
            Run("click Yes");
            Assert.Equal(new[] { "Yes" }, ran);
            Assert.Empty(Object.FindObjectsOfType<Popup>());
            AssertNoErrors();
        }

        /// <summary>Cancel variant: headline, message, its buttons and Cancel; Cancel runs only its own action, and the popup is destroyed after the Close clip, not before.</summary>
        [Fact]
        public void CancelPopup()
        {
            var ran = new List<string>();
            Popup.ShowWithCancel("Leave?", "Your notes stay.", new Dictionary<string, Action> { { "Stay", () => ran.Add("Stay") } }, () => ran.Add("Cancel"));
            string shown = Run("wait 1", "show");
            Assert.Contains("Headline: \"Leave?\"", shown);
            Assert.Contains("Body: \"Your notes stay.\"", shown);
            Assert.Contains("Label: \"Stay\"", shown);
            Assert.Contains("Cancel [button]", shown);
            var popup = OnePopup();
            var animator = popup.GetComponent<Animator>();
            float close = animator.runtimeAnimatorController.animationClips.First(c => c.name == "Close").length;
            popup.GetComponentsInChildren<Button>().Single(b => b.name == "Cancel").onClick.Invoke();
            Engine.Frame();
            Assert.Equal(new[] { "Cancel" }, ran);
            Assert.Equal("Close", animator.CurrentState);
            Assert.False(popup.GetComponent<CanvasGroup>().interactable);
            Assert.True(popup != null);
            Engine.Run(close);
            Assert.True(popup == null);
            AssertNoErrors();
        }
    }
}
