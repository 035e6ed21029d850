/*
 * Turns enum values into display text. It looks up a localization key made of a fixed prefix and
 * the value's name, such as Tag_ followed by the ScenarioTag name.
 */
using LocalizationSystem;
using UnityEngine;

namespace Repast.Enums
{
    public static class LocalizedEnums
    {
        public static string Get(ScenarioTag tag)
        {
            return Localization.Instance.GetLocalizedString("Tag_" + tag);
        }

        public static string Get(SourceType sourceType)
        {
            return Localization.Instance.GetLocalizedString("SourceType_" + sourceType);
        }

        public static string Get(InformationType informationType)
        {
            return Localization.Instance.GetLocalizedString("InformationType_" + informationType);
        }
    }
}
