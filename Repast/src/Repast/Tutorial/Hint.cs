/*
 * Describes one tutorial step: a target transform, an offset for the highlighted hole, an offset
 * for the text frame, a hole size and the side where the text panel appears.
 */
using UnityEngine;

namespace Repast.Tutorial
{
    public struct Hint
    {
        /// <summary>
        /// Sets both offsets to zero.
        /// </summary>
        public Hint(Transform target, string text, TextPosition textPosition = TextPosition.AUTO, float holeSize = 100f)
        {
            this.target = target;
            offset = Vector2.zero;
            this.text = text;
            this.textPosition = textPosition;
            textOffset = Vector2.zero;
            this.holeSize = holeSize;
        }

        public Hint(Transform target, string text, Vector2 offset, Vector2 textOffset, TextPosition textPosition = TextPosition.AUTO, float holeSize = 100f)
        {
            this.target = target;
            this.offset = offset;
            this.text = text;
            this.textPosition = textPosition;
            this.textOffset = textOffset;
            this.holeSize = holeSize;
        }

        public TextPosition textPosition;
        public Transform target;
        public Vector2 offset;
        public Vector2 textOffset;
        /// <summary>
        /// Treated as a radius: the hole shader receives it directly, and the frame around the hole
        /// is twice this value wide.
        /// </summary>
        public float holeSize;
        public string text;

        public enum TextPosition
        {
            /// <summary>
            /// Lets TutorialSystem pick above or below from the hole's vertical position.
            /// </summary>
            AUTO,
            LEFT,
            RIGHT,
            UP,
            DOWN
        }
    }
}
