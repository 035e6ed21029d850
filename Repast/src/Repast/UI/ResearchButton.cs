/*
 * Runs a timed research on one press. The click hides the label and raises onClick. The background
 * then fades, an image fills and dots cycle for researchTime seconds, after which the localized
 * Completed text shows for half a second and onResearchDone is raised. ReEnableButton returns the
 * button to its pressable state, either instantly or with a fade. SetButtonInactive shows it as
 * completed without playing the sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ThisOtherThing.UI.Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public class ResearchButton : MonoBehaviour {
        public event Action onClick;
        public event Action onResearchDone;

        /// <summary>
        /// Seconds the fill and dot animation take; with the default 7, a press lasts 7.5 s before
        /// onResearchDone.
        /// </summary>
        [SerializeField] private float researchTime = 7f;

        [SerializeField] private UnityEngine.UI.Button button;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private TextMeshProUGUI researchText;
        [SerializeField] private Image fill;
        [SerializeField] private Polygon buttonBackground;
        [SerializeField] private Polygon fillShape;
        [SerializeField] private Color buttonDefault;
        [SerializeField] private Color buttonFillBackground;
        /// <summary>
        /// Fill shape color from the prefab, kept so each reset can restore it after the fade-out
        /// drops its alpha to zero.
        /// </summary>
        private Color fillColor;

        private const float completedShowTime = 0.5f;

        /// <summary>
        /// Only flips the canvas group's interactable flag; raycast blocking is set separately by
        /// the press and reset code.
        /// </summary>
        public bool Interactable {
            get {
                return canvasGroup.interactable;
            }

            set {
                canvasGroup.interactable = value;
            }
        }

        private void Start() {
            ReEnableButton();
            button.onClick.AddListener(ClickedButton);
        }

        /// <summary>
        /// Awake runs before Start, so the original fill color is cached before Start's
        /// ReEnableButton writes it back.
        /// </summary>
        private void Awake() {
            fillColor = fillShape.ShapeProperties.FillColor;
        }

        public void ReEnableButton(bool animate = false) {
            buttonText.gameObject.SetActive(true);
            researchText.gameObject.SetActive(false);
            canvasGroup.blocksRaycasts = true;

            buttonBackground.ShapeProperties.FillColor = buttonDefault;
            buttonBackground.ForceMeshUpdate();

            // The animated path fades the fill out over completedShowTime before clearing it, and
            // StopAllCoroutines keeps an earlier sequence from fighting that fade.
            if (animate) {
                StopAllCoroutines();
                StartCoroutine(ReEnableAnimation());
            }
            else {
                fillShape.ShapeProperties.FillColor = fillColor;
                fillShape.ForceMeshUpdate();
                fill.fillAmount = 0f;
            }
        }

        private void ClickedButton() {
            buttonText.gameObject.SetActive(false);
            researchText.gameObject.SetActive(true);
            onClick?.Invoke();
            StopAllCoroutines();
            StartCoroutine(RevealAnimation());
        }

        public void SetButtonInactive() {
            researchText.gameObject.SetActive(true);
            buttonText.gameObject.SetActive(false);
            canvasGroup.blocksRaycasts = false;

            buttonBackground.ShapeProperties.FillColor = buttonFillBackground;
            buttonBackground.ForceMeshUpdate();

            researchText.text = LocalizationSystem.Localization.Instance.GetLocalizedString("Completed");
        }

        IEnumerator ReEnableAnimation() {
            //Button color animation
            StartCoroutine(FadePolygonColor(fillShape, animationTime: completedShowTime, targetColor: new Color(fillColor.r, fillColor.g, fillColor.b, 0f)));
            yield return new WaitForSeconds(completedShowTime);
            fill.fillAmount = 0f;
            fillShape.ShapeProperties.FillColor = fillColor;
            fillShape.ForceMeshUpdate();
        }

        IEnumerator RevealAnimation() {
            // Blocking raycasts keeps a second click from restarting the sequence while it runs.
            canvasGroup.blocksRaycasts = false;

            //Button color animation
            StartCoroutine(FadePolygonColor(buttonBackground, animationTime: 0.15f, buttonFillBackground));

            //Text animation
            Coroutine textAnimation = StartCoroutine(ButtonTextAnimation(researchTime));

            //Fill animation
            StartCoroutine(FillBackground(researchTime));

            yield return new WaitForSeconds(researchTime);
            // The dot loop is stopped here, since its own condition would keep it running past
            // researchTime.
            StopCoroutine(textAnimation);
            researchText.text = LocalizationSystem.Localization.Instance.GetLocalizedString("Completed");

            yield return new WaitForSeconds(completedShowTime);

            onResearchDone?.Invoke();
        }

        IEnumerator FillBackground(float animationTime) {
            float t = 0f;
            while (t < 1f) {
                fill.fillAmount = t;
                yield return null;
                // t advances by the frame's share of the duration; a 7 s fill at 60 fps gains
                // about 0.0024 per frame. The loop exits once t passes 1 without drawing that
                // value, so the fill is set to full below.
                t += Time.deltaTime / animationTime;
            }

            fill.fillAmount = 1f;
        }

        IEnumerator FadePolygonColor(Polygon polygon, float animationTime, Color targetColor) {
            Color startColor = polygon.ShapeProperties.FillColor;
            float t = 0f;
            while (t < 1f) {
                // QuadOut easing makes the color change quickly at first and slowly near the
                // target.
                polygon.ShapeProperties.FillColor = Color.Lerp(startColor, targetColor, LightweightEase.Ease.QuadOut(0f, 1f, t));
                polygon.ForceMeshUpdate();
                yield return null;
                t += Time.deltaTime / animationTime;
            }

            polygon.color = buttonFillBackground;
        }

        IEnumerator ButtonTextAnimation(float animationTime) {
            float t = 0f;
            string researching = LocalizationSystem.Localization.Instance.GetLocalizedString("Researching");
            researching = researching.Trim();
            researching = "";
            // Each pass waits 0.2 + 0.18 + 0.12 = 0.5 s and adds 0.5 to t, so t tracks elapsed
            // seconds. The dots not yet shown are drawn fully transparent, so the text keeps its
            // width as they appear.
            while (t <= animationTime) {
                researchText.text = researching + " . <color=#00000000>. .</color>";
                yield return new WaitForSeconds(0.2f);
                researchText.text = researching + " . . <color=#00000000>.</color>";
                yield return new WaitForSeconds(0.18f);
                researchText.text = researching + " . . .";
                yield return new WaitForSeconds(0.12f);
                t += 0.5f;
            }
        }
    }
}
