/*
 * Holds a book's identity, title, author, reading position as chapter and page indexes, and
 * observable chapter and mark lists whose additions and removals bound views can follow.
 */
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media;
using System.ComponentModel;
using Windows.UI;

namespace BooksView
{
    public class BookInfo
    {
        public BookInfo()
        {
            // Both lists are created here so a new instance starts with empty collections rather
            // than null, though the public setters can still replace them.
            Chapters = new ObservableCollection<ChapterInfo>();
            Marks = new ObservableCollection<MarkInfo>();
            land_orientation = -1;
        }
        public string ID { get; set; }
        public string TitleBook { get; set; }
        public string AuthorBook { get; set; }
        public int CurrentChapterIndex { get; set; }
        public int CurrentPageIndex { get; set; }
        public int land_orientation { get; set; }
        public ObservableCollection<ChapterInfo> Chapters { get; set; }
        public ObservableCollection<MarkInfo> Marks { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
