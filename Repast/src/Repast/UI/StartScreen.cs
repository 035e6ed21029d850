/*
 * Shows the app version and starts play by swapping to the scenario selection screen. It also maps
 * the language dropdown's visible option text to a language key for Localization. Start applies
 * the dropdown's first option at once, so a language is set before the player chooses one.
 */
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using Repast.Tutorial;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    public class StartScreen : ScreenBase
    {
        [SerializeField] Button playButton;

        [SerializeField] TextMeshProUGUI versionNo;

        [SerializeField] TMP_Dropdown languageSelection;
        void Start()
        {
            playButton.onClick.AddListener(ClickedPlayButton);

            versionNo.text = "v. " + Application.version;

            languageSelection.onValueChanged.AddListener(LanguageChanged);
            // Applies option 0 directly, because adding the listener alone does not fire until the
            // player changes the selection.
            LanguageChanged(0); 
        }

        private void LanguageChanged(int index)
        {
            // Matching is done on the displayed label, so an option whose label is not listed here
            // goes to the default branch.
            switch (languageSelection.options[index].text)
            {
                case "English":
                    Localization.Instance.SetLanguage("english");
                    break;
                case "Norsk":
                    Localization.Instance.SetLanguage("norsk");
                    break;
                case "Ελληνικά":
                    Localization.Instance.SetLanguage("greek");
                    break;
                case "Español":
                    Localization.Instance.SetLanguage("spanish");
                    break;
                case "Bosansko-Srpsko-Hrvatski (BSC)":
                    Localization.Instance.SetLanguage("bosansko-srpsko-hrvatski_bsc");
                    break;
                case "Shqip":
                    Localization.Instance.SetLanguage("shqip");
                    break;
                case "Srpski":
                    Localization.Instance.SetLanguage("srpski");
                    break;
                case "Deutsch":
                    Localization.Instance.SetLanguage("german");
                    break;
                case "Polski":
                    Localization.Instance.SetLanguage("polski");
                    break;
                default:
                    // Any unlisted label falls back to the same key as "Norsk".
                    Localization.Instance.SetLanguage("norsk");
                    break;
            }
        }

        private void Update()
        {
            // Pressing A starts the tutorial built by GetTutorial, which holds one hint on the
            // play button.
            if (Input.GetKeyDown(KeyCode.A))
            {
                TutorialSystem.Instance.StartTutorial(GetTutorial());
            }
        }

        void ClickedPlayButton()
        {
            Hide();
            ScreenController.Instance.ShowScreen<ScenarioSelectionScreen>();
        }

        public override Queue<Hint> GetTutorial()
        {
            // Hints are queued, so the order they are enqueued in is the order TutorialSystem
            // receives them.
            Queue<Hint> queue = new Queue<Hint>();
            queue.Enqueue(new Hint(playButton.transform, "TEST"));

            return queue;
        }
    }
}
