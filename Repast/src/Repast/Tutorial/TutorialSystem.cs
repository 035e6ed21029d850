/*
 * Runs a queue of hints as an overlay. A shader hole moves over each target, a tilted frame marks
 * it, and a text panel sits on one of four sides. StartTutorial takes a queue and shows the first
 * hint immediately. Each OK click moves the hole to the next hint, and the overlay fades out and
 * deactivates once the queue is empty. A skip clears the queue and sets a flag that makes later
 * StartTutorial calls return without doing anything. Hole position and size live in the shared
 * material, and the next animation reads them there as its starting point.
 */
using LightweightEase;
using Repast.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.Tutorial
{
    public class TutorialSystem : MonoBehaviour
    {
        [SerializeField] private List<TextMeshProUGUI> texts;

        [SerializeField] private List<Button> buttons;
        [SerializeField] private List<Button> buttonsSkip;

        [SerializeField] private CanvasGroup canvasGroupDown;
        [SerializeField] private CanvasGroup canvasGroupUp;
        [SerializeField] private CanvasGroup canvasGroupLeft;
        [SerializeField] private CanvasGroup canvasGroupRight;

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private RawImage rawImage;
        
        [SerializeField] private RectTransform hintTransform;

        private Material material;

        private bool tutorialSkipped = false;

        public static TutorialSystem Instance { get; private set; }

        public Queue<Hint> hints = new Queue<Hint>();

        /// <summary>
        /// The object starts inactive and transparent, and StartTutorial switches it on.
        /// </summary>
        private void Awake()
        {
            Instance = this;

            material = rawImage.material;
            buttons.ForEach(b => b.onClick.AddListener(ClickedOk));
            buttonsSkip.ForEach(b => b.onClick.AddListener(ClickedSkip));

            canvasGroup.alpha = 0;
            gameObject.SetActive(false);
            tutorialSkipped = false;
        }

        private void Update()
        {
            // Sets the image's UV rectangle to its local rect every frame, so it follows size
            // changes.
            rawImage.uvRect = rawImage.rectTransform.rect;
        }

        public void StartTutorial(Queue<Hint> hints)
        {
            // The skip flag is never reset after Awake, so one skip turns off every later tutorial
            // on this component.
            if (tutorialSkipped)
                return;

            if(hints == null)
            {
                return;
            }

            this.hints = hints;
            // The object is activated first, because Unity cannot start coroutines on an inactive
            // object.
            gameObject.SetActive(true);
            Hint hint = hints.Dequeue();
            ShowHint(hint, true);
        }

        private void ClickedOk()
        {
            // When the last hint has been shown, OK closes the overlay instead of dequeuing.
            if(hints.Count == 0)
            {
                StartCoroutine(Close());
                return;
            }

            Hint hint = hints.Dequeue();
            ShowHint(hint);

        }

        private void ClickedSkip()
        {
            hints.Clear();
            tutorialSkipped = true;
            StartCoroutine(Close());
        }

        private void ShowHint(Hint hint, bool firstHint = false)
        {
            // Stops any move or fade still running, so a fast click does not leave two animations
            // writing the same material and panels.
            StopAllCoroutines();

            Vector2 localPointPosition = HintToLocalPointInsideRectTransform(hint);

            // All four panels stop taking clicks, and only the panel chosen for this hint turns
            // clicks back on.
            canvasGroupDown.blocksRaycasts = false;
            canvasGroupUp.blocksRaycasts = false;
            canvasGroupLeft.blocksRaycasts = false;
            canvasGroupRight.blocksRaycasts = false;

            // The first hint jumps straight to its place and fades the whole overlay in over one
            // second. Later hints animate from the hole's current place.
            if (firstHint)
            {
                material.SetVector("_HolePosition", localPointPosition);
                material.SetFloat("_HoleSize", hint.holeSize);

                texts.ForEach(t => t.text = hint.text);

                canvasGroupDown.alpha = 0;
                canvasGroupUp.alpha = 0;
                canvasGroupLeft.alpha = 0;
                canvasGroupRight.alpha = 0;

                SetHintPositionAndSize(localPointPosition + hint.textOffset, hint.holeSize);

                StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(this.canvasGroup, 1, Ease.QuadInOut, 1));

                CanvasGroup textCanvasGroup = GetCanvasGroupFromPosition(localPointPosition, hint.textPosition);
                StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(textCanvasGroup, 1, Ease.QuadInOut, 1));
                textCanvasGroup.blocksRaycasts = true;
            }
            else
            {
                StartCoroutine(MoveHint(localPointPosition, hint));
            }
        }

        /// <summary>
        /// Converts the target's world position into this transform's local space, adds the hint
        /// offset, and clamps the result to half the sizeDelta on each axis. With a size of 1920 by
        /// 1080, the point (1200,-100) becomes (960,-100).
        /// </summary>
        private Vector2 HintToLocalPointInsideRectTransform(Hint hint)
        {
            RectTransform myRect = transform as RectTransform;

            Vector2 localPoint = (Vector2)transform.InverseTransformPoint(hint.target.position) + hint.offset;

            float halfWidth = myRect.sizeDelta.x / 2f;
            float halfHeight = myRect.sizeDelta.y / 2f;

            return new Vector2
            (
                Mathf.Clamp(localPoint.x, -halfWidth, halfWidth),
                Mathf.Clamp(localPoint.y, -halfHeight, halfHeight)
            );
        }

        /// <summary>
        /// Fades out all four text panels over 0.5 seconds. Over about one second it then moves and
        /// resizes the hole, starting from the values stored in the material. The text changes only
        /// after that, so the old panels are already invisible when it is replaced. At the end, the
        /// frame is placed and the chosen panel fades in.
        /// </summary>
        private IEnumerator MoveHint(Vector2 localPosition, Hint hint)
        {
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroupDown, 0, Ease.SinInOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroupUp, 0, Ease.SinInOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroupLeft, 0, Ease.SinInOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroupRight, 0, Ease.SinInOut, 0.5f));
            
            Vector2 startPosition = material.GetVector("_HolePosition");

            float startSize = material.GetFloat("_HoleSize");

            // t grows by the frame time, so the loop runs for roughly one second, whatever the
            // frame rate.
            for (float t = 0; t < 1; t += Time.deltaTime)
            {
                material.SetVector("_HolePosition", Vector2.Lerp(startPosition, localPosition, Ease.QuadInOut(0, 1, t)));

                material.SetFloat("_HoleSize", Ease.QuadInOut(startSize, hint.holeSize, t));

                yield return null;
            }

            texts.ForEach(t => t.text = hint.text);

            SetHintPositionAndSize(localPosition + hint.textOffset, hint.holeSize);

            CanvasGroup textCanvasGroup = GetCanvasGroupFromPosition(localPosition, hint.textPosition);
            textCanvasGroup.blocksRaycasts = true;

            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(textCanvasGroup, 1, Ease.SinInOut, 0.5f));
        }

        /// <summary>
        /// The frame's width and height are both twice the radius, so a hole of 150 gives a 300 by
        /// 300 frame. It is tilted randomly by 2 to 5 degrees, in either direction.
        /// </summary>
        private void SetHintPositionAndSize(Vector2 position, float radius)
        {
            hintTransform.sizeDelta = Vector2.one * radius * 2;

            float rotation = Random.Range(2f, 5f);

            if (Random.value > 0.5f)
                rotation *= -1;

            hintTransform.localRotation = Quaternion.Euler(0, 0, rotation);
            hintTransform.localPosition = position;
        }

        private CanvasGroup GetCanvasGroupFromPosition(Vector2 position, Hint.TextPosition textPosition)
        {
            CanvasGroup canvasGroup;

            switch (textPosition)
            {
                case Hint.TextPosition.DOWN:
                    canvasGroup = canvasGroupDown;
                    break;
                case Hint.TextPosition.UP:
                    canvasGroup = canvasGroupUp;
                    break;
                case Hint.TextPosition.LEFT:
                    canvasGroup = canvasGroupLeft;
                    break;
                case Hint.TextPosition.RIGHT:
                    canvasGroup = canvasGroupRight;
                    break;
                // AUTO puts the text above a hole in the lower half (y below 0) and below a hole
                // elsewhere. For example, y = -200 selects the upper panel.
                default:
                    if (position.y < 0)
                    {
                        canvasGroup = canvasGroupUp;
                    }
                    else
                    {
                        canvasGroup = canvasGroupDown;
                    }
                    break;
            }
            return canvasGroup;
        }

        /// <summary>
        /// Deactivates only after the 0.5 second fade has had time to finish.
        /// </summary>
        private IEnumerator Close()
        {
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 0, Ease.SinInOut, 0.5f));

            yield return new WaitForSeconds(0.5f);

            gameObject.SetActive(false);
        }
    }
}
