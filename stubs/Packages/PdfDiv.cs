// Stand-in for iText's PdfDiv (iTextSharp.text.pdf), written for this port: iTextSharp.LGPLv2.Core
// has none. It is a one-column borderless table whose single cell holds the added elements, so
// Document.Add and PdfPCell.AddElement take it as they take any PdfPTable.
using iTextSharp.text;

namespace iTextSharp.text.pdf
{
    public class PdfDiv : PdfPTable
    {
        private readonly PdfPCell cell;
        private float? height;
        private float? width;

        public PdfDiv() : base(1)
        {
            WidthPercentage = 100;
            AddCell(new PdfPCell { Border = Rectangle.NO_BORDER, Padding = 0f });
            cell = Rows[0].GetCells()[0]; // the table keeps its own copy of the cell
        }

        // A fixed height in points.
        public float? Height { get => height; set { height = value; if (value.HasValue) cell.FixedHeight = value.Value; } }

        // The width as a percentage of the available width.
        public float? Width { get => width; set { width = value; WidthPercentage = value ?? 100; } }

        public float PaddingBottom { get => cell.PaddingBottom; set => cell.PaddingBottom = value; }

        public void AddElement(IElement element) { cell.AddElement(element); }
    }
}
