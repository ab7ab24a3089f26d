/*
 * Holds per-page state as settable properties: paragraph and character indexes, a running
 * character count, pagination and last-page flags, and a paragraph list that starts empty rather
 * than null.
 */
using System.Collections.Generic;

namespace BooksView
{
    public class PageInfo
    {
        public PageInfo()
        {
            this.Paragraphs = new List<ParagraphInfo>();
        }

        public int ParagraphIndex { get; set; }
        public int CharacterIndex { get; set; }
        public bool IsLastPageInChapter { get; set; }
        public bool IsPaginated { get; set; }
        public int AccumulatedCharacterCount { get; set; }

        public List<ParagraphInfo> Paragraphs { get; set; }
    }
}
