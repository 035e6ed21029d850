/*
 * Labels one theme tag with the localized name of its ScenarioTag value.
 */
using Repast.Enums;
using TMPro;
using UnityEngine;

namespace Repast.UI {
    public class ThemeTag : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI text;

        public void Setup(ScenarioTag tag) {
            text.text = Repast.Enums.LocalizedEnums.Get(tag);
        }
    }
}
