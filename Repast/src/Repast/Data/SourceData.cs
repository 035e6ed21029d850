/*
 * One source in a scenario, with an optional parent source, localization keys, a sprite, a type, a
 * credibility from 0 to 4 and background entries. In the editor outside play mode it refreshes
 * every frame its owning ScenarioData and the InformationData objects beneath it. GetChildSources
 * depends on that baked scenario reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Repast.Enums;
using UnityEngine.Playables;
using System.Collections;

namespace Repast.Data
{
    [ExecuteInEditMode]
    public class SourceData : MonoBehaviour
    {
        [Header("Parent source (leave empty if should be available from start)")]
        public SourceData parentSource;

        [Header("Localization keys")]
        [LocalizedString] public new string name;
        [LocalizedString] public string description;

        [Header("Meta data")]
        public Sprite sprite;
        public SourceType type;
        [Range(0, 4)] public int credibility;

        [Header("Background information")]
        [LocalizedString] public string credibilityDescription;
        [Reorderable] public List<BackgroundInformationData> backgroundInformations;

        [HideInInspector] public string setupError;

        /// <summary>
        /// True when the source has no parent, so it is available from the start.
        /// </summary>
        public bool OpenFromStart
        {
            get
            {
                return parentSource == null;
            }
        }

        [HideInInspector] public ScenarioData scenario;
        [HideInInspector] public List<InformationData> informations;

        void Update()
        {
            // Returns at once in builds and in play mode, so the saved baked values are used
            // there.
            if (!Application.isEditor || Application.isPlaying)
                return;

            scenario = transform.parent?.GetComponent<ScenarioData>();
            // GetComponentsInChildren also searches this object itself, and by default it skips
            // inactive children.
            informations = GetComponentsInChildren<InformationData>().ToList();
        }

        /// <summary>
        /// Returns the sources in the same scenario whose parentSource is this one.
        /// </summary>
        public IEnumerable<SourceData> GetChildSources()
        {
            return scenario.sources.Where(s => s.parentSource == this);
        }

        /// <summary>
        /// Loads the icon from SourceTypeIcons plus the type's enum name. If no such asset exists,
        /// it falls back to SourceTypeIcons/Default.
        /// </summary>
        public Sprite GetTypeIcon()
        {
            Sprite sprite = Resources.Load<Sprite>("SourceTypeIcons/" + type);
            if(sprite == null)
            {
                sprite = Resources.Load<Sprite>("SourceTypeIcons/Default");
            }
            return sprite;
        }
    }
}
