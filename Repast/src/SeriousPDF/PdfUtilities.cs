using System;
using System.Collections;
using System.IO;
using iTextSharp.text.pdf;
using UnityEngine;
using Image = iTextSharp.text.Image;

namespace SeriousPDF
{
    public static class PdfUtilities
    {
        /// <summary>
        /// The texture is passed through PNG, so it must be readable.
        /// </summary>
        public static Image Texture2DToImage(Texture2D texture)
        {
            return Image.GetInstance(texture.EncodeToPNG());
        }

        /// <summary>
        /// Reads the font file and hands the callback a base font that is embedded in the PDF, with
        /// Unicode (Identity-H) encoding so every character of the font can be written.
        /// </summary>
        public static IEnumerator CreateBaseFont(string path, Action<BaseFont> callback)
        {
            byte[] bytes = File.ReadAllBytes(path);
            callback(BaseFont.CreateFont(path, BaseFont.IDENTITY_H, BaseFont.EMBEDDED, true, bytes, null));
            yield break;
        }
    }
}
