/*
 * Wraps a ResearchButton as a hidden background fact. Setup stores the owner's click and
 * research-done callbacks and resets every visual, and the inner button's events are forwarded
 * with this instance attached. Reveal swaps the button for localized text through a timed
 * animation. Reveal leaves the button shrunk, faded and with its parent deactivated, so Setup has
 * to run again before the object is reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LightweightEase;
using Repast.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public class BackgroundInformationButton : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private GameObject buttonParent;

        [SerializeField] private ResearchButton researchButton;
        [SerializeField] private CanvasGroup researchButtonCanvasGroup;
        [SerializeField] private Image frame;

        /// <summary>
        /// Set by assignment in Setup, so each call replaces the previous handler instead of adding
        /// another one.
        /// </summary>
        event Action<BackgroundInformationButton> onClick;
        event Action<BackgroundInformationButton> onResearchDone;

        /// <summary>
        /// Subscribed only here, so the forwarding stays in place across repeated Setup calls.
        /// </summary>
        void Start() {
            researchButton.onClick += OnClicked;
            researchButton.onResearchDone += OnResearchDone;
        }

        void OnResearchDone() {
            onResearchDone?.Invoke(this);
        }

        public void SetInteractable(bool interactable) {
            researchButton.Interactable = interactable;
        }

        /// <summary>
        /// Undoes everything Reveal and OnClicked change: alpha back to 1, scale back to one, text
        /// hidden, buttonParent reactivated and the frame opaque white again.
        /// </summary>
        public void Setup(Action<BackgroundInformationButton> onClicked, Action<BackgroundInformationButton> onResearchDone) {
            this.onClick = onClicked;
            this.onResearchDone = onResearchDone;

            researchButtonCanvasGroup.alpha = 1f;
            researchButton.ReEnableButton();

            text.gameObject.SetActive(false);
            buttonParent.SetActive(true);
            frame.color = Color.white;
            researchButton.transform.localScale = Vector3.one;
        }

        public void Reveal(BackgroundInformationData backgroundInformation) {
            text.text = LocalizationSystem.Localization.Instance.GetLocalizedString(backgroundInformation.infoKey);

            StartCoroutine(RevealAnimation());
        }

        private void OnClicked() {
            onClick?.Invoke(this);
            // Fades the frame to transparent white over one second while the research runs.
            StartCoroutine(CommonAnimations.AnimateGraphicColor(frame, new Color(1f, 1f, 1f, 0f), LightweightEase.Ease.QuadInOut, 1f));
        }

        /// <summary>
        /// Timeline: the button grows to 2x and fades out over 0.6 s. At 0.45 s the text appears
        /// and fades from transparent white to its stored color over 1 s, and at 1.45 s the button
        /// parent is switched off.
        /// </summary>
        IEnumerator RevealAnimation() {
            StartCoroutine(CommonAnimations.AnimateTransformScale(researchButton.transform, new Vector3(2f, 2f, 2f), LightweightEase.Ease.QuadOut, 0.6f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(researchButtonCanvasGroup, 0f, LightweightEase.Ease.QuadOut, 0.6f));

            yield return new WaitForSeconds(0.45f);

            text.gameObject.SetActive(true);
            // The text's own color is kept as the fade target, since the next line overwrites it
            // with an alpha-zero start.
            Color oldColor = text.color;
            text.color = new Color(1f, 1f, 1f, 0f);
            StartCoroutine(CommonAnimations.AnimateGraphicColor(text, oldColor, LightweightEase.Ease.QuadInOut, 1f));

            yield return new WaitForSeconds(1f);
            buttonParent.SetActive(false);
        }
    }
}
