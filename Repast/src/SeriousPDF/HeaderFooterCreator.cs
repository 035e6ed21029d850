using System;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace SeriousPDF
{
    /// <summary>
    /// Registers itself as the writer's page event and draws a new header and footer element on
    /// every page: the header from headerOffset below the page's top edge down to the top margin,
    /// the footer from footerOffset above the page's bottom edge down to that edge.
    /// </summary>
    public class HeaderFooterCreator : PdfPageEventHelper
    {
        private readonly Func<PdfWriter, IElement> header;
        private readonly Func<PdfWriter, IElement> footer;
        private readonly float headerOffset;
        private readonly float footerOffset;

        public HeaderFooterCreator(PdfWriter writer, Func<PdfWriter, IElement> header, Func<PdfWriter, IElement> footer, float headerOffset, float footerOffset)
        {
            this.header = header;
            this.footer = footer;
            this.headerOffset = headerOffset;
            this.footerOffset = footerOffset;
            writer.PageEvent = this;
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            Rectangle page = document.PageSize;
            Draw(writer, header(writer), document.LeftMargin, page.Top - document.TopMargin, page.Right - document.RightMargin, page.Top - headerOffset);
            Draw(writer, footer(writer), document.LeftMargin, page.Bottom, page.Right - document.RightMargin, page.Bottom + footerOffset);
        }

        private static void Draw(PdfWriter writer, IElement element, float left, float bottom, float right, float top)
        {
            var column = new ColumnText(writer.DirectContent);
            column.SetSimpleColumn(left, bottom, right, top);
            column.AddElement(element);
            column.Go();
        }
    }
}
