/*
 * One piece of information inside a source, holding localization keys, a score from -2 to 2 and a
 * type. In the editor outside play mode it looks up its parent SourceData every frame and stores
 * it.
 */
using UnityEngine;
using Repast.Enums;

namespace Repast.Data
{
    [ExecuteInEditMode]
    public class InformationData : MonoBehaviour
    {
        [Header("Localization keys")]
        [LocalizedString] public string infoKey;
        [LocalizedString] public string relevanceDescription;

        [Header("Meta")]
        [Range(-2, 2)] public int informationScore;
        public InformationType informationType;

        // To be used when editor baking
        [HideInInspector] public SourceData source;
        [HideInInspector] public string setupError;

        void Update()
        {
            // Returns at once in builds and in play mode, so only the value baked in the editor is
            // used.
            if (!Application.isEditor || Application.isPlaying)
                return;

            // Bake parent source
            source = transform.parent?.GetComponent<SourceData>();
        }
    }
}
