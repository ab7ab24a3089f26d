/*
 * Serves files from a zip archive opened over the given stream. GetFile first looks up the exact
 * entry name; only if that fails and DirectoryPreface is set does it retry with the preface
 * prepended, for example "OEBPS/" plus "content.opf". It returns null when neither entry exists.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace galriRo.EpubReader
{
    public class ZipPackageAccessor : IPackageAccessor
    {
        ZipArchive zipArchive;

        public ZipPackageAccessor(Stream stream)
        {
            zipArchive = new ZipArchive(stream);
        }

        public string DirectoryPreface { get; set; }

        public Stream GetFile(string pathname)
        {
            ZipArchiveEntry zipEntry = zipArchive.GetEntry(pathname);

            if (zipEntry == null && !String.IsNullOrEmpty(DirectoryPreface))
            {
                zipEntry = zipArchive.GetEntry(DirectoryPreface + pathname);
            }

            return zipEntry == null ? null : zipEntry.Open();
        }
    }
}
