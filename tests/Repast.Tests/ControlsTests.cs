/*
 * Builds UI components on bare GameObjects, wires their private fields by reflection and steps the
 * engine clock to check the score bar, slider limiter, layout follower, card flip and score
 * effect. Add attaches the component and then Set writes each named private field, much as the
 * inspector would. Tests that need the running game start a scenario or use its StartScreen root
 * instead.
 */
using System.Linq;
using System.Reflection;
using Repast.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Repast.Tests
{
    public class ControlsTests : GameTest
    {
        /// <summary>
        /// Parents the object without keeping its world position, so the size set next is local to
        /// the parent.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, float w, float h)
        {
            var rt = new GameObject(name).AddComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        static void Set(object c, string name, object value)
        {
            // Only non-public instance fields are looked up on the runtime type, so a name that
            // does not match gives null and SetValue throws.
            var f = c.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            // An int given for an enum-typed field is converted first, so a test can pass the
            // enum's underlying value such as 1.
            f.SetValue(c, value is int i && f.FieldType.IsEnum ? System.Enum.ToObject(f.FieldType, i) : value);
        }

        static T Add<T>(Component on, params (string name, object value)[] fields) where T : Component
        {
            var c = on.gameObject.AddComponent<T>();
            foreach (var (name, value) in fields)
                Set(c, name, value);
            return c;
        }

        /// <summary>Fill from the right, clamped; +/- against the old score; text hides after its animation; help popup.</summary>
        [Fact]
        public void ScoreBarFillsFromTheRightAndShowsTheSign()
        {
            var root = Rect("Bar", null, 200, 20);
            root.gameObject.AddComponent<Canvas>();
            var fill = Rect("Fill", root, 0, 0);
            var text = Rect("Change", root, 50, 20).gameObject.AddComponent<TextMeshProUGUI>();
            var curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            // Both curves are constant at 1, so the change text keeps full scale and alpha while
            // it animates.
            var bar = Add<ScoreBar>(root, ("button", root.gameObject.AddComponent<Button>()), ("fillTransform", fill), ("changeText", text),
                ("textScaleAnimationCurve", curve), ("textAlphaAnimationCurve", curve));
            // Score 5 in the range 0 to 10 is half the range, and anchorMin.x is 1 minus that
            // fraction, so the bar fills from the right: 0.5.
            bar.Init(5, 0, 10, "How the bar works");
            Assert.Equal(0.5f, fill.anchorMin.x, 3);
            Assert.False(text.gameObject.activeSelf);
            // 8 is above the old 5, which gives "+", and anchorMin.x = 1 - 8/10 = 0.2.
            bar.SetScore(8, false);
            Assert.Equal(("+", 0.2f), (text.text, Mathf.Round(fill.anchorMin.x * 100) / 100));
            // Adding -6 gives 2 and a "-" sign, and the animated fill reaches 1 - 2/10 = 0.8
            // within 1.1 s.
            bar.AddToScorebar(-6, true);
            Assert.Equal("-", text.text);
            Engine.Run(1.1f);
            Assert.Equal(0.8f, fill.anchorMin.x, 3);
            // The change text is still showing after the first 1.1 s and hidden after the second.
            Assert.True(text.gameObject.activeSelf);
            Engine.Run(1.1f);
            Assert.False(text.gameObject.activeSelf);
            // Scores outside the range clamp: -4 fills nothing (1) and 40 fills everything (0).
            bar.SetScore(-4, false);
            Assert.Equal(1f, fill.anchorMin.x);
            bar.SetScore(40, false);
            Assert.Equal(0f, fill.anchorMin.x);
            // Clicking the bar's button opens the help text passed to Init.
            Run("click Bar");
            Assert.Contains("How the bar works", Show());
            AssertNoErrors();
        }

        /// <summary>Width rounds to 22-unit segments around the range's centre; max below min gives 0; animated set lands after 1 s.</summary>
        [Fact]
        public void SliderLimiterSizesToSegments()
        {
            var parent = Rect("Slider", null, 400, 40);
            var limiter = Add<SliderLimiter>(Rect("Limit", parent, 400, 40));
            var rt = (RectTransform)limiter.transform;
            // On a 400-wide parent the range 0.1 to 0.4 spans 120 units, which the expected 110
            // rounds to five 22-unit segments; its centre 0.25 sits 0.25 × 400 = 100 left of the
            // middle.
            limiter.Set(0.1f, 0.4f, false);
            Engine.Run(0.1f);
            Assert.Equal((110f, -100f), (rt.rect.width, rt.localPosition.x));
            // Max 0.3 is below min 0.5, which gives width 0 at the centre 0.4, that is -40, and
            // Max still reads 0.3.
            limiter.Set(0.5f, 0.3f, false);
            Engine.Run(0.1f);
            Assert.Equal((0f, -40f, 0.3f), (rt.rect.width, rt.localPosition.x, limiter.Max));
            // Without the false flag the change animates: at 0.5 s it lies between the two sizes,
            // and after a further 0.6 s it is 18 × 22 = 396 wide and centred.
            limiter.Set(0f, 1f);
            Engine.Run(0.5f);
            Assert.InRange(rt.rect.width, 1f, 395f);
            Engine.Run(0.6f);
            Assert.Equal((396f, 0f), (rt.rect.width, rt.localPosition.x));
        }

        /// <summary>Preferred mode copies the reference size and unsets min; Min mode the other way; it keeps following.</summary>
        [Fact]
        public void LayoutElementFollowsItsReferenceRect()
        {
            var reference = Rect("Reference", null, 120, 80);
            var element = Rect("Element", null, 10, 10).gameObject.AddComponent<LayoutElement>();
            // The field names, including the spelling rectTransfromReference, must match the
            // component's private fields.
            var follow = Add<SetLayoutSizeToRefRect>(element, ("rectTransfromReference", reference), ("layoutElement", element));
            Engine.Frame();
            // In the default mode the preferred size copies the reference and min is set to -1,
            // which LayoutElement treats as unset.
            Assert.Equal((120f, 80f, -1f, -1f), (element.preferredWidth, element.preferredHeight, element.minWidth, element.minHeight));
            reference.sizeDelta = new Vector2(150, 60);
            Engine.Frame();
            Assert.Equal((150f, 60f), (element.preferredWidth, element.preferredHeight));
            // Writing 1 to the private type field selects the Min mode, which copies into min and
            // clears preferred.
            Set(follow, "type", 1);
            Engine.Frame();
            Assert.Equal((150f, 60f, -1f, -1f), (element.minWidth, element.minHeight, element.preferredWidth, element.preferredHeight));
        }

        /// <summary>On the credibility screen a flip swaps faces at half time, not before; an instant flip cancels it and resets the card.</summary>
        [Fact]
        public void FlipSwapsAtHalfTimeAndInstantFlipCancels()
        {
            StartScenario();
            Run("click A carved runestone", "click Ok");
            // The credibility screen's card is the first FlipObject that is active in the
            // hierarchy.
            var flip = Object.FindObjectsOfType<FlipObject>().First(f => f.gameObject.activeInHierarchy);
            var back = (GameObject)typeof(FlipObject).GetField("back", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(flip);
            // The face swap is expected between 0.4 s and 0.6 s, after Flipped is already true.
            flip.Flip();
            Engine.Run(0.4f);
            Assert.True(flip.Flipped && !back.activeSelf);
            Engine.Run(0.2f);
            Assert.True(back.activeSelf);
            // Flip(false) acts at once: it cancels the running flip and restores scale one and
            // identity rotation, with the back hidden.
            flip.Flip(false);
            Assert.Equal((false, false, Vector3.one, Quaternion.identity), (flip.Flipped, back.activeSelf, flip.transform.localScale, flip.transform.rotation));
            AssertNoErrors();
        }

        /// <summary>A score effect fades in and waits; a click fades it out and destroys it; disabling it early destroys it too.</summary>
        [Fact]
        public void ClickedScoreEffectFadesAndIsDestroyed()
        {
            var parent = Engine.RootObjects.First(g => g.name == "StartScreen").transform;
            // The effect starts at x 100 with -2 as its label and must end at the target height
            // 200.
            ScoreEffect.Show(new Vector3(100, 0, 0), -2, "why", parent, new Vector3(0, 200, 0));
            var effect = parent.GetComponentInChildren<ScoreEffect>();
            Run("wait 2");
            Assert.Equal((1f, 200f), (effect.GetComponent<CanvasGroup>().alpha, effect.transform.position.y));
            Assert.Contains("Label: \"-2\"", Show());
            // A negative amount uses the ScoreBad sprite.
            Assert.Same(Resources.Load<Sprite>("UI/ScoreBad"), effect.GetComponentInChildren<Image>().sprite);
            Run("click ScoreEffect(Clone)");
            // Unity's equality operator makes a destroyed object compare equal to null.
            Assert.True(effect == null);
            ScoreEffect.Show(Vector3.zero, 1, "again", parent, Vector3.zero);
            effect = parent.GetComponentInChildren<ScoreEffect>();
            // Deactivating the parent before the effect is clicked destroys it by the next frame.
            parent.gameObject.SetActive(false);
            Engine.Frame();
            Assert.True(effect == null);
            AssertNoErrors();
        }
    }
}
