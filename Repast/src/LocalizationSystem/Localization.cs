using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using UnityEngine;

namespace LocalizationSystem
{
    /// <summary>
    /// This class is responsible for loading localized strings from an XML file, 
    /// and providing them to the game. It is shared as a single instance 
    /// through the Instance property.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// The single instance of the Localization class.
        /// </summary>
        private static Localization instance;

        /// <summary>
        /// A getter for the single instance of the Localization class, 
        /// which will create it if it does not already exist.
        /// </summary>
        public static Localization Instance
        {
            get
            {
                // Created on first access, which also loads and parses the resource.
                if (instance == null)
                {
                    instance = new Localization();
                }

                return instance;
            }
        }

        /// <summary>
        /// A dictionary of localized strings, 
        /// where the first level of keys are language codes, 
        /// and the second level of keys are string ID.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> localizedStrings;

        /// <summary>
        /// The current language of the game.
        /// </summary>
        private string currentLanguage;
        
        /// <summary>
        /// A delegate that is called when the language is changed. 
        /// </summary>
        public Action OnLanguageChanged { get; set; }
        
        /// <summary>
        /// The constructor for the Localization class, 
        /// which loads the localized strings from an XML file.
        /// </summary>
        public Localization()
        {
            Parse();
        }

        /// <summary>
        /// Gets the localized string for the given key, 
        /// using the current language of the game.
        /// </summary>
        /// <param name="key">The key of the localized string.</param> 
        /// <returns>The localized string for the given key.</returns>
        /// <exception cref="Exception">Thrown if the given key does not exist.</exception>
        public string GetLocalizedString(string key)
        {
            return GetLocalizedString(key, currentLanguage);
        }

        /// <summary>
        /// Gets the localized string for the given key and language.
        /// </summary>
        /// <param name="key">The key of the localized string.</param>
        /// <param name="language">The language of the localized string.</param>
        /// <returns>The localized string for the given key and language.</returns> 
        /// <exception cref="Exception">
        /// Thrown if the given key does not exist for the given language.
        /// </exception>
        public string GetLocalizedString(string key, string language)
        {
            // Before any language is found, currentLanguage is null and ContainsKey throws
            // ArgumentNullException.
            if (!localizedStrings.ContainsKey(language))
            {
                throw new Exception("Language " + language + " not found");
            }

            if (!localizedStrings[language].ContainsKey(key))
            {
                throw new Exception("Key " + key + " not found for language " + language);
            }

            return localizedStrings[language][key];
        }

        /// <summary>
        /// Sets the current language of the game, 
        /// and calls the OnLanguageChanged delegate if the language has changed.
        /// </summary>
        /// <param name="language">The language to set.</param>
        /// <returns>void</returns>
        public void SetLanguage(string language)
        {
            // Stored lower-cased and later matched against element names exactly, case included; a
            // null language throws here.
            if (currentLanguage != language.ToLower())
            {
                currentLanguage = language.ToLower();
                // Invoked only after the field is updated, so listeners read the new language.
                OnLanguageChanged?.Invoke();
            }
        }

        /// <summary>
        /// Gets the current language of the game.
        /// </summary> 
        /// <returns>The current language of the game.</returns>
        public string GetLanguage()
        {
            return currentLanguage;
        }

        /// <summary>
        /// Parses the localized strings from the XML file.
        /// </summary> 
        /// <returns>void</returns>
        private void Parse()
        {
            // Resources.Load returns null when no "Localization" asset exists, and reading text
            // then throws.
            var xmlText = Resources.Load<TextAsset>("Localization").text;
            localizedStrings = new Dictionary<string, Dictionary<string, string>>();
            var settings = new XmlReaderSettings();
            XmlReader reader = XmlReader.Create(new StringReader(xmlText), settings);
            XmlDocument xmlDocument = new XmlDocument { PreserveWhitespace = false };
            xmlDocument.Load(reader);
            // Each child is cast to XmlElement, so a comment or text node at any level throws
            // InvalidCastException; dropping whitespace keeps indentation from breaking the casts.
            foreach (XmlElement item in xmlDocument.DocumentElement)
            {
                foreach (XmlElement stringItem in item)
                {
                    var key = stringItem.LocalName;
                    foreach (XmlElement languageElement in stringItem)
                    {
                        var language = languageElement.LocalName;
                        // InnerXml keeps entities encoded, so decoding runs last and a decoded
                        // character is never read as an escape.
                        var text = DecodeHtml(FixInnerXml(languageElement.InnerXml));
                        if (!localizedStrings.ContainsKey(language))
                        {
                            localizedStrings.Add(language, new Dictionary<string, string>());
                        }

                        // Add throws ArgumentException when the same id appears twice for one
                        // language.
                        localizedStrings[language].Add(key, text);

                        // The first language met in file order becomes the active one until
                        // SetLanguage is called.
                        if (string.IsNullOrEmpty(currentLanguage))
                        {
                            currentLanguage = language;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Fixes the inner XML of the given string, 
        /// by trimming it and removing newlines and whitespace.
        /// </summary>
        /// <param name="input">The string to fix.</param>
        /// <returns>The fixed string.</returns> 
        private string FixInnerXml(string input)
        {
            var newInput = input.Trim(Environment.NewLine.ToCharArray());
            // Turns escape sequences such as \n into real characters; a backslash followed by an
            // unknown escape throws ArgumentException.
            newInput = Regex.Unescape(newInput);
            var newOutput = "";

            // Trims every line and rejoins with "\n", so "  Hello\n   World  " becomes
            // "Hello\nWorld".
            foreach (var line in newInput.Split(Environment.NewLine.ToCharArray()))
            {
                newOutput += line.Trim() + "\n";
            }

            return newOutput.Trim();
        }

        /// <summary>
        /// Decodes the HTML in the given string.
        /// </summary>
        /// <param name="input">The string to decode.</param>
        /// <returns>The decoded string.</returns>
        private string DecodeHtml(string input)
        {
            return HttpUtility.HtmlDecode(input);
        }
    }
}
