/*
 * Shows a floating score badge. Show instantiates the prefab from Resources under the given
 * parent, places it at a world position and starts its animation, then sets a sprite by the
 * amount's sign along with the number and explanation. The badge scales and fades in while moving
 * by moveAmount, stays until clicked or 30 s pass, then fades out and destroys itself.
 */
using System.Collections;
using LightweightEase;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Repast.UI {
    public class ScoreEffect : MonoBehaviour, IPointerClickHandler {
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private TextMeshProUGUI labelDescription;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image scoreIndicatorImage;
        [SerializeField] private Sprite spriteIndicatorGood;
        [SerializeField] private Sprite spriteIndicatorNeutral;
        [SerializeField] private Sprite spriteIndicatorBad;

        private bool animationDone;

        /// <summary>
        /// Disabling the object stops its coroutines, so a badge disabled mid-animation would
        /// otherwise stay half-faded forever; it is destroyed at once instead.
        /// </summary>
        private void OnDisable() {
            if (!animationDone) {
                StopAllCoroutines();
                Destroy(gameObject);
            }
        }

        private Vector3 moveAmount;

        public static void Show(Vector3 worldPosition, int amount, string explanation, Transform parent,
            Vector3 moveAmount) {
            ScoreEffect scoreEffect = Instantiate(Resources.Load<ScoreEffect>("UI/ScoreEffect"), parent, false);
            scoreEffect.moveAmount = moveAmount;

            // The world position is set after parenting, so the badge sits at worldPosition
            // whatever the parent's transform.
            scoreEffect.transform.position = worldPosition;

            // The coroutine runs up to its first yield immediately and reads localPosition and
            // moveAmount there, so both must be set before this call.
            scoreEffect.Animate();

            Sprite newIndicatorSprite;
            // Positive amounts get the good sprite, zero gets the neutral one and negatives get
            // the bad one; for example, -2 shows the bad sprite with the label "-2".
            if (amount > 0) {
                newIndicatorSprite = scoreEffect.spriteIndicatorGood;
            }
            else if (amount == 0) {
                newIndicatorSprite = scoreEffect.spriteIndicatorNeutral;
            }
            else {
                newIndicatorSprite = scoreEffect.spriteIndicatorBad;
            }

            scoreEffect.scoreIndicatorImage.sprite = newIndicatorSprite;

            scoreEffect.label.text = amount.ToString();

            scoreEffect.labelDescription.text = explanation;
        }

        private void Animate() {
            StartCoroutine(AnimateCoroutine());
        }

        IEnumerator AnimateCoroutine() {
            canvasGroup.alpha = 0f;
            this.transform.localScale = Vector3.one * 0.5f;
            StartCoroutine(CommonAnimations.AnimateTransformScale(this.transform, Vector3.one, LightweightEase.Ease.CubInOut, 1f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 1f, LightweightEase.Ease.QuadInOut, 0.5f));

            StartCoroutine(CommonAnimations.AnimateTransformLocalPosition(this.transform, this.transform.localPosition + moveAmount, LightweightEase.Ease.CubInOut, 1f));

            // Seconds the badge waits before fading out, unless a click ends the wait early.
            float waitTime = 30f;
            while (waitTime > 0f && !clicked) {
                waitTime -= Time.deltaTime;
                yield return null;
            }

            // Yielding the fade enumerator waits for it to finish before the object is destroyed.
            yield return CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 0f, LightweightEase.Ease.QuadInOut, 0.5f);

            animationDone = true;
            Destroy(this.gameObject);
        }

        private bool clicked;

        public void OnPointerClick(PointerEventData eventData) {
            clicked = true;
        }
    }
}
