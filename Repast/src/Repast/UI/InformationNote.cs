/*
 * Fills one note tile from an InformationData. The body text is localized through the data's key,
 * the type label comes from the localized enum name, and the source's sprite and type icon are set
 * on the images. The data is kept in the Information property, which ScrollViewCollectedInfo reads
 * back from a tile to learn which data the tile holds.
 */
using LocalizationSystem;
using Repast.Data;
using Repast.Enums;
using ThisOtherThing.UI.Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Repast.UI
{
    public class InformationNote : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textBody;
        [SerializeField] private TextMeshProUGUI textType;
        [SerializeField] private Ellipse sourceImage;
        [SerializeField] private Ellipse sourceImageBorder;
        [SerializeField] private Image sourceTypeIconImage;

        /// <summary>
        /// Set only by Setup, so it stays null until Setup has run.
        /// </summary>
        public InformationData Information { get; private set; }

        /// <summary>
        /// Must run before the note is shown. The source must not be null, since it is read
        /// without checks.
        /// </summary>
        public void Setup(InformationData information)
        {
            this.Information = information;

            this.textBody.text = Localization.Instance.GetLocalizedString(information.infoKey);
            this.textType.text = LocalizedEnums.Get(information.informationType);

            this.sourceImage.Sprite = information.source.sprite;
            this.sourceTypeIconImage.sprite = information.source.GetTypeIcon();
        }
    }
}
