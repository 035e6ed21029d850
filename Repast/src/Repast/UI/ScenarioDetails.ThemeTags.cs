using System;
using Repast.Enums;
using UnityEngine;

namespace Repast.UI {
    public partial class ScenarioDetails {
        /// <summary>
        /// Replaces the previous scenario's tags with one tag for each flag set, in enum order.
        /// </summary>
        void UpdateThemeTags(ScenarioTag tags) {
            foreach (var tagInstance in tagInstances) {
                Destroy(tagInstance.gameObject);
            }
            tagInstances.Clear();

            foreach (ScenarioTag tag in Enum.GetValues(typeof(ScenarioTag))) {
                if (tags.HasFlag(tag)) {
                    var tagInstance = Instantiate(themeTagPrefab, themeTagParent);
                    tagInstance.Setup(tag);
                    tagInstances.Add(tagInstance);
                }
            }
        }
    }
}
