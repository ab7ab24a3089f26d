/*
 * Holds a font family, style and weight as one value, with constructors that default style and
 * weight to normal; two fonts are equal only when all three properties are equal.
 */
using System;
using Windows.UI.Text;
using Windows.UI.Xaml.Media;

namespace BooksView
{
    public class Font : IEquatable<Font>
    {
        public Font() : this("")
        {
        }

        public Font(string fontFamily) : this(fontFamily, FontStyle.Normal, FontWeights.Normal)
        {
        }

        public Font(string fontFamily, FontStyle fontStyle, FontWeight fontWeight)
        {
            this.FontFamily = new FontFamily(fontFamily);
            this.FontStyle = fontStyle;
            this.FontWeight = fontWeight;
        }

        public FontFamily FontFamily { get; protected set; }
        public FontStyle FontStyle { get; protected set; }
        public FontWeight FontWeight { get; protected set; }

        /// <summary>
        /// Reads that's properties directly, so a null argument throws a NullReferenceException.
        /// </summary>
        public bool Equals(Font that)
        {
            return this.FontFamily.Equals(that.FontFamily) && this.FontStyle.Equals(that.FontStyle) && this.FontWeight.Equals(that.FontWeight);
        }
    }
}
