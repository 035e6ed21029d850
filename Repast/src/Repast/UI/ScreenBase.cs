/*
 * Fades or animates a UI screen in and out and tracks whether it is hidden. Init must run first:
 * it caches the CanvasGroup, looks up optional "Show" and "Hide" animator clips, and leaves the
 * screen transparent and inactive. Show and Hide flip the hidden flag at once, then run one
 * transition coroutine at a time. That coroutine picks an instant change, a clip, or a one-second
 * alpha fade, then raises the done events.
 */
using LightweightEase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Repast.Tutorial;
using UnityEngine;

namespace Repast.UI
{
    public class ScreenBase : MonoBehaviour
    {
        protected CanvasGroup canvasGroup;
        protected Animator animator;
        /// <summary>
        /// Either clip stays null when the controller lacks it, and the transitions then fall back
        /// to the canvas fade.
        /// </summary>
        AnimationClip showClip, hideClip;

        public bool Hidden => hidden;
        /// <summary>
        /// Starts true to match the inactive state Init leaves, and changes when Show or Hide is
        /// called, not when the transition ends.
        /// </summary>
        bool hidden = true;
        /// <summary>
        /// Stopped before a new transition starts, so a Hide during a Show cancels the show, whose
        /// onDone then never fires.
        /// </summary>
        Coroutine transitionCoroutine;

        public event Action onHideStart;
        public event Action onHideDone;
        public event Action onShowStart;
        public event Action onShowDone;

        /// <summary>
        /// Must run before Show or Hide, which both use the cached CanvasGroup.
        /// </summary>
        public void Init()
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
            canvasGroup = GetComponent<CanvasGroup>();

            animator = GetComponent<Animator>();
            if (animator != null)
            {
                // The null-conditionals leave the clip null when the animator has no controller.
                showClip = animator.runtimeAnimatorController?.animationClips?.FirstOrDefault(a => a.name == "Show");
                hideClip = animator.runtimeAnimatorController?.animationClips?.FirstOrDefault(a => a.name == "Hide");
            }

            canvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }

        public virtual void Show(bool animate = true, Action onDone = null)
        {
            // A Show on a screen already shown is ignored, so the start events fire once per
            // change.
            if (!Hidden)
                return;

            gameObject.SetActive(true);
            onShowStart?.Invoke();
            canvasGroup.blocksRaycasts = true;
            hidden = false;

            if (transitionCoroutine is not null)
                StopCoroutine(transitionCoroutine);
            transitionCoroutine = StartCoroutine(ShowAnimation(animate, onDone));
        }

        public virtual void Hide(bool animate = true, Action onDone = null)
        {
            if (Hidden )
                return;

            onHideStart?.Invoke();
            canvasGroup.blocksRaycasts = false;
            hidden = true;

            if (transitionCoroutine != null)
                StopCoroutine(transitionCoroutine);
            transitionCoroutine = StartCoroutine(HideAnimation(animate, onDone));
        }

        /// <summary>
        /// Returns null here; subclasses may override it to supply a queue of hints.
        /// </summary>
        public virtual Queue<Hint> GetTutorial()
        {
            return null;
        }

        IEnumerator ShowAnimation(bool animate, Action onDone)
        {
            // The choice runs in order: instant, then the Show clip, then a fade of alpha from 0
            // to 1.
            if(!animate)
                canvasGroup.alpha = 1;
            else if(showClip != null)    
            {
                animator.Play(showClip.name);
                yield return new WaitForSeconds(showClip.length);
            }
            else if(canvasGroup != null)
            {
                canvasGroup.alpha = 0;
                yield return StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 1, Ease.QuadInOut, 1f, true));
            }
                

            onShowDone?.Invoke();
            onDone?.Invoke();
        }

        IEnumerator HideAnimation(bool animate, Action onDone)
        {
            // The instant case falls through to the same deactivation and callbacks as the
            // animated ones.
            if (!animate)
                gameObject.SetActive(false);
            else if(hideClip != null)
            {
                animator.Play(hideClip.name);
                yield return new WaitForSeconds(hideClip.length);
            }
            else if(canvasGroup != null)
            {
                yield return StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 0, Ease.QuadInOut, 1f, true));
            }

            // Reached on every path, so the screen is inactive before onHideDone and onDone run.
            gameObject.SetActive(false);
            onHideDone?.Invoke();
            onDone?.Invoke();
        }
    }
}
