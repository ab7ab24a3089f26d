using System.Collections.Generic;

namespace galriRo.EpubReader
{
    /// <summary>
    /// One entry of the table of contents, with the entries nested in it.
    /// </summary>
    public class NavPoint
    {
        public NavPoint()
        {
            // Children is never null, so callers can read Count at once.
            this.Children = new List<NavPoint>();
        }

        public string Title { get; set; }
        public ContentData ContentData { get; set; }
        public List<NavPoint> Children { get; private set; }
    }
}
