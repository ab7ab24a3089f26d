/*
 * Builds small EPUB archives in memory and checks what Epub reads from them: metadata, spine order
 * against manifest order, binary and text items, CSS, and a nested NCX table of contents. Opf, Ncx
 * and Chapter produce the XML, Zip packs a name-to-bytes map into a rewound stream, and Book
 * assembles either variant, with or without an NCX. One test reaches ZipPackageAccessor directly,
 * and the last opens the UserGuide.txt shipped beside the tests as an EPUB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using galriRo.EpubReader;
using Xunit;

namespace BooksView.Tests
{
    public class EpubTests
    {
        /// <summary>
        /// Stored as a binary item, so the tests can check that its bytes survive both the base64
        /// Content and getByteArray unchanged.
        /// </summary>
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0xFE, 0x80 };

        /// <summary>
        /// Points at OEBPS/content.opf, so Epub sets "OEBPS/" as DirectoryPreface and the
        /// manifest's short hrefs resolve.
        /// </summary>
        const string Container =
            "<?xml version=\"1.0\"?><container xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\" version=\"1.0\">" +
            "<rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>";

        /// <summary>
        /// The manifest lists ch2 before ch1 while the spine lists ch1 first, so Content's order
        /// shows the spine was followed. spineToc and extraManifest let Book add the toc attribute
        /// and the NCX item.
        /// </summary>
        static string Opf(string spineToc, string extraManifest)
        {
            return "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\">" +
                "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>Test Book</dc:title><dc:creator>A. Writer</dc:creator></metadata>" +
                "<manifest>" +
                "<item id=\"cover\" href=\"cover.xhtml\" media-type=\"application/xhtml+xml\"/>" +
                "<item id=\"pic\" href=\"images/cover.png\" media-type=\"image/png\"/>" +
                "<item id=\"ch2\" href=\"text/ch2.xhtml\" media-type=\"application/xhtml+xml\"/>" +
                "<item id=\"ch1\" href=\"text/ch1.xhtml\" media-type=\"application/xhtml+xml\"/>" +
                "<item id=\"css\" href=\"style.css\" media-type=\"text/css\"/>" +
                extraManifest +
                "</manifest><spine" + spineToc + ">" +
                "<itemref idref=\"cover\"/><itemref idref=\"ch1\"/><itemref idref=\"ch2\"/>" +
                "</spine></package>";
        }

        /// <summary>
        /// The src paths are relative to the NCX in OEBPS/. The second navPoint is nested inside
        /// the first and carries a #part fragment.
        /// </summary>
        const string Ncx =
            "<?xml version=\"1.0\"?><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><navMap>" +
            "<navPoint id=\"n1\"><navLabel><text>Chapter One</text></navLabel><content src=\"text/ch1.xhtml\"/>" +
            "<navPoint id=\"n2\"><navLabel><text>Chapter Two</text></navLabel><content src=\"text/ch2.xhtml#part\"/></navPoint>" +
            "</navPoint></navMap></ncx>";

        static string Chapter(string text)
        {
            return "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><p>" + text + "</p></body></html>";
        }

        /// <summary>
        /// leaveOpen is true, so disposing the archive writes its central directory without closing
        /// the MemoryStream. The stream is then rewound for Epub to read from the start.
        /// </summary>
        static MemoryStream Zip(Dictionary<string, byte[]> files)
        {
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var file in files)
                {
                    using (Stream entry = archive.CreateEntry(file.Key).Open())
                    {
                        entry.Write(file.Value, 0, file.Value.Length);
                    }
                }
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Every book file sits under OEBPS/ except container.xml, which is how the tests exercise
        /// DirectoryPreface.
        /// </summary>
        static MemoryStream Book(bool withNcx)
        {
            var files = new Dictionary<string, byte[]>
            {
                { "META-INF/container.xml", Encoding.UTF8.GetBytes(Container) },
                { "OEBPS/cover.xhtml", Encoding.UTF8.GetBytes(Chapter("Cover")) },
                { "OEBPS/images/cover.png", Png },
                { "OEBPS/text/ch1.xhtml", Encoding.UTF8.GetBytes(Chapter("First chapter")) },
                { "OEBPS/text/ch2.xhtml", Encoding.UTF8.GetBytes(Chapter("Second chapter")) },
                { "OEBPS/style.css", Encoding.UTF8.GetBytes(".center { text-align: center; }") },
            };
            if (withNcx)
            {
                files["OEBPS/content.opf"] = Encoding.UTF8.GetBytes(
                    Opf(" toc=\"ncx\"", "<item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>"));
                files["OEBPS/toc.ncx"] = Encoding.UTF8.GetBytes(Ncx);
            }
            else
            {
                // Without a toc attribute, Epub skips the NCX branch entirely.
                files["OEBPS/content.opf"] = Encoding.UTF8.GetBytes(Opf(string.Empty, string.Empty));
            }
            return Zip(files);
        }

        [Fact]
        public void ReadsMetadataSpineManifestAndCss()
        {
            var epub = new Epub(Book(true));

            Assert.Equal("Test Book", epub.Title.First());
            Assert.Equal("A. Writer", epub.Creator.First());

            // Content follows the spine, not the manifest, and holds each file's text.
            Assert.Equal(new[] { "cover.xhtml", "text/ch1.xhtml", "text/ch2.xhtml" }, epub.Content.Keys);
            Assert.Contains("First chapter", epub.Content["text/ch1.xhtml"].Content);

            // The other manifest items keep manifest order; the picture's bytes come back whole.
            Assert.Equal(new[] { "images/cover.png", "style.css", "toc.ncx" }, epub.ExtendedData.Keys);
            // The picture comes first because ExtendedData keeps manifest order and the cover page
            // went to Content.
            ContentData picture = epub.ExtendedData.First().Value;
            Assert.Equal(Png, Convert.FromBase64String(picture.Content));
            Assert.Equal(Png, picture.getByteArray());

            Assert.Contains(".center { text-align: center; }", epub.GetCss());
        }

        [Fact]
        public void ReadsNestedTocFromNcx()
        {
            var epub = new Epub(Book(true));

            // Assert.Single fails unless exactly one top-level entry exists, so the nested
            // "Chapter Two" must not appear at this level.
            NavPoint first = Assert.Single(epub.TOC);
            Assert.Equal("Chapter One", first.Title);
            Assert.Contains("First chapter", first.ContentData.Content);

            // The child's src carries a #fragment, which is not part of the file's name.
            NavPoint child = Assert.Single(first.Children);
            Assert.Equal("Chapter Two", child.Title);
            Assert.Contains("Second chapter", child.ContentData.Content);
            Assert.Empty(child.Children);
        }

        [Fact]
        public void BookWithoutNcxHasEmptyTocAndStillListsItsSpine()
        {
            var epub = new Epub(Book(false));

            Assert.Empty(epub.TOC);
            Assert.Equal(new[] { "cover.xhtml", "text/ch1.xhtml", "text/ch2.xhtml" }, epub.Content.Keys);
        }

        [Fact]
        public void GetFileGivesNullForMissingName()
        {
            // A fresh book stream, because the accessor is used here without an Epub.
            var accessor = new ZipPackageAccessor(Book(true));
            accessor.DirectoryPreface = "OEBPS/";

            // Neither the name as given nor the name under OEBPS/ exists, so GetFile gives null.
            Assert.Null(accessor.GetFile("missing.xhtml"));
            // A name under DirectoryPreface is found without the folder.
            Assert.NotNull(accessor.GetFile("style.css"));
        }

        [Fact]
        public void OpensTheUserGuide()
        {
            // The guide is opened as an EPUB archive despite its .txt name, from the test output
            // folder.
            using (Stream stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "UserGuide.txt")))
            {
                var epub = new Epub(stream);

                Assert.Equal("BooksView User Guide", epub.Title.First());
                // Count covers only the top-level entries, not nested Children.
                Assert.Equal(2, epub.TOC.Count);
                // Every top-level entry must resolve to a text file with a body, which proves each
                // src matched a loaded file.
                Assert.All(epub.TOC, navPoint => Assert.Contains("<body>", navPoint.ContentData.Content));
            }
        }
    }
}
