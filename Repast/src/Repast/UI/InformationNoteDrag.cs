/*
 * Runs one draggable information note on the investigation screen: it fades and shrinks into view,
 * follows the pointer while dragged, and on release lands on the relevant spot, lands on the
 * ignore spot, or springs back home. Landing on a spot adds a signed score and records the note in
 * the scenario progress, turns the note's input off and fires onPlaced. Setup must be called after
 * Awake has cached the components, because its spawn animation writes to the CanvasGroup. Every
 * move stops all running coroutines before starting new tweens, so only the latest scale,
 * rotation, position or alpha animation ever drives the transform.
 */
using System;
using LightweightEase;
using Repast.Controllers;
using Repast.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Repast.UI
{
    public class InformationNoteDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private InformationNote informationNote;
        private CanvasGroup canvasGroup;
        public Transform relevantDataSpot;
        private Transform ignoreDataSpot;

        private Vector2 homePosition;
        private Vector2 dragOffset;

        /// <summary>
        /// Release radius, measured in each spot's local units, around relevantDataSpot and
        /// ignoreDataSpot.
        /// </summary>
        private const float dropDistance = 250;

        /// <summary>
        /// Each Setup call adds its callback to the existing ones with += and does not replace
        /// them.
        /// </summary>
        public Action onPlaced;

        private void Awake()
        {
            informationNote = GetComponent<InformationNote>();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Setup(Transform relevantDataSpot, Transform ignoreDataSpot, Vector2 homePosition, Action onPlaced)
        {
            this.onPlaced += onPlaced;

            this.relevantDataSpot = relevantDataSpot;
            this.ignoreDataSpot = ignoreDataSpot;
            this.homePosition = homePosition;

            SpawnAnimate();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            StopAllCoroutines();
            // StopAllCoroutines may cut the spawn fade short, so alpha is eased back to 1 here;
            // the note is also lifted to 1.1 scale and its tilt is levelled.
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 1f, Ease.QuadIn, 0.5f));
            StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one * 1.1f, Ease.SinInOut, 1f));
            StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.identity, Ease.SinInOut, 0.5f));

            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, Camera.main, out var localPointerPos);
            // Stores where the note sits relative to the grab point, in the parent's local space.
            // For example, a note at (50, 0) grabbed at (40, 10) gets an offset of (10, -10).
            dragOffset = (Vector2)transform.localPosition - localPointerPos;
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, Camera.main, out var localPointerPos);
            // Adding the stored offset keeps the grab point under the pointer. With offset (10,
            // -10) and the pointer at (100, 100), the note moves to (110, 90).
            transform.localPosition = localPointerPos + dragOffset;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Each offset is the note's position in that spot's local space, so its magnitude is
            // the distance from the spot's centre. For example, (100, 200) gives about 223.6,
            // which is inside 250.
            var relevantOffset = relevantDataSpot.InverseTransformPoint(transform.position);
            var ignoreOffset = ignoreDataSpot.InverseTransformPoint(transform.position);

            
            // The relevant spot is tested first, so it wins when the note is within range of both
            // spots.
            if (relevantOffset.magnitude < dropDistance)
            {
                PlaceInRelevant();
                return;
            }
            else if (ignoreOffset.magnitude < dropDistance)
            {
                PlaceInIgnore();
                return;
            }

            SnapHome();
        }

        private void SpawnAnimate()
        {
            // Starts slightly enlarged and fully transparent, then eases to normal size and full
            // opacity over half a second.
            transform.localScale = Vector3.one * 1.1f;
            canvasGroup.alpha = 0;
            StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one, Ease.QuadInOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateCanvasGroupAlpha(canvasGroup, 1f, Ease.QuadInOut, 0.5f));
        }

        private void PlaceInRelevant()
        {
            // A note's score counts for it on the relevant spot and against it on the ignore spot.
            // A note with informationScore 3 adds 3 × scoreMultiplier here.
            var scoreValue = informationNote.Information.informationScore * ScoreEvaluation.scoreMultiplier;

            ScoreEffect.Show(relevantDataSpot.position + new Vector3(-1, 0, 0), scoreValue, LocalizationSystem.Localization.Instance.GetLocalizedString(informationNote.Information.relevanceDescription), transform.parent, new Vector3(0, 200, 0));

            ScenarioController.Instance.scenarioProgress.AddRelevantInformation(informationNote.Information);
            ScenarioController.Instance.Score += scoreValue;

            StopAllCoroutines();
            // A random offset from -10 to 9 in the spot's local space (Unity's int Random.Range
            // excludes the maximum) keeps stacked notes from covering each other exactly.
            var newPosition = relevantDataSpot.TransformPoint(new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0));
            StartCoroutine(CommonAnimations.AnimateTransformPosition(transform, newPosition, Ease.QuadOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one, Ease.BounceOut, 1f));
            StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10)), Ease.SinInOut, 0.5f));
            // With raycasts blocked off, the note gets no further pointer events, so it can't be
            // dragged out of the spot again.
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;

            // Invoked only after scoring and progress are updated, so listeners see the new state.
            onPlaced?.Invoke();
        }

        private void PlaceInIgnore()
        {
            // The sign is flipped for the ignore spot. A note with informationScore -2 placed here
            // adds 2 × scoreMultiplier, while a positive one subtracts.
            var scoreValue = -informationNote.Information.informationScore * ScoreEvaluation.scoreMultiplier;

            ScoreEffect.Show(ignoreDataSpot.position + new Vector3(1, 0, 0), scoreValue, LocalizationSystem.Localization.Instance.GetLocalizedString(informationNote.Information.relevanceDescription), transform.parent, new Vector3(0, 200, 0));

            ScenarioController.Instance.scenarioProgress.AddIgnoredInformation(informationNote.Information);
            ScenarioController.Instance.Score += scoreValue;

            StopAllCoroutines();
            var newPosition = ignoreDataSpot.TransformPoint(new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0));
            StartCoroutine(CommonAnimations.AnimateTransformPosition(transform, newPosition, Ease.QuadOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one, Ease.BounceOut, 1f));
            StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.Euler(0, 0, UnityEngine.Random.Range(-10, 10)), Ease.SinInOut, 0.5f));
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;

            onPlaced?.Invoke();
        }

        /// <summary>
        /// Snap home
        /// </summary>
        private void SnapHome()
        {
            // The note stays interactable, so the player can drag it again after it returns.
            // homePosition is the position given to Setup.
            StopAllCoroutines();

            StartCoroutine(CommonAnimations.AnimateTransformPosition(transform, homePosition, Ease.BackOut, 0.5f));
            StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one, Ease.SinInOut, 0.25f));
            StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.identity, Ease.SinInOut, 0.25f));
        }
    }
}
