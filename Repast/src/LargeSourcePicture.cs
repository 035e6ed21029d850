/*
 * Fills a large source view from a SourceData: its sprite, then a text block made of the localized
 * description followed by each background note that scenario progress reports as unlocked for that
 * source, then a localized label for the estimated credibility. The flip button is wired to the
 * FlipObject only when canFlip is set; otherwise it is hidden.
 */
using LocalizationSystem;
using Repast.Controllers;
using Repast.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LargeSourcePicture : MonoBehaviour
{
    [SerializeField] private bool canFlip;
    
    [SerializeField] private Button flipButton;
    [SerializeField] private FlipObject flipObject;

    [SerializeField] private Image image;
    [SerializeField] private TextMeshProUGUI backgroundInfo;
    [SerializeField] private TextMeshProUGUI credibility;

    private void Start()
    {
        if (canFlip)
            flipButton.onClick.AddListener(Flip);
        else
            flipButton.gameObject.SetActive(false);
    }

    private void Flip()
    {
        flipObject.Flip();
    }
    
    /// <summary>
    /// Set can be called again for another source. Each call rebuilds the background text from
    /// scratch, but the credibility text keeps its old value when the new source has no estimate.
    /// </summary>
    public void Set(SourceData sourceData)
    {
        image.sprite = sourceData.sprite;
        
        SetBackgroundInformationText(sourceData);
        SetCredibilityText(sourceData);
    }

    private void SetBackgroundInformationText(SourceData sourceData)
    {
        string backgroundInformationText = LocalizationSystem.Localization.Instance.GetLocalizedString(sourceData.description);
        IReadOnlyCollection<BackgroundInformationData> unlockedBackgroundInformation = ScenarioController.Instance.scenarioProgress.GetUnlockedBackgroundInformation(sourceData);
        // A blank line (two newlines) separates each unlocked note; with none unlocked the text is
        // just the description.
        foreach (BackgroundInformationData backgroundInformationData in unlockedBackgroundInformation)
        {
            backgroundInformationText += System.Environment.NewLine;
            backgroundInformationText += System.Environment.NewLine;
            backgroundInformationText += LocalizationSystem.Localization.Instance.GetLocalizedString(backgroundInformationData.infoKey);
        }
        backgroundInfo.text = backgroundInformationText;
    }

    private void SetCredibilityText(SourceData sourceData)
    {
        if (!ScenarioController.Instance.scenarioProgress.EstimatedCredibility.ContainsKey(sourceData))
            return;
        
        string credibilityString = "";
        float credibilityValue = ScenarioController.Instance.scenarioProgress.EstimatedCredibility[sourceData];
        // Maps an estimate that is a whole number from 0 to 4 onto a localization key; for
        // example, 3 gives "High". Equals is exact, so a value such as 2.5 matches no branch.
        if (0f.Equals(credibilityValue))
            credibilityString = "VeryLow";
        else if (1f.Equals(credibilityValue))
            credibilityString = "Low";
        else if (2f.Equals(credibilityValue))
            credibilityString = "Undecided";
        else if (3f.Equals(credibilityValue))
            credibilityString = "High";
        else if (4f.Equals(credibilityValue))
            credibilityString = "VeryHigh";
        
        credibility.text = LocalizationSystem.Localization.Instance.GetLocalizedString(credibilityString);
    }
}
