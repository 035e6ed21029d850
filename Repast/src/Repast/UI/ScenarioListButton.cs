/*
 * One entry in the scenario list. Setup stores the selection screen and the scenario, shows the
 * scenario's localized title and research question, and hooks up the button. A click then asks the
 * screen to open this scenario's details.
 */
using Repast.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public class ScenarioListButton : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI textTitle;
        [SerializeField] private TextMeshProUGUI textQuestion;

        [SerializeField] private Button button;

        private ScenarioSelectionScreen scenarioSelectionScreen;
        private ScenarioData scenarioData;

        /// <summary>
        /// ScenariosList calls this once, right after instantiating the prefab.
        /// </summary>
        public void Setup(ScenarioSelectionScreen scenarioSelectionScreen, ScenarioData scenarioData) {
            button.onClick.AddListener(OnClicked);

            this.scenarioSelectionScreen = scenarioSelectionScreen;
            this.scenarioData = scenarioData;

            textTitle.text = LocalizationSystem.Localization.Instance.GetLocalizedString(scenarioData.name);
            textQuestion.text = LocalizationSystem.Localization.Instance.GetLocalizedString(scenarioData.researchQuestion);
        }

        void OnClicked() {
            scenarioSelectionScreen.OpenScenarioDetails(scenarioData);
        }
    }
}
