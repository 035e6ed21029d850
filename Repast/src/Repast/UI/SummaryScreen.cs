/*
 * Shows the end-of-scenario summary (rank, balance evaluation and a generated abstract) and offers
 * PDF export and exit. Button listeners are tied to enable and disable, so each enable cycle adds
 * them exactly once.
 */
using LocalizationSystem;
using Repast.Controllers;
using Repast.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    public class SummaryScreen : ScreenBase
    {
        [SerializeField] TextMeshProUGUI rankText;
        [SerializeField] TextMeshProUGUI balanceEvaluationText;
        [SerializeField] TextMeshProUGUI abstractText;

        [SerializeField] Button exportPDFButton;
        [SerializeField] Button exportAllSourcesPDFButton;
        [SerializeField] Button exitButton;

        private void OnEnable()
        {
            exportPDFButton.onClick.AddListener(ClickedExport);
            exportAllSourcesPDFButton.onClick.AddListener(ClickedExportAllSources);
            exitButton.onClick.AddListener(ClickedExit);
        }

        /// <summary>
        /// Removing the same method groups undoes OnEnable. Without this, each re-enable would
        /// stack another listener and one click would run the handler more than once.
        /// </summary>
        private void OnDisable()
        {
            exportPDFButton.onClick.RemoveListener(ClickedExport);
            exportAllSourcesPDFButton.onClick.RemoveListener(ClickedExportAllSources);
            exitButton.onClick.RemoveListener(ClickedExit);
        }

        void ClickedExit()
        {
            ScenarioController.Instance.QuitScenario();
        }

        void ClickedExport()
        {
            // Runs as a coroutine so the result popup appears only after ExportPDF has finished
            // yielding.
            StartCoroutine( Export() );
        }

        void ClickedExportAllSources()
        {
            // The all-sources export is called directly, and its popup follows as soon as the call
            // returns.
            PDFExporter.ExportAllSourcesPDF();
            Popup.Show(Localization.Instance.GetLocalizedString("Export"), Localization.Instance.GetLocalizedString("ExportResult"));
        }

        private IEnumerator Export()
        {
            yield return PDFExporter.ExportPDF();
            Popup.Show(Localization.Instance.GetLocalizedString("Export"), Localization.Instance.GetLocalizedString("ExportResult"));
        }

        public override void Show(bool animate = true, Action onDone = null)
        {
            base.Show(animate, onDone);
            // These texts are filled after base.Show each time the screen is shown, so they
            // reflect the current scenario progress.
            balanceEvaluationText.text = ScoreEvaluation.GetDWScoreString();
            rankText.text = ScoreEvaluation.GetRankText();

            abstractText.text = AbstractGeneration.GetAbstract(ScenarioController.Instance.scenarioProgress.primaryInformation);
        }
    }
}
