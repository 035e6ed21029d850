/*
 * Keeps one filter toggle per source, keyed by the source. Any change to a toggle is relayed as a
 * single onFiltersChanged call with no arguments, so listeners re-read each filter through IsOn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Repast.Data;

namespace Repast.UI
{
    public class SourceFilters : MonoBehaviour
    {
        [SerializeField] SourceFilterToggle sourceFilterTogglePrefab;
        /// <summary>
        /// Dictionary.Add in AddSource throws on a repeated source, so callers can check
        /// HasSourceToggle before adding.
        /// </summary>
        public Dictionary<SourceData, SourceFilterToggle> toggles = new Dictionary<SourceData, SourceFilterToggle>();
        public Action onFiltersChanged;

        public bool HasSourceToggle(SourceData source)
        {
            return toggles.ContainsKey(source);
        }

        public void AddSource(SourceData source)
        {
            var toggle = Instantiate(sourceFilterTogglePrefab, this.transform);
            toggle.Setup(source, OnToggleChanged);

            toggles.Add(source, toggle);
        }

        private void OnToggleChanged()
        {
            // With no subscribers the delegate is null, so it is checked before being invoked.
            if (onFiltersChanged != null)
            {
                onFiltersChanged();
            }
        }

        /// <summary>
        /// A source without a toggle counts as switched off.
        /// </summary>
        public bool IsOn(SourceData source)
        {
            if (!toggles.ContainsKey(source))
            {
                return false;
            }
            return toggles[source].On;
        }

        /// <summary>
        /// Destroys the toggle objects and empties the map without raising onFiltersChanged.
        /// </summary>
        public void RemoveAllToggles()
        {
            foreach (var item in toggles.Values)
            {
                Destroy(item.gameObject);
            }
            toggles.Clear();
        }
    }
}
