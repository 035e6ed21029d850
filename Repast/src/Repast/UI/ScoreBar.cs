/*
 * Shows an integer score as a bar between a minimum and a maximum, and can animate the fill along
 * with a brief "+" or "-" marker on each change. Init must run first to set the range. SetScore
 * and AddToScorebar then cancel any running animation before they apply the new value.
 */
using LightweightEase;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{

    public class ScoreBar : MonoBehaviour
    {
        [SerializeField] Button button;

        [SerializeField] RectTransform fillTransform;
        [SerializeField] TextMeshProUGUI changeText;

        [SerializeField] AnimationCurve textScaleAnimationCurve;
        [SerializeField] AnimationCurve textAlphaAnimationCurve;

        private Coroutine fillAnimation;
        private Coroutine textAnimation;

        private int minValue;
        private int maxValue;
        private int value;

        /// <summary>
        /// InverseLerp clamps to 0..1. With a range of 0..10 and a value of 7 this gives 0.7, and
        /// values outside the range pin to the ends.
        /// </summary>
        float NormalizedValue
        {
            get
            {
                return Mathf.InverseLerp(minValue, maxValue, value);
            }
        }

        public void Init(int value, int minValue, int maxValue, string helpText)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.value = value;

            changeText.gameObject.SetActive(false);
            SetFill(NormalizedValue);

            button.onClick.AddListener(() => { 
                Popup.Show("", helpText); 
            });
        }

        public void SetScore(int value, bool animate)
        {
            // The sign is taken from a comparison with the old value before it is overwritten, so
            // an unchanged score shows "+".
            changeText.text = value >= this.value ? "+" : "-";
            this.value = value;
            // Cancels both coroutines so a new animation does not compete with an unfinished one
            // for the fill anchor or the marker.
            StopAnimation();

            if (animate)
            {
                fillAnimation = StartCoroutine(AnimateFill(NormalizedValue));
                textAnimation = StartCoroutine(AnimateText());
            }
            else
            {
                SetFill(NormalizedValue);
                // Hides the marker in case a stopped animation left it visible.
                changeText.gameObject.SetActive(false);
            }
        }

        public void AddToScorebar(int scoreToAdd, bool animate)
        {
            SetScore(value + scoreToAdd, animate);
        }

        void StopAnimation()
        {
            if (fillAnimation != null)
                StopCoroutine(fillAnimation);
            fillAnimation = null;

            if (textAnimation != null)
                StopCoroutine(textAnimation);
            textAnimation = null;
        }

        void SetFill(float normalizedValue)
        {
            // Only the left anchor moves. A value of 0.7 gives anchorMin.x 0.3, so larger scores
            // push the fill's left edge further left.
            fillTransform.anchorMin = new Vector2(1 - normalizedValue, 0);
        }

		IEnumerator AnimateFill(float normalizedValue)
		{
			// Starting from the current anchor lets an interrupted fill carry on from where it
			// stopped. The loop runs for one second.
			float startValue = fillTransform.anchorMin.x;
			float targetValue = 1 - normalizedValue;
			for (float t = 0; t < 1; t += Time.deltaTime / 1)
			{
				fillTransform.anchorMin = new Vector2(Ease.SinInOut(startValue, targetValue, t), 0);
				yield return null;
			}
			// The loop exits before t reaches 1, so the exact target is set here.
			fillTransform.anchorMin = new Vector2(targetValue, 0);
		}

		IEnumerator AnimateText()
		{
			changeText.gameObject.SetActive(true);
			// Dividing by 2 makes the marker play over two seconds, sampling both curves for t
			// from 0 to 1.
			for (float t = 0; t < 1; t += Time.deltaTime / 2)
			{
				float textScale = textScaleAnimationCurve.Evaluate(t);
				float textAlpha = textAlphaAnimationCurve.Evaluate(t);
				changeText.transform.localScale = new Vector3(textScale, textScale, textScale);
				changeText.alpha = textAlpha;
				yield return null;
			}
			changeText.gameObject.SetActive(false);
		}
	}
}
