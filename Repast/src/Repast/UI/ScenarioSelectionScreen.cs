/*
 * Switches between the scenario list and one scenario's details by playing the inherited
 * animator's transition states, and remembers which scenario's details were opened. The start
 * button hands that remembered scenario to ScenarioController. Opening the list clears it, so a
 * start is expected only from the details view.
 */
using Repast.Controllers;
using Repast.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public class ScenarioSelectionScreen : ScreenBase {
        [SerializeField] private ScenarioDetails scenarioDetails;
        [SerializeField] private Button startButton;

        private ScenarioData selectedScenarioData;

        private void Start() {
            startButton.onClick.AddListener(ClickedStartButton);
        }

        void ClickedStartButton() {
            if (selectedScenarioData == null) {
                Debug.LogError("Selected scenario is null, but we are trying to start a scenario");
            }

            ScenarioController.Instance.StartScenario(selectedScenarioData);
        }

        public void OpenScenariosList() {
            selectedScenarioData = null;
            animator.Play("TransitionAnimation_toList");
        }

        public void OpenScenarioDetails(ScenarioData scenarioData) {
            selectedScenarioData = scenarioData;

            scenarioDetails.ShowDetails(scenarioData);
            animator.Play("TransitionAnimation_toDetails");
        }
    }
}
