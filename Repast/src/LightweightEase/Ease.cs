/*
 * Every curve goes through Apply, which clamps t and maps the curve's 0..1 output onto start..end.
 * The in, out and in-out variants differ only in their curve lambda. The (start, end, t) shape
 * lets CommonAnimations take any of them as its ease.
 */
using System;

namespace LightweightEase
{
    /// <summary>
    /// Standard easing curves from start to end; t is clamped to 0..1, so t = 0 gives start and
    /// t = 1 gives end.
    /// </summary>
    public static class Ease
    {
        public static float SinIn(float start, float end, float t) => Apply(start, end, t, x => 1f - MathF.Cos(x * MathF.PI / 2f));

        public static float SinOut(float start, float end, float t) => Apply(start, end, t, x => MathF.Sin(x * MathF.PI / 2f));

        public static float SinInOut(float start, float end, float t) => Apply(start, end, t, x => (1f - MathF.Cos(x * MathF.PI)) / 2f);

        public static float QuadIn(float start, float end, float t) => Apply(start, end, t, x => x * x);

        public static float QuadOut(float start, float end, float t) => Apply(start, end, t, x => 1f - (1f - x) * (1f - x));

        /// <summary>
        /// The two halves meet at x = 0.5, where both give 0.5; CubInOut joins the same way, since
        /// 4 × 0.125 = 0.5.
        /// </summary>
        public static float QuadInOut(float start, float end, float t) => Apply(start, end, t, x => x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x));

        public static float CubInOut(float start, float end, float t) => Apply(start, end, t, x => x < 0.5f ? 4f * x * x * x : 1f - 4f * (1f - x) * (1f - x) * (1f - x));

        public static float ExpoOut(float start, float end, float t) => Apply(start, end, t, x => 1f - MathF.Pow(2f, -10f * x));

        /// <summary>
        /// Overshoots the end by about 10 percent before settling on it.
        /// </summary>
        public static float BackOut(float start, float end, float t) => Apply(start, end, t, x => 1f + 2.70158f * (x - 1f) * (x - 1f) * (x - 1f) + 1.70158f * (x - 1f) * (x - 1f));

        /// <summary>
        /// Four parabolas: the first reaches 1 at x = 1/2.75 (2.75² = 7.5625), then each later
        /// bounce dips to 0.75, 0.9375 and 0.984375 at its centre.
        /// </summary>
        public static float BounceOut(float start, float end, float t) => Apply(start, end, t, x =>
        {
            if (x < 1f / 2.75f)
                return 7.5625f * x * x;
            if (x < 2f / 2.75f)
                return 7.5625f * (x -= 1.5f / 2.75f) * x + 0.75f;
            if (x < 2.5f / 2.75f)
                return 7.5625f * (x -= 2.25f / 2.75f) * x + 0.9375f;
            return 7.5625f * (x -= 2.625f / 2.75f) * x + 0.984375f;
        });

        static float Apply(float start, float end, float t, Func<float, float> curve)
        {
            t = Math.Clamp(t, 0f, 1f);
            // Returning end outright at t = 1 makes the last value exact: ExpoOut's curve at 1 is
            // 1 − 2⁻¹⁰ ≈ 0.999, which would otherwise fall short.
            return t >= 1f ? end : start + (end - start) * curve(t);
        }
    }
}
