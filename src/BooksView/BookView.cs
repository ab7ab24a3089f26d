using System;
using Windows.UI.Xaml.Media;

namespace BooksView
{
    /// <summary>
    /// The surface that both viewers share, so that an app can hold either one.
    /// </summary>
    public interface BookView
    {
        IPageProvider PageProvider { get; set; }
        PageTransition PageTransition { get; set; }
        int ChapterIndex { get; }
        int PageIndex { get; }
        bool disableTouch { get; set; }
        SearchMarkInfo m { get; set; }

        event EventHandler PageChanged;

        bool JumpToPage(int chapterIndex, int pageIndex);
        void ShowSearchItem();
        void initColor(SolidColorBrush back, SolidColorBrush foreg);
        void initFont(string fontFamily, double fontsize);
        void initPageProvider();
        void clearScreen();
    }
}
