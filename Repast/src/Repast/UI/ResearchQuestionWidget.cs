/*
 * Cross-fades between a compact and an expanded copy of the research question whenever the
 * collected-data screen opens or closes, and fills both copies with the same localized text. Start
 * must run before either fade, because it captures the visible colour and derives the transparent
 * one.
 */
using LightweightEase;
using LocalizationSystem;
using Repast.Controllers;
using TMPro;
using UnityEngine;

namespace Repast.UI
{
    public class ResearchQuestionWidget : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI researchQuestionText;
        [SerializeField] TextMeshProUGUI researchQuestionTextExpanded;

        private Color textColorVisible;
        private Color textColorHidden;

        private void Start()
        {
            var dataScreen = ScreenController.Instance.GetScreen<CollectedDataScreen>();
            dataScreen.onClose += OnCloseCollectedDataScreen;
            dataScreen.onOpen += OnOpenCollectedDataScreen;

            textColorVisible = researchQuestionText.color;
            // Multiplying by (1,1,1,0) keeps the compact text's RGB and zeroes only alpha, so the
            // fades change transparency and never hue.
            textColorHidden = textColorVisible * new Color(1,1,1,0);
            researchQuestionTextExpanded.color = textColorHidden;
        }

        private void OnOpenCollectedDataScreen()
        {
            // Stopping first lets a reopen or reclose interrupt a half-finished fade instead of
            // two fades fighting over the same text.
            StopAllCoroutines();
            StartCoroutine(CommonAnimations.AnimateGraphicColor(researchQuestionText, textColorHidden, Ease.QuadOut, 1));
            StartCoroutine(CommonAnimations.AnimateGraphicColor(researchQuestionTextExpanded, textColorVisible, Ease.QuadIn, 1));
        }

        private void OnCloseCollectedDataScreen()
        {
            StopAllCoroutines();
            StartCoroutine(CommonAnimations.AnimateGraphicColor(researchQuestionText, textColorVisible, Ease.QuadIn, 1));
            StartCoroutine(CommonAnimations.AnimateGraphicColor(researchQuestionTextExpanded, textColorHidden, Ease.QuadOut, 1));
        }

        public void SetQuestion(string textKey)
        {
            researchQuestionText.text = Localization.Instance.GetLocalizedString(textKey);
            researchQuestionTextExpanded.text = Localization.Instance.GetLocalizedString(textKey);
        }
    }
}
