/*
 * Builds the scenario list when the scene starts. It instantiates one ScenarioListButton under the
 * parent for each entry in ScenarioController's scenarioDatas, in that order, and gives each the
 * selection screen. The open-list button is wired to send the selection screen back to the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Repast.Controllers;

namespace Repast.UI {
    public class ScenariosList : MonoBehaviour {
        [SerializeField] private ScenarioListButton scenarioListButtonPrefab;
        [SerializeField] private Transform scenarioListButtonParent;

        [SerializeField] private Button openScenarioListButton;
        [SerializeField] private ScenarioSelectionScreen scenarioSelectionScreen;

        void Start() {
            openScenarioListButton.onClick.AddListener(scenarioSelectionScreen.OpenScenariosList);

            foreach (var scenarioData in ScenarioController.Instance.scenarioDatas) {
                var scenarioListButton = Instantiate(scenarioListButtonPrefab, scenarioListButtonParent);
                scenarioListButton.Setup(scenarioSelectionScreen, scenarioData);
            }
        }
    }
}
