/*
 * Describes one scenario: its localization keys, tags, time settings and list of sources. Helpers
 * report the area the sources cover and how many informations they hold.
 */
using System.Collections.Generic;
using UnityEngine;
using Repast.Enums;
using System.Linq;

namespace Repast.Data
{
    [ExecuteInEditMode]
    public class ScenarioData : MonoBehaviour
    {
        [Header("Localization keys")]
        [LocalizedString] public new string name;
        [LocalizedString] public string description;
        [LocalizedString] public string researchQuestion;

        [Header("Meta data")]
        public ScenarioTag tags;

        [Header("Settings")]
        public int timePoints = 100;
        public int realtimeMinutes = 30;

        [SerializeField] public List<SourceData> sources;

        [HideInInspector] public string setupError;

        /// <summary>
        /// Returns the bounding box of the sources' local x and y positions. For sources at (0,0),
        /// (100,50) and (-20,80), the result is a rect at (-20,0) that is 120 wide and 80 high.
        /// </summary>
        public Rect GetContentRect()
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            foreach (SourceData source in sources)
            {
                if (source.transform.localPosition.x < minX)
                {
                    minX = source.transform.localPosition.x;
                }
                if (source.transform.localPosition.y < minY)
                {
                    minY = source.transform.localPosition.y;
                }
                if(source.transform.localPosition.x > maxX)
                {
                    maxX = source.transform.localPosition.x;
                }
                if(source.transform.localPosition.y > maxY)
                {
                    maxY = source.transform.localPosition.y;
                }
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Adds up each source's informations list, so it counts only what that source's edit-mode
        /// baking has collected.
        /// </summary>
        public int GetTotalNumberOfInformationInScenario()
        {
            int totalInformationInScenario = 0;
            sources.ForEach(s => totalInformationInScenario += s.informations.Count);
            return totalInformationInScenario;
        }
    }
}
