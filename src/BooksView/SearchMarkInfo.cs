namespace BooksView
{
    /// <summary>
    /// What ShowSearchItem highlights on the shown pages.
    /// </summary>
    public class SearchMarkInfo
    {
        public SearchMarkInfo()
        {
            // An empty string, never null, highlights nothing.
            this.Words = "";
        }

        public string Words { get; set; }
    }
}
