/*
 * Represents one source on the overview map: its picture, its localized name and description, a
 * line to its parent source, and a lock that fades during the reveal. Setup runs once per source,
 * decides clickability from the unlocked sources and subscribes to later unlocks. Clicking hides
 * the overview and opens the credibility or investigation screen. Once the hide completes, this
 * button becomes the single selected one. SourcesOverviewScreen drives RevealAnimation and reads
 * Revealed.
 */
using LightweightEase;
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    public class SourcesOverviewButton : MonoBehaviour
    {
        /// <summary>
        /// Shared by all buttons, so at most one selection indicator is lit at a time.
        /// </summary>
        public static SourcesOverviewButton SelectedButton { get; private set; }

        [SerializeField] Button button;
        [SerializeField] Image picture;

        [SerializeField] Image selectedIndicator;
        [SerializeField] Image imageUnknownOverlay;
        [SerializeField] Image imageConnection;

        [SerializeField] TextMeshProUGUI textSourceName;
        [SerializeField] TextMeshProUGUI textSourceDescription;

        [SerializeField] CanvasGroup canvasGroup;

        [SerializeField] Image imageLock;

        [SerializeField] Transform nameArrow;
        [SerializeField] Transform descriptionArea;
        [SerializeField] Transform polaroid;
        public bool Revealed { get; private set; }

        [SerializeField] NewIndicator newIndicator;

        SourceData sourceData;

        public void Setup(SourceData sourceData)
        {
            this.sourceData = sourceData;

            // Clears the indicator, and clears the shared selection only if it points at this
            // button.
            Deselect();

            picture.sprite = sourceData.sprite;
            textSourceName.SetText(Localization.Instance.GetLocalizedString(sourceData.name));

            textSourceDescription.SetText(Localization.Instance.GetLocalizedString(sourceData.description));

            button.onClick.AddListener(OnClicked);

            // Locked sources stay visible but ignore clicks until the unlock event below reaches
            // them.
            SetOpen(ScenarioController.Instance.scenarioProgress.UnlockedSources.Contains(sourceData));

            ScenarioController.Instance.scenarioProgress.onSourceUnlocked += OnNewSourceUnlocked;

            SetUpConnectionLine();

            // The name arrow, description and polaroid start at zero scale and become visible only
            // through RevealAnimation.
            SetUpForRevealAnimation();
        }

        private void SetUpForRevealAnimation()
        {
            nameArrow.localScale = Vector3.zero;
            descriptionArea.localScale = Vector3.zero;
            polaroid.localScale = Vector3.zero;
        }

        void SetOpen(bool open)
        {
            // Setting both flags makes the group neither react to nor catch pointer input while it
            // is locked.
            canvasGroup.interactable = open;
            canvasGroup.blocksRaycasts = open;
        }

        private void OnNewSourceUnlocked(SourceData unlockedSource)
        {
            if (unlockedSource == this.sourceData)
                SetOpen(true);
        }

        void OnClicked()
        {
            newIndicator.Hide();
            ScreenController.Instance.HideScreen<SourcesOverviewScreen>(true, () =>
            {
                // This callback runs after the hide completes. It removes the unknown overlay and
                // moves the shared selection to this button.
                imageUnknownOverlay.gameObject.SetActive(false);
                Select();
            });
            // If a credibility estimate is already stored for this source, the click leads to the
            // investigation screen; otherwise the credibility screen opens.
            if (ScenarioController.Instance.scenarioProgress.EstimatedCredibility.ContainsKey(sourceData))
            {
                ScreenController.Instance.GetScreen<SourceInvestigationScreen>().Show(sourceData);
            }
            else
            {
                ScreenController.Instance.GetScreen<SourceCredibilityScreen>().Show(sourceData);
            }
        }

        void Select()
        {
            if (SelectedButton != null)
                SelectedButton.Deselect();

            selectedIndicator.gameObject.SetActive(true);
            SelectedButton = this;
        }

        void Deselect()
        {
            if (SelectedButton == this)
                SelectedButton = null;
            selectedIndicator.gameObject.SetActive(false);
        }

        void SetUpConnectionLine()
        {
            if (sourceData.parentSource == null)
            {
                imageConnection.gameObject.SetActive(false);
            }
            else
            {
                // Example: with this source at (0,0) and its parent at (3,4), the angle is about
                // 53.13 degrees and the length is 5 × 60 = 300. This is the same scale the
                // overview screen uses to place the buttons.
                float leafAngle = Angle2D(sourceData.transform.position, sourceData.parentSource.transform.position);
                float distance = Vector2.Distance(sourceData.transform.position, sourceData.parentSource.transform.position) * SourcesOverviewScreen.scale;
                // A random vertical mirror varies the line's look from button to button without
                // changing its angle or length.
                bool flip = UnityEngine.Random.value < 0.5f;
                imageConnection.transform.localScale = new Vector3(1, flip ? -1 : 1, 1);
                imageConnection.transform.localRotation = Quaternion.Euler(0f, 0f, leafAngle);

                imageConnection.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, distance);
            }

        }

        float Angle2D(Vector2 p1, Vector2 p2)
        {
            return Mathf.Atan2(p2.y - p1.y, p2.x - p1.x) * Mathf.Rad2Deg;
        }

        public IEnumerator RevealAnimation(bool speedyReveal)
        {
            // Both branches fade the lock, then scale in the polaroid, name arrow and description
            // with overlapping starts. The speedy branch uses 0.15 s animations and 0.25 s of
            // total waits, against 0.5 s animations and 0.95 s of waits.
            if (speedyReveal)
            {
                StartCoroutine(CommonAnimations.AnimateGraphicColor(imageLock, new Color(1, 1, 1, 0), Ease.SinInOut, .15f));
                yield return new WaitForSeconds(.1f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(polaroid, Vector3.one, Ease.BackOut, .15f));
                yield return new WaitForSeconds(.1f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(nameArrow, Vector3.one, Ease.BackOut, .15f));
                yield return new WaitForSeconds(.05f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(descriptionArea, Vector3.one, Ease.BackOut, .15f));
            }
            else
            {
                StartCoroutine(CommonAnimations.AnimateGraphicColor(imageLock, new Color(1, 1, 1, 0), Ease.SinInOut, .5f));
                yield return new WaitForSeconds(.4f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(polaroid, Vector3.one, Ease.BackOut, .5f));
                yield return new WaitForSeconds(.4f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(nameArrow, Vector3.one, Ease.BackOut, .5f));
                yield return new WaitForSeconds(.15f);
                StartCoroutine(CommonAnimations.AnimateTransformScale(descriptionArea, Vector3.one, Ease.BackOut, .5f));
            }
            // Set once the last animation has started rather than finished, so the description may
            // still be scaling in.
            Revealed = true;
        }

        IEnumerator AnimateLine(float animationLength)
        {
            // Fills the connection image from 0 to 1 over animationLength seconds, then sets
            // exactly 1 because the loop stops short of it.
            for (float t = 0; t < 1; t += Time.deltaTime / animationLength)
            {
                imageConnection.fillAmount = Ease.QuadInOut(0, 1, t);
                yield return null;
            }

            imageConnection.fillAmount = 1;
        }
    }
}
