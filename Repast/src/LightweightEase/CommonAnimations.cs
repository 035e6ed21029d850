/*
 * Each public method reads the property's current value as start and passes Animate two delegates.
 * One is a step that writes the eased value for a fraction of the way, and the other is an end
 * that writes the exact target. Animate calls the step once a frame and must be run as a
 * coroutine, so nothing changes before its first MoveNext. The public methods are not iterators
 * themselves, so start is read when they are called, not when the coroutine starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LightweightEase
{
    /// <summary>
    /// Coroutine tweens: each eases from the current value to the target over time seconds and
    /// ends exactly on the target; a time of 0 sets the target at once.
    /// </summary>
    public static class CommonAnimations
    {
        public static IEnumerator AnimateTransformScale(Transform transform, Vector3 target, Func<float, float, float, float> ease, float time)
        {
            Vector3 start = transform.localScale;
            return Animate(time, t => transform.localScale = Lerp(start, target, ease, t), () => transform.localScale = target);
        }

        public static IEnumerator AnimateTransformLocalRotation(Transform transform, Quaternion target, Func<float, float, float, float> ease, float time)
        {
            Quaternion start = transform.localRotation;
            // Rotations are not eased per component. ease(0, 1, t) turns the curve into one
            // fraction for Quaternion.Slerp, which clamps it to 0..1, so an overshooting curve
            // such as BackOut stops at the target.
            return Animate(time, t => transform.localRotation = Quaternion.Slerp(start, target, ease(0f, 1f, t)), () => transform.localRotation = target);
        }

        public static IEnumerator AnimateTransformLocalPosition(Transform transform, Vector3 target, Func<float, float, float, float> ease, float time)
        {
            Vector3 start = transform.localPosition;
            return Animate(time, t => transform.localPosition = Lerp(start, target, ease, t), () => transform.localPosition = target);
        }

        public static IEnumerator AnimateTransformPosition(Transform transform, Vector3 target, Func<float, float, float, float> ease, float time)
        {
            Vector3 start = transform.position;
            return Animate(time, t => transform.position = Lerp(start, target, ease, t), () => transform.position = target);
        }

        public static IEnumerator AnimateGraphicColor(Graphic graphic, Color target, Func<float, float, float, float> ease, float time)
        {
            Color start = graphic.color;
            return Animate(time, t => graphic.color = new Color(ease(start.r, target.r, t), ease(start.g, target.g, t), ease(start.b, target.b, t), ease(start.a, target.a, t)), () => graphic.color = target);
        }

        /// <summary>
        /// With unscaledTime the fade runs on real time, so it also plays while the game is paused.
        /// </summary>
        public static IEnumerator AnimateCanvasGroupAlpha(CanvasGroup canvasGroup, float target, Func<float, float, float, float> ease, float time, bool unscaledTime = false)
        {
            float start = canvasGroup.alpha;
            return Animate(time, t => canvasGroup.alpha = ease(start, target, t), () => canvasGroup.alpha = target, unscaledTime);
        }

        /// <summary>
        /// Eases x, y and z separately with the same curve, so all three arrive together.
        /// </summary>
        static Vector3 Lerp(Vector3 start, Vector3 target, Func<float, float, float, float> ease, float t)
        {
            return new Vector3(ease(start.x, target.x, t), ease(start.y, target.y, t), ease(start.z, target.z, t));
        }

        static IEnumerator Animate(float time, Action<float> step, Action end, bool unscaledTime = false)
        {
            // Elapsed grows by the frame delta read after each resume. Example: time 0.5 with
            // 0.2-second frames steps at fractions 0, 0.4 and 0.8; elapsed then reaches 0.6, which
            // ends the loop, and end() sets the target. With a time of 0 or less the loop never
            // runs.
            for (float elapsed = 0f; elapsed < time; elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                step(elapsed / time);
                yield return null;
            }
            end();
        }
    }
}
