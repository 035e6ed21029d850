/*
 * Lets the player pick a credibility level from an ordered list of toggles, where a toggle's index
 * is the level, and reports each pick to SourceCredibilityScreen. OnShow clears the group each
 * time the screen starts showing. ApplyLimit disables toggles outside a range and drops a
 * selection that falls outside it. CalculateAndShowScore scores the last picked index against a
 * target.
 */
using System.Collections.Generic;
using Repast.Controllers;
using Repast.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI {
    public class CredibilityToggleGroup : MonoBehaviour {
        [SerializeField] private SourceCredibilityScreen credibilityScreen;

        [SerializeField] private ToggleGroup toggleGroup;
        [SerializeField] private List<Toggle> toggles;

        private int selectedToggle;

        private void Start() {
            credibilityScreen.onShowStart += OnShow;
            OnShow();
            
            foreach (var toggle in toggles) {
                // Only the switch-on event counts, so the toggle the group turns off during a
                // change does not overwrite the new pick.
                toggle.onValueChanged.AddListener((on) => {
                    if(on) {
                        OnCredibilityToggle(toggle);
                    }
                });
            } 
        }

        private void OnShow() {
            // Switch-off must be allowed or the group cannot stay cleared after SetAllTogglesOff;
            // it is disabled again once a choice is made.
            toggleGroup.allowSwitchOff = true;
            toggleGroup.SetAllTogglesOff();
            
            toggles.ForEach(t => t.interactable = true);
        }

        public void OnCredibilityToggle(Toggle toggle) {
            int index = toggles.IndexOf(toggle);
            selectedToggle = index;
            toggleGroup.allowSwitchOff = false;

            credibilityScreen.SetSelectedCredibility(index);
        }

        public void CalculateAndShowScore(int targetCredibility, string credibilityDescription) {
            // The score drops by one for each step away from the target. An exact match gives 2;
            // target 3 with toggle 1 picked gives distance 2 and score 0; three steps off gives
            // -1, all before the multiplier.
            int distance = Mathf.Abs(targetCredibility - selectedToggle);

            int score = 2 - distance;
            score *= ScoreEvaluation.scoreMultiplier;

            ScenarioController.Instance.Score += score;
            ScoreEffect.Show(toggles[selectedToggle].transform.position, score, credibilityDescription, this.transform.parent, new Vector3(0f, 150f, 0f));
        }

        internal void ApplyLimit(RangedFloat range) {
            for(int i = 0; i < toggles.Count; i++) {
                bool interactable = i >= range.min && i <= range.max;
                toggles[i].interactable = interactable;
                // Switch-off has to be allowed first, or the ToggleGroup would turn the toggle
                // straight back on; the screen is told there is no selection.
                if(!interactable && toggles[i].isOn) {
                    credibilityScreen.SetSelectedCredibility(null);
                    toggleGroup.allowSwitchOff = true;
                    toggles[i].isOn = false;
                }
            }
        }
    }
}
