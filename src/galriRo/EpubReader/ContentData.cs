using System;

namespace galriRo.EpubReader
{
    /// <summary>
    /// One file of the book. Content holds the text of a text file and the bytes, as base64, of a
    /// binary one; getByteArray gives the file's bytes in both cases.
    /// </summary>
    public class ContentData
    {
        byte[] data;

        public ContentData(byte[] data, bool isText)
        {
            this.data = data;
            this.Content = isText ? Epub.ReadText(data) : Convert.ToBase64String(data);
        }

        public string Content { get; private set; }

        public byte[] getByteArray()
        {
            return data;
        }
    }
}
