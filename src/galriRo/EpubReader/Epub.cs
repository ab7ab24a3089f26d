/*
 * Reads a whole EPUB archive up front, in the constructor. container.xml gives the OPF path, and
 * the OPF's folder becomes the accessor's DirectoryPreface so that manifest hrefs resolve. Every
 * manifest file is loaded once into a ContentData kept by its id. Spine itemrefs then copy their
 * files into Content in reading order, the rest of the manifest goes to ExtendedData in manifest
 * order, and CSS items are set aside for GetCss. When the spine names an NCX, its navMap is walked
 * recursively, and each entry's src, cut at its fragment and normalized against the NCX's folder,
 * is matched to a loaded file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace galriRo.EpubReader
{
    /// <summary>
    /// Reads an EPUB package: its metadata, the spine's files in reading order, the other files of
    /// the manifest and the table of contents from the NCX.
    /// </summary>
    public class Epub
    {
        /// <summary>
        /// Opens files from the zip. Its DirectoryPreface is set to the OPF's folder before any
        /// manifest file is read.
        /// </summary>
        IPackageAccessor package;
        /// <summary>
        /// ContentData of the manifest's text/css items, in manifest order. GetCss joins them.
        /// </summary>
        List<ContentData> cssItems = new List<ContentData>();

        /// <summary>
        /// Any missing container.xml, OPF, rootfile, spine or navMap makes this constructor throw,
        /// because LoadXml and First have no fallback.
        /// </summary>
        public Epub(Stream stream)
        {
            this.package = new ZipPackageAccessor(stream);
            this.Title = new List<string>();
            this.Creator = new List<string>();
            this.Content = new OrderedDictionary<string, ContentData>();
            this.ExtendedData = new OrderedDictionary<string, ContentData>();
            this.TOC = new List<NavPoint>();

            // META-INF/container.xml names the OPF; manifest hrefs are relative to the OPF's folder.
            XDocument container = LoadXml("META-INF/container.xml");
            // Only the first rootfile is used. With none, First throws InvalidOperationException.
            string opfPath = container.Descendants().First(e => e.Name.LocalName == "rootfile").Attribute("full-path").Value;
            // For example, "OEBPS/content.opf" gives "OEBPS/", so a later ReadBytes("cover.xhtml")
            // can find "OEBPS/cover.xhtml".
            this.package.DirectoryPreface = Folder(opfPath);

            XDocument opf = LoadXml(opfPath);
            XNamespace dc = "http://purl.org/dc/elements/1.1/";
            // Every dc:title and dc:creator is kept, in document order, so a book may have several
            // of each.
            this.Title.AddRange(opf.Descendants(dc + "title").Select(e => e.Value));
            this.Creator.AddRange(opf.Descendants(dc + "creator").Select(e => e.Value));

            // Every manifest item is read once, in manifest order, and kept by its id.
            var items = new Dictionary<string, KeyValuePair<string, ContentData>>();
            var manifestOrder = new List<string>();
            // Elements are matched by local name only, so the OPF's namespace or prefix doesn't
            // matter.
            foreach (XElement item in opf.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                string id = (string)item.Attribute("id");
                string href = (string)item.Attribute("href");
                // A missing media-type becomes empty, so IsText is false and the file is stored as
                // base64.
                string mediaType = (string)item.Attribute("media-type") ?? string.Empty;
                // The href is unescaped only for the lookup: "a%20b.xhtml" is read as "a b.xhtml",
                // while the keys keep the escaped href.
                byte[] data = ReadBytes(Uri.UnescapeDataString(href));
                // A manifest item with no file in the package is skipped entirely, so it appears
                // in neither Content, ExtendedData nor the TOC lookup.
                if (data == null)
                {
                    continue;
                }

                var content = new ContentData(data, IsText(mediaType));
                // A repeated id keeps the later file, and manifestOrder then lists that id twice.
                items[id] = new KeyValuePair<string, ContentData>(href, content);
                manifestOrder.Add(id);
                // This is an exact comparison, so a media type with parameters is not collected as
                // CSS.
                if (mediaType == "text/css")
                {
                    this.cssItems.Add(content);
                }
            }

            XElement spine = opf.Descendants().First(e => e.Name.LocalName == "spine");
            foreach (XElement itemref in spine.Elements().Where(e => e.Name.LocalName == "itemref"))
            {
                KeyValuePair<string, ContentData> item;
                // An idref that names an unknown or skipped item is ignored.
                if (items.TryGetValue((string)itemref.Attribute("idref"), out item))
                {
                    // Keyed by href, so a spine that lists the same item twice keeps a single
                    // entry.
                    this.Content[item.Key] = item.Value;
                }
            }

            // Whatever the spine didn't claim goes to ExtendedData in manifest order, including
            // the NCX itself. In the tests that is the picture, the stylesheet and the NCX.
            foreach (string id in manifestOrder)
            {
                KeyValuePair<string, ContentData> item = items[id];
                if (!this.Content.ContainsKey(item.Key))
                {
                    this.ExtendedData[item.Key] = item.Value;
                }
            }

            // The spine's toc attribute names the NCX; a book without one has an empty TOC.
            string tocId = (string)spine.Attribute("toc");
            KeyValuePair<string, ContentData> ncx;
            // A toc id whose file was skipped also leaves the TOC empty.
            if (tocId != null && items.TryGetValue(tocId, out ncx))
            {
                // Content src values are relative to the NCX, which may sit in another folder.
                string ncxFolder = Folder(ncx.Key);
                var byHref = new Dictionary<string, ContentData>();
                foreach (KeyValuePair<string, ContentData> item in items.Values)
                {
                    // The keys are normalized so they compare equal to NCX paths. Folder "nav/"
                    // plus src "../text/ch1.xhtml" normalizes to "text/ch1.xhtml", the key of the
                    // manifest's "text/ch1.xhtml".
                    byHref[Normalize(item.Key)] = item.Value;
                }

                // The NCX's media type, for example application/x-dtbncx+xml, ends in "xml", so
                // IsText stored it as text and Content can be parsed here directly.
                XElement navMap = XDocument.Parse(ncx.Value.Content).Descendants().First(e => e.Name.LocalName == "navMap");
                ReadNavPoints(navMap, this.TOC, ncxFolder, byHref);
            }
        }

        public List<string> Title { get; private set; }
        public List<string> Creator { get; private set; }
        public OrderedDictionary<string, ContentData> Content { get; private set; }
        public OrderedDictionary<string, ContentData> ExtendedData { get; private set; }
        public List<NavPoint> TOC { get; private set; }

        /// <summary>
        /// The text of every CSS file of the manifest, in manifest order.
        /// </summary>
        public string GetCss()
        {
            // A book with no CSS gives the empty string.
            return string.Join("\n", this.cssItems.Select(css => css.Content));
        }

        internal static string ReadText(byte[] data)
        {
            // StreamReader honours a byte order mark and reads UTF-8 without one.
            using (var reader = new StreamReader(new MemoryStream(data)))
            {
                return reader.ReadToEnd();
            }
        }

        static bool IsText(string mediaType)
        {
            // "application/xhtml+xml" and "text/css" are text, while "image/png" is not.
            return mediaType.StartsWith("text/") || mediaType.EndsWith("xml");
        }

        /// <summary>
        /// The folder part of a path, with its closing slash; empty for a file at the top.
        /// </summary>
        static string Folder(string path)
        {
            // With no slash, LastIndexOf gives -1, so the length is 0: "content.opf" gives "" and
            // "OEBPS/content.opf" gives "OEBPS/".
            return path.Substring(0, path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Unescapes the path, then resolves "." and ".." and drops empty parts, so "/a//b/./c"
        /// becomes "a/b/c". A ".." with nothing before it is simply dropped: "../a" becomes "a".
        /// </summary>
        static string Normalize(string path)
        {
            var parts = new List<string>();
            foreach (string part in Uri.UnescapeDataString(path).Split('/'))
            {
                if (part == "..")
                {
                    if (parts.Count > 0) parts.RemoveAt(parts.Count - 1);
                }
                else if (part != "." && part != string.Empty)
                {
                    parts.Add(part);
                }
            }
            return string.Join("/", parts);
        }

        /// <summary>
        /// Depth-first: only direct navPoint children are read at each level, and the recursion
        /// fills each entry's Children.
        /// </summary>
        static void ReadNavPoints(XElement parent, List<NavPoint> list, string ncxFolder, Dictionary<string, ContentData> byHref)
        {
            foreach (XElement element in parent.Elements().Where(e => e.Name.LocalName == "navPoint"))
            {
                var navPoint = new NavPoint();
                XElement label = element.Elements().FirstOrDefault(e => e.Name.LocalName == "navLabel");
                // XElement.Value joins all descendant text, so nested text elements of the label
                // become one trimmed title.
                navPoint.Title = label == null ? string.Empty : label.Value.Trim();

                XElement content = element.Elements().FirstOrDefault(e => e.Name.LocalName == "content");
                // The conditional binds looser than ??, so a content element without src also
                // gives the empty string.
                string src = content == null ? string.Empty : (string)content.Attribute("src") ?? string.Empty;
                int hash = src.IndexOf('#');
                // "text/ch2.xhtml#part" becomes "text/ch2.xhtml", because the fragment is not part
                // of any manifest key.
                if (hash >= 0) src = src.Substring(0, hash);
                ContentData data;
                // An src that matches no loaded file leaves ContentData null.
                byHref.TryGetValue(Normalize(ncxFolder + src), out data);
                navPoint.ContentData = data;

                ReadNavPoints(element, navPoint.Children, ncxFolder, byHref);
                list.Add(navPoint);
            }
        }

        XDocument LoadXml(string path)
        {
            // If the file is missing, ReadBytes gives null and the MemoryStream in ReadText throws
            // ArgumentNullException.
            return XDocument.Parse(ReadText(ReadBytes(path)));
        }

        byte[] ReadBytes(string path)
        {
            // The package stream is disposed once it has been copied out, and a null stream passes
            // through using without error.
            using (Stream stream = this.package.GetFile(path))
            {
                if (stream == null)
                {
                    return null;
                }

                var memory = new MemoryStream();
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
