/*
 * Identifies a position in a book by chapter, page and ID, with a page number, fragment and title
 * carried along. Equality and hashing use only ChaptersIndex, PageIndex and ID, so two marks that
 * differ only in Page, Fragment or Title count as the same mark in sets and dictionaries.
 */
using System;

namespace BooksView
{
    public class MarkInfo: IEquatable<MarkInfo>
    {
        public MarkInfo()
        {
            ChaptersIndex = 0;
            PageIndex = 0;
            Page = 0;
            Fragment = "";
            Title = "";
            ID = "";
        }

        public int ChaptersIndex { get; set; }
        public int PageIndex { get; set; }
        public int Page { get; set; }
        public string Fragment { get; set; }
        public string Title { get; set; }
        public string ID { get; set; }

        public bool Equals(MarkInfo other)
        {
            return this.ChaptersIndex == other.ChaptersIndex && this.PageIndex == other.PageIndex && this.ID == other.ID;
        }

        public override bool Equals(object obj)
        {
            // The type test makes null or any non-MarkInfo object compare unequal instead of
            // throwing.
            return obj is MarkInfo && this.Equals((MarkInfo)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.ChaptersIndex, this.PageIndex, this.ID);
        }
    }
}
