/*
 * Fills the scenario detail panel from one ScenarioData. ShowDetails hands the scenario's tags to
 * UpdateThemeTags, localizes the name and then calls SetDescriptionText for the description and
 * research question. Every ScenarioData field used here is a localization key, so each string goes
 * through the Localization instance before display.
 */
using System.Collections.Generic;
using Repast.Controllers;
using TMPro;
using Repast.Data;
using Repast.Enums;
using Repast.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public partial class ScenarioDetails : MonoBehaviour {
        [SerializeField] private ThemeTag themeTagPrefab;
        [SerializeField] private Transform themeTagParent;

        [SerializeField] private TextMeshProUGUI textName;
        [SerializeField] private TextMeshProUGUI textDescription;
        [SerializeField] private TextMeshProUGUI textQuestion;
        
        [SerializeField] private TextMeshProUGUI textThemes;

        List<ThemeTag> tagInstances = new List<ThemeTag>();

        /// <summary>
        /// ScenarioSelectionScreen calls this each time a scenario is opened, so every label is
        /// overwritten rather than appended to.
        /// </summary>
        public void ShowDetails(ScenarioData scenarioData) {
            UpdateThemeTags(scenarioData.tags);

            textName.text = LocalizationSystem.Localization.Instance.GetLocalizedString(scenarioData.name);
            SetDescriptionText(scenarioData);
            
        }

  

        void SetDescriptionText(ScenarioData scenarioData){
            textDescription.text = LocalizationSystem.Localization.Instance.GetLocalizedString(scenarioData.description);
            textQuestion.text = LocalizationSystem.Localization.Instance.GetLocalizedString(scenarioData.researchQuestion);
        }
    }
}
