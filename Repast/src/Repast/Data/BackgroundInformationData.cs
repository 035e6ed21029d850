/*
 * Serializable background entry made of a localization key, an open-from-start flag and a
 * credibility range from 0 to 4.
 */
using System;

namespace Repast.Data
{
    [Serializable]
    public class BackgroundInformationData
    {
        public bool openFromStart;
        [RangedFloat(0f, 4f)] public RangedFloat credibilityIndicator = new RangedFloat(0f, 4f);

        [LocalizedString] public string infoKey;
    }
}
