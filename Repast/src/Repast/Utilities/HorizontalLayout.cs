/*
 * Lays out iTextSharp elements side by side as a single-row, borderless table spanning the full
 * page width. Three parallel lists store each element with its relative width and vertical
 * alignment, so index i in each list describes the same cell.
 */
using System.Collections.Generic;
using UnityEngine;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Repast.Utilities
{
    public class HorizontalLayout
    {
        float spacing;

        List<IElement> elements = new List<IElement>();
        List<float> widths = new List<float>();
        List<int> verticalAlignments = new List<int>();

        public HorizontalLayout(float spacing = 0.0f)
        {
            this.spacing = spacing;
        }

        /// <summary>
        /// Widths are proportions, not units. For example, widths 1 and 3 give the two cells 25%
        /// and 75% of the table.
        /// </summary>
        public void AddElement(IElement element, float relativeWidth, int verticalAlignment = Element.ALIGN_TOP)
        {
            elements.Add(element);
            widths.Add(relativeWidth);
            verticalAlignments.Add(verticalAlignment);
        }


        public IElement GetIElement()
        {
            var table = new PdfPTable(widths.ToArray());
            table.WidthPercentage = 100;

            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i];
                var cell = new PdfPCell();
                cell.AddElement(element);
                cell.Border = PdfPCell.NO_BORDER;
                cell.Padding = 0.0f;
                // The gap is left padding on every cell after the first, so it takes space from
                // inside that cell's share of the width.
                if (i > 0)
                {
                    cell.PaddingLeft = spacing;
                }

                cell.VerticalAlignment = verticalAlignments[i];

                table.AddCell(cell);
            }

            return table;
        }
    }
}
