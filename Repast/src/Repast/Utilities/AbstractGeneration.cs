/*
 * Builds a localized abstract from a list of information, with one paragraph per item and
 * paragraphs joined by blank lines. Each paragraph fills a format string, picked at random from
 * localization keys for the item's source type, with the localized source name and the information
 * text. The random generator is seeded from the items' keys, so the seed depends on which keys are
 * present and not on their order. Each item still takes the next draw in list order.
 */
using LocalizationSystem;
using System.Collections.Generic;
using Repast.Data;

namespace Repast.Utilities
{
    public static class AbstractGeneration
    {
        /// <summary>
        /// Entries are localization keys, not text; GetRandomPrototypeFromArray localizes the
        /// chosen one, which is then used as a format string with {0} for the source name and {1}
        /// for the information text.
        /// </summary>
        private static readonly string[] interviewPrototypes = new string[]{ "interviewPrototype1" };
        private static readonly string[] opinionPrototypes = new string[]{ "opinionPrototype1" };
        private static readonly string[] bookPrototypes = new string[]{ "bookPrototype1", "bookPrototype2" };
        private static readonly string[] articlePrototypes = new string[]{ "articlePrototype1", "articlePrototype2" };
        private static readonly string[] websitePrototypes = new string[]{ "websitePrototype1" };
        private static readonly string[] imagePrototypes = new string[]{ "imagePrototype1" };
        private static readonly string[] itemPrototypes = new string[]{ "itemPrototype1" };
        private static readonly string[] reportPrototypes = new string[]{ "reportPrototype1" };

        public static string GetAbstract(IList<InformationData> datas)
        {
            // One generator is shared by all paragraphs, so the choice made for each item also
            // depends on the items before it.
            var random = new System.Random(GetSeed(datas));
            // An empty list returns an empty string.
            string res = "";
            for(int i = 0; i < datas.Count; i++)
            {
                res += GetAbstractParagraph(datas[i], random);
                // The separator is added only between paragraphs, so the result has no trailing
                // blank line.
                if(i < datas.Count - 1)
                {
                    res += "\n\n";
                }
            }
            return res;
        }

        private static int GetSeed(IList<InformationData> datas)
        {
            int seed = 0;
            foreach(var d in datas)
            {
                // Sums the hash codes of the keys; integer overflow wraps in the default unchecked
                // context.
                seed += d.infoKey.GetHashCode();
            }
            return seed;
        }

        private static string GetAbstractParagraph(InformationData data, System.Random random)
        {
            // A localized prototype that uses a placeholder above {1} makes string.Format throw a
            // FormatException.
            return string.Format(GetRandomPrototype(data, random), Localization.Instance.GetLocalizedString(data.source.name), Localization.Instance.GetLocalizedString(data.infoKey));
        }

        private static string GetRandomPrototype(InformationData data, System.Random random)
        {
            switch(data.source.type)
            {
                case Enums.SourceType.Interview:
                    return GetRandomPrototypeFromArray(interviewPrototypes, random);
                case Enums.SourceType.Opinion:
                    return GetRandomPrototypeFromArray(opinionPrototypes, random);
                case Enums.SourceType.Book:
                    return GetRandomPrototypeFromArray(bookPrototypes, random);
                case Enums.SourceType.Article:
                    return GetRandomPrototypeFromArray(articlePrototypes, random);
                case Enums.SourceType.Website:
                    return GetRandomPrototypeFromArray(websitePrototypes, random);
                case Enums.SourceType.Image:
                    return GetRandomPrototypeFromArray(imagePrototypes, random);
                case Enums.SourceType.Item:
                    return GetRandomPrototypeFromArray(itemPrototypes, random);
                case Enums.SourceType.Report:
                    return GetRandomPrototypeFromArray(reportPrototypes, random);
                // The fallback for unlisted types is not localized and gives, for example, "info
                // text (source name)".
                default:
                    return "{1} ({0})";
            }
        }

        private static string GetRandomPrototypeFromArray (string[] array, System.Random random)
        {
            // The upper bound of Next is exclusive, so with the two book prototypes the index is 0
            // or 1.
            return Localization.Instance.GetLocalizedString(array[random.Next(0, array.Length)]);
        }
    }
}
