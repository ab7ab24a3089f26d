using System;

namespace BooksView
{
    /// <summary>
    /// How a run of text is shown. textAlignment holds one of PageProvider's Align codes, and a
    /// hyperLink other than the empty string makes the run a link to that address.
    /// </summary>
    public class StyleInfo : ICloneable
    {
        public StyleInfo()
        {
            this.hyperLink = string.Empty;
        }

        public int textAlignment { get; set; }
        public bool BoldStyle { get; set; }
        public bool ItalicStyle { get; set; }
        /// <summary>
        /// The run continues the paragraph before it instead of starting its own.
        /// </summary>
        public bool addLastParagraph { get; set; }
        public bool lineBreak { get; set; }
        public string hyperLink { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
