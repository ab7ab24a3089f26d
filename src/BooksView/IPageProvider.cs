using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace BooksView
{
    /// <summary>
    /// What the viewers ask of a book: its pages, built for the page size and font they set.
    /// </summary>
    public interface IPageProvider
    {
        BookInfo Book { get; }

        void SetPageSize(Size size);

        void SetFont(FontFamily fontFamily, double fontSize, Brush foreground);

        /// <summary>
        /// Gives null for a position outside the book.
        /// </summary>
        FrameworkElement GetPage(int chapterIndex, int pageIndex);

        /// <summary>
        /// The index of the chapter's last page, or -1 when it has none.
        /// </summary>
        int GetLastPage(int chapterIndex);

        FrameworkElement QueryLastPage(int chapterIndex, out int pageIndex);
    }
}
