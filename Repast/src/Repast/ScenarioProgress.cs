/*
 * Tracks progress through a scenario: which sources are unlocked, which pieces of information have
 * been marked relevant or ignored, which background information has been unlocked, and a
 * credibility estimate per source. The constructor files every information and background
 * information of each scenario source as unacquired. The Add and Unlock methods then move items
 * between these per-source collections and the relevant and ignored lists. Events fire after
 * source unlocks and information moves, so listeners see the updated state. Lookups in the
 * per-source dictionaries throw for any source that was not in the ScenarioData given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Repast.Data;

namespace Repast
{
    public class ScenarioProgress
    {
        /// <summary>
        /// Raised only when a source is newly unlocked through UnlockSource, not for sources that
        /// are open from the start.
        /// </summary>
        public event Action<SourceData> onSourceUnlocked;

        public event Action<InformationData> onInformationGathered;

        public event Action<InformationData> onInformationIgnored;

        private List<SourceData> unlockedSources = new List<SourceData>();
        /// <summary>
        /// Returns the live list itself, so readers see later unlocks.
        /// </summary>
        public IReadOnlyCollection<SourceData> UnlockedSources { get { return unlockedSources;}}

        /// <summary>
        /// Holds only sources that had a value set through SetEstimatedCredibility; a source that
        /// was never rated has no key.
        /// </summary>
        private Dictionary<SourceData, float> estimatedCredibility = new Dictionary<SourceData, float>();
        public IReadOnlyDictionary<SourceData, float> EstimatedCredibility { get { return estimatedCredibility;}}

        private List<InformationData> relevantInformation = new List<InformationData>();
        /// <summary>
        /// The order of this list is the answer order: SetOrder rearranges it, and the PDF answer
        /// pages follow it.
        /// </summary>
        public IReadOnlyCollection<InformationData> RelevantInformation { get { return relevantInformation;}} 
        private List<InformationData> ignoredInformation = new List<InformationData>();
        private Dictionary<SourceData, List<BackgroundInformationData>> unlockedBackgroundInformations = new Dictionary<SourceData, List<BackgroundInformationData>>();
        private Dictionary<SourceData, List<InformationData>> unacquiredInformation = new Dictionary<SourceData, List<InformationData>>();
        private Dictionary<SourceData, List<BackgroundInformationData>> unacquiredBackgroundInformation = new Dictionary<SourceData, List<BackgroundInformationData>>();
        /// <summary>
        /// Public and not filled by this class; the PDF front page builds its abstract from it.
        /// </summary>
        public List<InformationData> primaryInformation = new List<InformationData>();
        
        public ScenarioProgress(ScenarioData scenarioData)
        {
            foreach(var source in scenarioData.sources)
            {
                // Each source gets an entry in all three dictionaries, even when it has no
                // information, so later lookups by that source succeed.
                unacquiredInformation.Add(source, new List<InformationData>());
                unacquiredBackgroundInformation.Add(source, new List<BackgroundInformationData>());
                unlockedBackgroundInformations.Add(source, new List<BackgroundInformationData>());
                foreach(var info in source.informations)
                {
                    unacquiredInformation[source].Add(info);
                }

                foreach(var info in source.backgroundInformations)
                {
                    unacquiredBackgroundInformation[source].Add(info);
                }
            }

            // Open-from-start sources are added directly, so no onSourceUnlocked event is raised
            // for them.
            unlockedSources.AddRange(scenarioData.sources.Where(s => s.OpenFromStart));
        }

        /// <summary>
        /// Adds or overwrites, so setting the same source twice keeps only the last value.
        /// </summary>
        public void SetEstimatedCredibility(SourceData source, float credibility)
        {
            if(!EstimatedCredibility.ContainsKey(source))
            {
                estimatedCredibility.Add(source, credibility);   
            }
            else
            {
                estimatedCredibility[source] = credibility;
            }
        }

        public void UnlockBackgroundInformation(SourceData source, BackgroundInformationData backgroundInformation)
        {
            // Removing an item that is not unacquired does nothing, and the Contains check below
            // keeps one entry per item, so a repeated call leaves the state unchanged.
            unacquiredBackgroundInformation[source].Remove(backgroundInformation);
            if(!unlockedBackgroundInformations[source].Contains(backgroundInformation))
            {
                unlockedBackgroundInformations[source].Add(backgroundInformation);
            } 
        }

        public IReadOnlyCollection<BackgroundInformationData> GetUnlockedBackgroundInformation(SourceData source)
        {
            // Returns the live list, so it grows as more background information is unlocked.
            return unlockedBackgroundInformations[source];
        }

        public void AddRelevantInformation(InformationData information)
        {
            // Checks unacquired first and ignored second, so the same call both acquires new
            // information and moves it back from ignored.
            if(unacquiredInformation[information.source].Contains(information))
            {
                unacquiredInformation[information.source].Remove(information);
            }
            else if(ignoredInformation.Contains(information))
            {
                ignoredInformation.Remove(information);
            }
            else
            {
                // Even after this warning, the information is still appended below.
                Debug.LogWarning("Adding information to relevant that does not exist in unacquiredInformation or ignoredInformation. This should not happen");
            }

            relevantInformation.Add(information);
            // Raised after the list is updated, so handlers already find the information in
            // RelevantInformation.
            onInformationGathered?.Invoke(information);
        }

        public void UnlockSource(SourceData source)
        {
            // A repeated unlock returns early without raising the event again.
            if(unlockedSources.Contains(source))
            {
                return;
            }
            unlockedSources.Add(source);
            onSourceUnlocked?.Invoke(source);
        }

        public void AddIgnoredInformation(InformationData information)
        {
            // Mirrors AddRelevantInformation: the item moves from unacquired or relevant into
            // ignored.
            if(unacquiredInformation[information.source].Contains(information))
            {
                unacquiredInformation[information.source].Remove(information);
            }
            else if(relevantInformation.Contains(information))
            {
                relevantInformation.Remove(information);
            }
            else
            {
                Debug.LogWarning("Adding information to ignored that does not exist in unacquiredInformation or relevantInformation. This should not happen");
            }

            ignoredInformation.Add(information);
            onInformationIgnored?.Invoke(information);
        }

        public IReadOnlyCollection<InformationData> GetUnacquiredInformationData(SourceData sourceData)
        {
            return unacquiredInformation[sourceData];
        }

        public IReadOnlyCollection<SourceData> GetAllSourcesIncludedInAnswer()
        {
            // Builds a new list on each call; a source with several relevant items appears once.
            return relevantInformation.Select(i => i.source).Distinct().ToList();
        }

        /// <summary>
        /// Checks both relevant and ignored information, so a source counts as collected even if
        /// all its items were ignored.
        /// </summary>
        public bool HasCollectedAnyInformationFromSource(SourceData sourceData)
        {
            if(relevantInformation.Any(i => i.source == sourceData))
            {
                return true;
            }

            if(ignoredInformation.Any(i => i.source == sourceData))
            {
                return true;
            }

            return false;
        }

        public IReadOnlyCollection<InformationData> GetIgnoredInformationData()
        {
            // Returns the live ignored list.
            return ignoredInformation;
        }

        public void SetOrder(InformationData informationData, int order)
        {
            //since we don't want duplicates
            relevantInformation.Remove(informationData);
            // Example: with relevant [A, B, C], SetOrder(A, 2) removes A to give [B, C] and then
            // inserts at 2 to give [B, C, A]. The index refers to the list after removal, so it
            // must not exceed that count, or Insert throws ArgumentOutOfRangeException.
            relevantInformation.Insert(order, informationData);
        }

        public int GetNumberOfProcessedInformation()
        {
            // Counts the items moved out of unacquired; an item moved between relevant and ignored
            // is still counted once.
            return relevantInformation.Count + ignoredInformation.Count;
        }
    }
}
