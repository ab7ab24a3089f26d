using System.IO;

namespace galriRo.EpubReader
{
    /// <summary>
    /// Gives the files of a book package by their path inside it.
    /// </summary>
    public interface IPackageAccessor
    {
        /// <summary>
        /// The folder that names are tried under when they are not found as given.
        /// </summary>
        string DirectoryPreface { get; set; }

        /// <summary>
        /// Opens the named file, or gives null when the package has no such file.
        /// </summary>
        Stream GetFile(string pathname);
    }
}
