/*
 * Drives the opening and closing of the collected-data window by sliding it and fading its parts.
 * Open and Close each first call StopAllCoroutines, which cancels any run still in progress
 * together with the tween coroutines it started. The onDone callback of a cancelled run is never
 * called. Passing false for animate sets every duration to zero, so the steps start with no wait
 * time. Raycast blocking is switched at the start of each run, so input opens or closes before the
 * visuals finish.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LightweightEase;
using UnityEngine.UI;
using System;

namespace Repast.UI
{

    public class CollectedDataScreenOpenCloseAnimation : MonoBehaviour
    {
        /// <summary>
        /// Slides between local position zero when open and the offset position computed in
        /// CloseAnimation when closed.
        /// </summary>
        [SerializeField] private RectTransform window;
        [SerializeField] private CanvasGroup sourceFilterCanvasGroup;
        [SerializeField] private CanvasGroup closeButtonCanvasGroup;
        [SerializeField] private Image background;
        [SerializeField] private Vector2 offsetWhenClosed;


        public void Close(bool animate, Action onDone = null)
        {
            StopAllCoroutines();
            StartCoroutine(CloseAnimation(animate ? 1f : 0f, onDone));
        }

        public void Open(bool animate, Action onDone = null)
        {
            StopAllCoroutines();
            StartCoroutine(OpenAnimation(animate ? 1f : 0f, onDone));
        }

        /// <summary>
        /// Takes animationTime in total. The window slides over the full time, and after the first
        /// half the filter, the close button and the background fade in over the second half.
        /// onDone then fires once both halves have passed.
        /// </summary>
        private IEnumerator OpenAnimation(float animationTime, Action onDone)
        {
            closeButtonCanvasGroup.blocksRaycasts = true;
            background.raycastTarget = true;

            StartCoroutine(CommonAnimations.AnimateTransformLocalPosition(window, Vector2.zero, Ease.ExpoOut, animationTime));
            yield return new WaitForSeconds(animationTime * 0.5f);
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(sourceFilterCanvasGroup, 1f, Ease.SinInOut, animationTime * 0.5f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(closeButtonCanvasGroup, 1f, Ease.SinInOut, animationTime * 0.5f));

            // Keeps the background's current RGB, so only the alpha changes, up to 0.9 rather than
            // fully opaque.
            var backgroundFadeColor = new Color(background.color.r, background.color.g, background.color.b, 0.9f);
            StartCoroutine(CommonAnimations.AnimateGraphicColor(background, backgroundFadeColor, Ease.SinInOut, animationTime * 0.5f));
            yield return new WaitForSeconds(animationTime * 0.5f);

            onDone?.Invoke();
        }
        
        /// <summary>
        /// Turns off raycasts first so nothing can be clicked while closing. The background, filter
        /// and close button fade out in the first quarter of animationTime, while the window keeps
        /// sliding for the whole time before onDone fires.
        /// </summary>
        private IEnumerator CloseAnimation(float animationTime, Action onDone)
        {
            closeButtonCanvasGroup.blocksRaycasts = false;
            background.raycastTarget = false;

            var backgroundFadeColor = new Color(background.color.r, background.color.g, background.color.b, 0f);
            StartCoroutine(CommonAnimations.AnimateGraphicColor(background, backgroundFadeColor, Ease.SinInOut, animationTime * 0.25f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(sourceFilterCanvasGroup, 0f, Ease.SinInOut, animationTime * 0.25f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(closeButtonCanvasGroup, 0f, Ease.SinInOut, animationTime * 0.25f));

            // Moves the window right by its width and down by its height, plus the offset. For
            // example, an 800×600 window with an offset of (20, -10) ends at (820, -610).
            Vector2 closedPosition = new Vector2(window.rect.size.x, -window.rect.size.y) + offsetWhenClosed;
            StartCoroutine(CommonAnimations.AnimateTransformLocalPosition(window, closedPosition, Ease.ExpoOut, animationTime));
            yield return new WaitForSeconds(animationTime);

            onDone?.Invoke();
        }
    }
}
