/*
 * Holds one chapter's data for the book model: its title, first paragraph, paragraph count,
 * last-chapter flag and list of pages. The viewer sums the Pages_r counts of earlier chapters to
 * number pages.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;

using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Galsabex.Utils.CSSParser;
using Windows.Data.Xml.Dom;


using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Text.Core;


using System.Runtime.InteropServices.WindowsRuntime;

using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Shapes;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Foundation;

namespace BooksView
{
    public class ChapterInfo
    {
        string _title;
        int _firstParagraph;
        int _paragraphCount;
        bool _isLastChapter;
        List<PageInfo> _pages;
        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller assigns null.
        /// </summary>
        public List<PageInfo> Pages_r
        {
            get { return _pages; }
            set
            {
                _pages = value;
            }
        }
        public ChapterInfo()
        {
            _pages = new List<PageInfo>();
        }
        /// <summary>
        /// The title serves as the text form and is null until Title is set.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        public String Title
        {
            set
            {
                this._title = value;
            }
            get
            {
                return this._title;
            }

        }
        /// <summary>
        /// These are plain stored values with no range checks.
        /// </summary>
        public int FirstParagraph
        {
            set
            {
                this._firstParagraph = value;
            }
            get
            {
                return this._firstParagraph;
            }

        }
        public int ParagraphCount
        {
            set
            {
                this._paragraphCount = value;
            }
            get
            {
                return this._paragraphCount;
            }

        }
        public bool IsLastChapter
        {
            set
            {
                this._isLastChapter = value;
            }
            get
            {
                return this._isLastChapter;
            }

        }

    }
}
