namespace BooksView
{
    /// <summary>
    /// One run of a page: text in a style, or a picture when ImagePath is set. A cover picture
    /// fills the whole page.
    /// </summary>
    public class ParagraphInfo
    {
        public StyleInfo Style { get; set; }
        public string Text { get; set; }
        public string ImagePath { get; set; }
        public bool CoverPage { get; set; }
    }
}
