/*
 * Stacks iTextSharp elements vertically as a one-column, borderless table spanning the full page
 * width, with one row per element in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Repast.Utilities
{
    public class VerticalLayout
    {
        float spacing;

        List<IElement> elements = new List<IElement>();

        public VerticalLayout(float spacing = 0.0f)
        {
            this.spacing = spacing;
        }

        public void AddElement(IElement element)
        {
            elements.Add(element);
        }
        
        public IElement GetIElement()
        {
            var table = new PdfPTable(1);
            table.WidthPercentage = 100;

            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i];
                var cell = new PdfPCell();
                cell.AddElement(element);
                cell.Border = PdfPCell.NO_BORDER;
                cell.Padding = 0.0f;

                // The spacing is top padding on every row after the first, so with a spacing of 6
                // each pair of neighbouring elements is 6 points apart.
                if (i > 0)
                {
                    cell.PaddingTop = spacing;
                }

                table.AddCell(cell);
            }

            return table;
        }
    }
}
