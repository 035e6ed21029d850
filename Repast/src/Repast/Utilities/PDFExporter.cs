/*
 * Builds a PDF report of the scenario results with iTextSharp and hands its bytes to a
 * platform-specific save routine. ExportPDF is a coroutine that loads the header and footer
 * images, creates the shared fonts and opens a document over a memory stream. It then writes a
 * front page with the abstract, rank and score, pages listing each relevant information, and pages
 * describing each distinct source behind that information, yielding frames between items. The
 * static fonts and images are set at the start of ExportPDF and read by every page builder and by
 * the Header and Footer callbacks. ExportAllSourcesPDF skips generation and sends a prebuilt PDF
 * stored in Resources.
 */
using UnityEngine;
using System.Collections;
using String = System.String;
using System.IO;
using System;
using System.Diagnostics;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SeriousPDF;
using NativeShareNamespace;
using System.Collections.Generic;
using LocalizationSystem;
using Repast.Data;
using Repast.Enums;
using Font = iTextSharp.text.Font;
using Debug = UnityEngine.Debug;

namespace Repast.Utilities
{
    public static class PDFExporter
    {
        /// <summary>
        /// Set by CreateFonts from one Open Sans base font; they stay null until then.
        /// </summary>
        private static Font h1Font, h2Font, bodyFont, smallBodyFont;
        /// <summary>
        /// Reloaded on each ExportPDF call; questionMark is drawn in every header and repastLogo in
        /// every footer.
        /// </summary>
        private static iTextSharp.text.Image questionMark, repastLogo;

        public static IEnumerator ExportPDF()
        {
            questionMark = PdfUtilities.Texture2DToImage(Resources.Load<Texture2D>("PdfImages/QuestionMark"));
            repastLogo = PdfUtilities.Texture2DToImage(Resources.Load<Texture2D>("PdfImages/Logo"));
            // Must finish before any Paragraph is built, because every page builder reads the
            // static fonts.
            yield return CreateFonts();
            MemoryStream ms = new MemoryStream();
            Document document = new Document();
            // The iTextSharp order is left, right, top, bottom, so the larger top and bottom
            // margins leave room for the header and footer.
            document.SetMargins(50, 50, 120, 100);
            // GetInstance binds the writer to ms, and this must happen before Open for the content
            // to be written into the stream.
            HeaderFooterCreator headerFooter = new HeaderFooterCreator(PdfWriter.GetInstance(document, ms), Header, Footer, 30, 60);
            document.Open();

            yield return CreatePDF(document);
            
            yield return null;
            // Close finalizes the PDF into ms, so the bytes are read only afterwards; ToArray
            // still works on a MemoryStream that has been closed.
            document.Close();
            byte[] bytes = ms.ToArray();
            ms.Close();
            yield return null;
            // Android and iPhone save the file and then share it; every other platform except
            // WebGL, including the editor and desktop players, saves the file and then opens it.
            if(Application.platform == RuntimePlatform.WebGLPlayer)
            {
                DownloadPDF(bytes, "Output.pdf");
            }
            else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                SavePDFMobile(bytes, "Output.pdf");
            }
            else
            {
                SavePDFEditor(bytes, "Output.pdf");
            }
        }

        public static void ExportAllSourcesPDF()
        {
            string filename = "AllSourcesPDF.pdf";
            // The prebuilt PDF is stored as a binary TextAsset, and its bytes go unchanged through
            // the same platform branches as ExportPDF.
            TextAsset asset = Resources.Load<TextAsset>("PDFs/All_Source_Overview");
            if(asset == null)
            {
                Debug.LogError("PDF not found in resources");
                return;
            }
            byte[] bytes = asset.bytes;
            if(Application.platform == RuntimePlatform.WebGLPlayer)
            {
                DownloadPDF(bytes, filename);
            }
            else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                SavePDFMobile(bytes, filename);
            }
            else
            {
                SavePDFEditor(bytes, filename);
            }
        }

        private static IEnumerator CreateFonts()
        {
            BaseFont openSansBaseFont = null;
            // Waits one frame before loading the font.
            yield return null;
            // The font arrives through the callback, so openSansBaseFont is set only once the
            // CreateBaseFont enumerator has run.
            yield return PdfUtilities.CreateBaseFont(Path.Combine(Application.streamingAssetsPath, "OpenSans-Regular.ttf"), (result) => openSansBaseFont = result);
            // All four fonts share the one base font: 20 and 15 point bold for headings, 12 and 10
            // point for body text.
            h1Font = new Font(openSansBaseFont, 20f, Font.BOLD);
            h2Font = new Font(openSansBaseFont, 15f, Font.BOLD);
            bodyFont = new Font(openSansBaseFont, 12f, Font.NORMAL);
            smallBodyFont = new Font(openSansBaseFont, 10f, Font.NORMAL);
        }

        private static IEnumerator CreatePDF(Document document)
        {
            // Pages run in the order front page, answer pages, source pages, and each section
            // starts on a fresh page.
            CreateFrontPage(document);
            document.NewPage();
            yield return CreateAnswerPages(document);
            document.NewPage();
            yield return CreateSourcePages(document);
        }

        private static IEnumerator CreateSourcePages(Document document)
        {
            document.Add(new Paragraph(Localization.Instance.GetLocalizedString("SourcesTitle"), h1Font));

            // 200 / 20 gives a height of 10 units; the same divide-by-20 rule sets every spacer in
            // this class.
            PdfDiv bodySplitter = new PdfDiv
            {
                Height = 200.0f / 20.0f // 200 pixels
            };
            document.Add(bodySplitter);

            // Sources come from relevant information only, so a source whose items were all
            // ignored gets no entry; one frame passes after each source.
            foreach(var source in Repast.Controllers.ScenarioController.Instance.scenarioProgress.GetAllSourcesIncludedInAnswer())
            {
                AddSource(source, document);
                yield return null;
            }

            
        }

        /// <summary>
        /// Lays out one source as a row: a polaroid of the source picture with its type label
        /// underneath, beside a block holding the name, a credibility label and the description.
        /// </summary>
        private static void AddSource(SourceData source, Document document)
        {
            var layout = new HorizontalLayout(10f);

            var polaroidLayout = new VerticalLayout(-25f);
            var sourcePolaroid = CreateSourcePolaroid(source.sprite.texture);
            var sourceImage = PdfUtilities.Texture2DToImage(sourcePolaroid);
            // CreateSourcePolaroid allocates a new texture on every call, so it is destroyed once
            // converted; Object.Destroy takes effect at the end of the frame.
            UnityEngine.Object.Destroy(sourcePolaroid);
            var sourceType = new Paragraph(LocalizedEnums.Get(source.type), smallBodyFont){Alignment = Element.ALIGN_CENTER};
            polaroidLayout.AddElement(sourceImage);
            polaroidLayout.AddElement(sourceType);

            var bodyLayout = new VerticalLayout(5);

            var titleCredibilityLayout = new HorizontalLayout();
            string credibilityString = "";
            // Uses the source's own credibility value, not the estimate stored in
            // ScenarioProgress. Values 0 to 3 map to VeryLow through High, and every other value,
            // including negatives, maps to VeryHigh.
            if(source.credibility == 0)
            {
                credibilityString = Localization.Instance.GetLocalizedString("VeryLow");
            }
            else if(source.credibility == 1)
            {
                credibilityString = Localization.Instance.GetLocalizedString("Low");
            }
            else if(source.credibility == 2)
            {
                credibilityString = Localization.Instance.GetLocalizedString("Undecided");
            }
            else if(source.credibility == 3)
            {
                credibilityString = Localization.Instance.GetLocalizedString("High");
            }
            else
            {
                credibilityString = Localization.Instance.GetLocalizedString("VeryHigh");
            }
            var credibilityElement = new Paragraph(Localization.Instance.GetLocalizedString("Credibility") + ": " + credibilityString, bodyFont){Alignment = Element.ALIGN_RIGHT};
            titleCredibilityLayout.AddElement(new Paragraph(Localization.Instance.GetLocalizedString(source.name), h2Font), 0.75f);
            titleCredibilityLayout.AddElement(credibilityElement, 0.4f, Element.ALIGN_MIDDLE);

            // 300 / 20 gives 15 units of space above the title.
            var bodySplitter = new PdfDiv
            {
                Height = 300.0f / 20.0f // 300 pixels
            };
            bodyLayout.AddElement(bodySplitter);
            bodyLayout.AddElement(titleCredibilityLayout.GetIElement());
            bodyLayout.AddElement(new Paragraph(Localization.Instance.GetLocalizedString(source.description), bodyFont));

            layout.AddElement(polaroidLayout.GetIElement(), 1f);
            layout.AddElement(bodyLayout.GetIElement(), 5f);

            document.Add(layout.GetIElement());
        }

        private static void CreateFrontPage(Document document)
        {
            // The abstract is built from primaryInformation, not from RelevantInformation.
            var primaryInformation = Repast.Controllers.ScenarioController.Instance.scenarioProgress.primaryInformation;
            string scoreString = ScoreEvaluation.GetDWScoreString();
            string rankString = ScoreEvaluation.GetRankText();

            var evaluationKeyElement = new Paragraph(Localization.Instance.GetLocalizedString("YourEvaluationTitle"), bodyFont){Alignment = Element.ALIGN_CENTER};
            var rankElement = new Paragraph(rankString, h2Font){Alignment = Element.ALIGN_CENTER};
            var scoreElement = new Paragraph(scoreString, bodyFont){Alignment = Element.ALIGN_CENTER};

            // 1000 / 20 gives 50 units between the abstract and the evaluation block, while
            // afterSpacing gives 10 units.
            var titleSpacing = new PdfDiv
            {
                Height = 1000.0f / 20.0f // 1000 pixels
            };
            var afterSpacing = new PdfDiv
            {
                Height = 200.0f / 20.0f // 200 pixels
            };

            document.Add(new Paragraph(Localization.Instance.GetLocalizedString("Abstract"), h1Font));

            document.Add(afterSpacing);
            document.Add(new Paragraph(AbstractGeneration.GetAbstract(primaryInformation), bodyFont));
            document.Add(titleSpacing);

            document.Add(evaluationKeyElement);
            document.Add(rankElement);
            document.Add(afterSpacing);
            document.Add(scoreElement);
        }

        private static IEnumerator CreateAnswerPages(Document document)
        {
            document.Add(new Paragraph(Localization.Instance.GetLocalizedString("IncludedData"), h1Font));

            PdfDiv bodySplitter = new PdfDiv
            {
                Height = 200.0f / 20.0f // 200 pixels
            };
            document.Add(bodySplitter);

            // Rows follow the order of RelevantInformation, which SetOrder controls; one frame
            // passes after each row.
            foreach (var information in Repast.Controllers.ScenarioController.Instance.scenarioProgress.RelevantInformation)
            {
                // Each row is wrapped in its own div so that PaddingBottom puts 20 units below it.
                PdfDiv spacer = new PdfDiv();
                spacer.AddElement(AddInformation(information));
                spacer.PaddingBottom = 20f;
                document.Add(spacer);
                yield return null;
            }
        }

        /// <summary>
        /// Builds a row of the source type icon, then the information text followed by its
        /// localized source name, then the information type aligned right.
        /// </summary>
        private static IElement AddInformation(InformationData information)
        {
            iTextSharp.text.Image image = PdfUtilities.Texture2DToImage(information.source.GetTypeIcon().texture);
            var informationType = new Paragraph(LocalizedEnums.Get(information.informationType), bodyFont){Alignment = Element.ALIGN_RIGHT};
            var informationText = new Paragraph(Localization.Instance.GetLocalizedString(information.infoKey) + " (" + Localization.Instance.GetLocalizedString("Source") + ": " + Localization.Instance.GetLocalizedString(information.source.name) + ")", bodyFont);
            var row = new HorizontalLayout(10f);
            row.AddElement(image, 1f);
            row.AddElement(informationText, 8f);
            row.AddElement(informationType, 1.5f);
            return row.GetIElement();
        }

        private static void SavePDFEditor(byte[] bytes, string filename)
        {
            // Every export uses the same filename, so File.WriteAllBytes replaces the previous
            // file in persistentDataPath.
            string path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, bytes);
            // UseShellExecute lets the operating system open the file with its default PDF viewer.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        private static void SavePDFMobile(byte[] bytes, string filename)
        {
            string path = Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, bytes);
            // Hands the saved file to the native share sheet instead of opening it.
            new NativeShare().AddFile(path).Share();
        }

        private static void DownloadPDF(byte[] bytes, string filename)
        {
        }

        private static Texture2D CreateSourcePolaroid(Texture2D picture)
        {
            const int resizedWidth = 145;
            const int resizedHeight = 150;

            // The frame texture must be readable and at least 154 by 193 pixels, because the
            // picture fills a 145 by 150 block starting at (9, 43), counted from the bottom-left
            // corner as Unity textures are.
            Texture2D polaroid = Resources.Load<Texture2D>("PdfImages/polaroid");
            Texture2D newTexture = new Texture2D(polaroid.width, polaroid.height);
            
            // Copies the frame first so that the picture is drawn over it.
            newTexture.SetPixels(polaroid.GetPixels());
            newTexture.SetPixels(
                9,
                43,
                resizedWidth,
                resizedHeight,
                GetResized(picture, resizedWidth, resizedHeight)
            );

            return newTexture;
        }

        /// <summary>
        /// Nearest-neighbour scaling: each target pixel takes the source pixel at the same relative
        /// position, and both arrays are stored row by row from the bottom.
        /// </summary>
        private static Color[] GetResized(Texture2D texture, int newWidth, int newHeight)
        {
            Color[] pixels = texture.GetPixels();
            Color[] resizedPixels = new Color[newWidth * newHeight];

            for(int x = 0; x < newWidth; x++)
            {
                for(int y = 0; y < newHeight; y++)
                {
                    // Min clamps the rounded index when upscaling. For example, scaling a
                    // 50-pixel-wide picture to 145 gives x = 144 -> 144 / 145 * 50 = 49.66, which
                    // rounds to 50 and is clamped to 49.
                    int originalX = Math.Min(Mathf.RoundToInt((float)x / newWidth * texture.width), texture.width - 1);
                    int originalY = Math.Min(Mathf.RoundToInt((float)y / newHeight * texture.height), texture.height - 1);

                    // Row-major indexing: x plus y times the row width.
                    resizedPixels[x + y * newWidth] = pixels[originalX + originalY * texture.width];
                }
            }

            return resizedPixels;
        }

        /// <summary>
        /// Header callback given to HeaderFooterCreator: the question mark icon beside the scenario
        /// name and its research question.
        /// </summary>
        private static IElement Header(PdfWriter writer)
        {
            VerticalLayout layout = new VerticalLayout();
            layout.AddElement(new Paragraph(Localization.Instance.GetLocalizedString(Repast.Controllers.ScenarioController.Instance.SelectedScenario.name), h1Font));
            layout.AddElement(new Paragraph(Localization.Instance.GetLocalizedString(Repast.Controllers.ScenarioController.Instance.SelectedScenario.researchQuestion), bodyFont));
            HorizontalLayout headerLayout = new HorizontalLayout(-10f);
            headerLayout.AddElement(questionMark, 1);
            headerLayout.AddElement(layout.GetIElement(), 14);
            headerLayout.AddElement(null, 4);
            return headerLayout.GetIElement();
        }

        /// <summary>
        /// Footer callback: the logo inside a div 100 units wide.
        /// </summary>
        private static IElement Footer(PdfWriter writer)
        {
            PdfDiv footer = new PdfDiv
            {
                Width=100
            };
            footer.AddElement(repastLogo);

            return footer;
        }
    }
}
