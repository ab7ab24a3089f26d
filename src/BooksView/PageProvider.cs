/*
 * Turns an EPUB book, or the user guide text file from the app package, into chapters of
 * fixed-size pages and builds the XAML element shown for any one page. PreprocessBook opens the
 * file, reads its CSS, title and author, and calls RePreprocessBook, which walks the table of
 * contents and hands each section's XHTML to ParseSectionBook. The tag handlers split text into
 * lines with MeasureString and group the lines into pages. They share their running state through
 * lineCount, lastString, sbLine, listBlock, curr_Page and listPages until a section's pages are
 * moved into its chapter. SetPageSize and SetFont have to run before layout, because the lines per
 * page come from the page height and the font's line height; stored pages keep their old layout
 * until RePreprocessBook runs again. GetPage and QueryLastPage then build a new RichTextBlock on a
 * Canvas from the stored page description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using galriRo.EpubReader;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Controls;
using System.IO;
using System.Text.RegularExpressions;
using Windows.UI.Xaml;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using Windows.Storage.Streams;

namespace BooksView
{
   /// <summary>
   /// An instance lays out one book at a time. The parse helpers below pass their results through
   /// the fields rather than through return values, so one layout pass must finish before another
   /// starts or before pages are requested.
   /// </summary>
   public class PageProvider : IPageProvider
   {
      #region Private field(s)

      /// <summary>
      /// Alignment codes stored in StyleInfo.textAlignment. GetStyle produces them from CSS
      /// text-align values and BuildPageElement maps them back to TextAlignment; any other value
      /// leaves a new paragraph at its default alignment.
      /// </summary>
      private const int AlignLeft = 0;
      private const int AlignCenter = 1;
      private const int AlignRight = 2;
      private const int AlignJustify = 3;

      /// <summary>
      /// Container of CSS file's properties
      /// </summary>
      private Galsabex.Utils.CSSParser.Container CSS;
      /// <summary>
      /// Measures text for pagination. SetFont replaces it, so until then layout uses Segoe UI; its
      /// sizes are multiplied by fontSize in MeasureText and GetMaxHeight.
      /// </summary>
      private FontMetrics fontMetrics = new FontMetrics(new Font("Segoe UI"));

      /// <summary>
      /// Newlines and tabs are stripped from the ends of text nodes before the general Trim; the
      /// line splitter adds its own tab for paragraph indents.
      /// </summary>
      private char[] charsToTrim = { '\n', '\t' };
      /// <summary>
      /// Text already placed on the current last line of the open block. ParseLineInParagraph
      /// subtracts its width from the page width to continue that line. The tag handlers read an
      /// empty value as nothing on the line yet and then choose the standalone form of b, i, em and
      /// a over the inline form.
      /// </summary>
      private string lastString = String.Empty;

      /// <summary>
      /// Collects the lines of the block being split, joined by two spaces; it is emptied whenever
      /// a block moves into listBlock, so it is empty between calls.
      /// </summary>
      private StringBuilder sbLine = new StringBuilder();
      private Size pageSize;
      private double fontSize;
      private Brush forengraundBrush;
      /// <summary>
      /// Lines that fit on one page, set by SetFont or RePreprocessBook as ceil(height / line_h) -
      /// 1. For a height of 800 and a line height of 25 that gives 31; for a line height of 26.6 it
      /// gives 30. Inline images reserve half of it.
      /// </summary>
      private int maxLineCount;
      /// <summary>
      /// Lines already used on curr_Page. The line splitters raise it by one per line and reset it
      /// to 0 when a page fills, ParseImgTag adds half a page per image, and ParseSectionBook
      /// resets it so each chapter starts on a fresh page.
      /// </summary>
      private int lineCount = 0;
      /// <summary>
      /// Finished pages of the chapter being parsed, plus the cover page from RePreprocessBook;
      /// ParseSectionBook moves them into that chapter and clears the list.
      /// </summary>
      private List<PageInfo> listPages = new List<PageInfo>();
      /// <summary>
      /// Result of the last ParseLine or ParseLineInParagraph call, with one string per page
      /// segment. Every element but the last filled the rest of a page, so callers close curr_Page
      /// after each of those; the last one stays on the open page.
      /// </summary>
      private List<string> listBlock = new List<string>();
      /// <summary>
      /// The page being filled. Handlers add ParagraphInfo items to it and put a new PageInfo in
      /// its place whenever they append it to listPages.
      /// </summary>
      private PageInfo curr_Page = null;
      private Epub epub;
      private byte[] pixels;
      /// <summary>
      /// File name of the book relative to the app's local folder, or "help" for the packaged user
      /// guide; it also prefixes the names of the saved image files.
      /// </summary>
      private string PathBook = "";
      #endregion

      #region Public property(s)
      /// <summary>
      /// Receives the title, author, ID and chapters. It has to be set, through the constructor or
      /// directly, before PreprocessBook or RePreprocessBook, since both write to it.
      /// </summary>
      public BookInfo Book { get; set; }
      #endregion

      #region Constructor(s)
      /// <summary>
      /// Leaves Book null; it has to be assigned before the book is preprocessed.
      /// </summary>
      public PageProvider() { }
      public PageProvider(BookInfo book)
      {
         Book = book;
      }
      #endregion

      #region Private Propety(s)

      /// <summary>
      /// Height of one text line at the current font, recomputed from fontSize and fontMetrics on
      /// every read; it feeds maxLineCount and the height of inline images.
      /// </summary>
      private double line_h
      {
         get { return GetMaxHeight(); }
      }
      #endregion

      #region Private methods
      /// <summary>
      /// Opens the book as a stream and hands it to Epub. ConfigureAwait(false) lets the
      /// continuations run on the thread pool, so the callers can block on the task with Wait
      /// without waiting on their own thread. Any failure is swallowed and epub keeps its previous
      /// value, null on first use, so callers test epub after waiting.
      /// </summary>
      async private Task OpenEpub()
      {
         try
         {
            // The name "help" loads the user guide from the app package instead of the local
            // folder, and the same Epub class reads that stream.
            if (PathBook == "help")
            {
               var file =
                          await StorageFile.GetFileFromApplicationUriAsync(
                              new Uri("ms-appx:///Assets/UserGuide.txt")).
                              AsTask().ConfigureAwait(false);
               Stream temp_stream = await file.OpenStreamForReadAsync().ConfigureAwait(false);
               epub = new Epub(temp_stream);
            }
            else
            {
               var file =
                           await StorageFile.GetFileFromApplicationUriAsync(
                               new Uri("ms-appdata:///local/" + PathBook)).
                               AsTask().ConfigureAwait(false);
               Stream stream = await file.OpenStreamForReadAsync().ConfigureAwait(false);
               epub = new Epub(stream);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Load file epub and CSS file
      /// </summary>
      /// <param name="path_book">The book file name in the local folder</param>
      public void PreprocessBook(string path_book)
      {

         // The book is opened synchronously; if that fails, the method returns without touching
         // Book.
         PathBook = path_book;
         
            OpenEpub().Wait();

        
         
         if (epub == null) return;
         // The book's CSS text is parsed once here, and GetStyle reads class properties from it
         // during pagination.
         CSS = new Galsabex.Utils.CSSParser.Container(epub.GetCss().Trim());
         var tempTitle = epub.Title.First();
         // A title ending in "-0" loses those two characters, so "Sample-0" becomes "Sample".
         if (tempTitle.EndsWith("-0"))
            tempTitle = tempTitle.Remove(tempTitle.Length - 2);
         Book.TitleBook = tempTitle;
         Book.AuthorBook = epub.Creator.FirstOrDefault();
         // The file name doubles as the book ID; RePreprocessBook reads PathBook back from it, and
         // saved image files are named after it.
         Book.ID = PathBook;

         // Layout runs last because it needs Book.TitleBook for the chapter built from the cover
         // or title item.
         RePreprocessBook();
      }

      /// <summary>
      /// Lays the book out again from scratch with the current page size and font. It can also be
      /// called on its own once Book.ID holds the path, and it reopens the file if no book is
      /// loaded.
      /// </summary>
      public void RePreprocessBook()
      {
         // Chapters are rebuilt from nothing, and the book ID is the path used to reopen the file.
         Book.Chapters.Clear();
         PathBook = Book.ID;
         curr_Page = new PageInfo();
         // maxLineCount is recomputed here, so a page size set after SetFont takes effect.
         maxLineCount = (int)Math.Ceiling(pageSize.Height / line_h) - 1;

         // If no book is open yet, it is opened from Book.ID; if that fails, the method returns
         // and leaves Book.Chapters empty.
         if (epub == null)
         {
            try
            {
               OpenEpub().Wait();
            }
            catch (Exception)
            {
               return;
            }
            if (epub == null) return;
            CSS = new Galsabex.Utils.CSSParser.Container(epub.GetCss().Trim());
         }
         // Outside the help file, the first entry of the extended data becomes a cover page when
         // its key ends in .jpg, .png or .jpeg, compared case-sensitively. The cover page goes
         // into listPages, so the first chapter parsed starts with it. Because listPages is then
         // not empty, ParseImgTag does not turn a later image of that chapter into a second cover.
         if (!PathBook.StartsWith("help") && epub.ExtendedData.Count > 0)
         { 
            var first_ExtData = epub.ExtendedData.First();

            if (first_ExtData.Key.EndsWith(".jpg")
                || first_ExtData.Key.EndsWith(".png")
                || first_ExtData.Key.EndsWith(".jpeg"))
            {
               byte[] byteArr = null;
               try
               {
                  // Image content is tried as Base64 first. Content that is not valid Base64 makes
                  // FromBase64String throw, and the raw bytes are used instead.
                  byteArr = Convert.FromBase64String(first_ExtData.Value.Content);
               }
               catch (Exception)
               {
                  byteArr = first_ExtData.Value.getByteArray();
               }

               // The save waits for completion so the file exists before the cover can be shown.
               // The name is PathBook, an underscore and the key, the same naming that ParseImgTag
               // uses with Book.ID.
               SaveToIsoStore(PathBook + "_" + first_ExtData.Key, byteArr, true);

               var tempParag = new ParagraphInfo();
               tempParag.Style = new StyleInfo();
               tempParag.Style.textAlignment = AlignCenter;
               tempParag.ImagePath = PathBook + "_" + first_ExtData.Key;
               tempParag.CoverPage = true;
               curr_Page.Paragraphs.Add(tempParag);

               listPages.Add(curr_Page);
               curr_Page = new PageInfo();
            }
         }
         ParseEpubBook(epub.TOC);
      }

      /// <summary>
      /// Counts every entry of the tree, nested ones included, depth first: two top-level entries
      /// where the first has three children give 5.
      /// </summary>
      public int NavPointCount(List<NavPoint> l_np)
      {
         int count = 0;
         foreach (NavPoint np in l_np)
         {
            count++;
            count += NavPointCount(np.Children);
         }
         return count;
      }

      public void ParseEpubBook(List<NavPoint> l_np)
      {
         // A table of contents with at most one entry cannot split the book, so every content item
         // becomes its own chapter, numbered from 1. The count is of the whole table, since the
         // nested entries come here too.
         if (NavPointCount(epub.TOC) <= 1)
         {
            int page_number = 1;
            foreach (var page in epub.Content)
            {
               ParseSectionBook(page.Value.Content, "" + page_number);
               page_number++;
            }
         }
         else
         {
            // Only the first item whose key starts with "cover" or "title" is parsed, once, and it
            // is titled with the book title before the table of contents entries are processed.
            if (l_np == epub.TOC)
            {
               foreach (var item in epub.Content)
               {
                  if (item.Key.ToLower().StartsWith("cover")
                        || item.Key.ToLower().StartsWith("title"))
                  {
                     ParseSectionBook(item.Value.Content, Book.TitleBook);
                     break;
                  }
               }
            }
            // Each entry becomes its own chapter, followed at once by its children in order, so
            // nested entries are flattened into one chapter list in reading order.
            foreach (NavPoint np in l_np)
            {
               ParseSectionBook(np.ContentData.Content, np.Title);
               if (np.Children.Count > 0)
                  ParseEpubBook(np.Children);
            }
         }
      }


      /// <summary>
      /// Writes byte array of an image to the application's local folder
      /// </summary>
      /// <param name="fileName">An Image name with an extension</param>
      /// <param name="data">Contents of the image in the form of a byte array</param>
      /// <param name="wait">If wait = true async function will wait to end the function, else not expect the end of the function</param>
      private void SaveToIsoStore(string fileName, byte[] data, bool wait)
      {
         // Both branches run the same write on the thread pool. The first blocks the caller with
         // Wait until the file is written; the second returns at once and the file appears later.
         // Errors inside are swallowed, so Wait does not throw for I/O failures, and a failed
         // write only shows up as a missing image.
         if (wait)
            Task.Run(async () =>
            {
               try
               {
                  var folder = ApplicationData.Current.LocalFolder;

                  IRandomAccessStream rasStream = null;
                  // A name with a '/' is written into the subfolders that its segments name, so
                  // createImage finds it under the same path.
                  string[] temp_name_and_folder = fileName.Split('/');

                  // A name without '/' is created directly in the local folder, and
                  // ReplaceExisting overwrites a file left by an earlier layout.
                  if (temp_name_and_folder.Count() < 2)
                  {
                     var f = await folder.CreateFileAsync(fileName,
                                  CreationCollisionOption.ReplaceExisting);

                     rasStream = await f.OpenAsync(FileAccessMode.ReadWrite);
                  }
                  else
                  {
                     var img_folder = folder;
                     // Every segment but the last is a folder: "book.epub_images/pic.png" creates
                     // or opens the folder "book.epub_images" and writes "pic.png" into it.
                     for (int i = 0; i < temp_name_and_folder.Length - 1; i++)
                     {
                        img_folder = await img_folder.CreateFolderAsync(
                                 temp_name_and_folder[i], CreationCollisionOption.OpenIfExists);
                     }
                     var f = await img_folder.CreateFileAsync(
                                      temp_name_and_folder.Last(), CreationCollisionOption.ReplaceExisting);

                     rasStream = await f.OpenAsync(FileAccessMode.ReadWrite);

                  }

                  // Writing starts at offset 0 of a file that ReplaceExisting has just emptied, so
                  // no bytes of an older file remain after the new data.
                  IOutputStream outputStream = rasStream.GetOutputStreamAt(0);
                  try
                  {
                     using (DataWriter dataWrite = new DataWriter(outputStream))
                     {
                        dataWrite.WriteBytes(data);
                        // StoreAsync commits the bytes buffered in the DataWriter to the stream,
                        // and FlushAsync then flushes the stream.
                        await dataWrite.StoreAsync();
                        await outputStream.FlushAsync();
                     }
                  }
                  finally
                  {
                     if (outputStream != null)
                     {
                        outputStream.Dispose();
                     }
                     rasStream.Dispose();
                  }
               }
               catch (Exception)
               {
               }
            }).Wait();
         else
            Task.Run(async () =>
            {
               // Same write as the branch above, but nothing waits for it. ParseImgTag uses this
               // form for images inside text, so pagination continues while the files are written.
               try
               {
                  var folder = ApplicationData.Current.LocalFolder;
                  
                  IRandomAccessStream rasStream = null;
                  string[] temp_name_and_folder = fileName.Split('/');

                  if (temp_name_and_folder.Count() < 2)
                  {
                     var f = await folder.CreateFileAsync(fileName,
                                  CreationCollisionOption.ReplaceExisting);

                     rasStream = await f.OpenAsync(FileAccessMode.ReadWrite);
                  }
                  else
                  {
                     var img_folder = folder;
                     for (int i = 0; i < temp_name_and_folder.Length - 1; i++)
                     {
                        img_folder = await img_folder.CreateFolderAsync(
                                 temp_name_and_folder[i], CreationCollisionOption.OpenIfExists);
                     }
                     var f = await img_folder.CreateFileAsync(
                                      temp_name_and_folder.Last(), CreationCollisionOption.ReplaceExisting);

                     rasStream = await f.OpenAsync(FileAccessMode.ReadWrite);

                  }

                  IOutputStream outputStream = rasStream.GetOutputStreamAt(0);
                  try
                  {
                     using(DataWriter dataWrite = new DataWriter(outputStream))
                     {
                        dataWrite.WriteBytes(data);
                        await dataWrite.StoreAsync();
                        await outputStream.FlushAsync();
                     }
                  }
                  finally
                  {
                     if (outputStream != null)
                     {
                        outputStream.Dispose();
                     }
                     rasStream.Dispose();
                  }
               }
               catch (Exception)
               {
               }
            });
      }

      /// <summary>
      /// Compose the image element
      /// </summary>
      /// <param name="file_name">Image name with an extension</param>
      /// <param name="width">Width of the image element</param>
      /// <param name="height">Height of the image element</param>
      /// <returns>Control Image or empty control(if could not find image in the local folder)</returns>
      private Windows.UI.Xaml.Controls.Image createImage(string file_name, double width, double height)
      {
         // Stretch.Uniform scales the picture to fit inside width by height and keeps its aspect
         // ratio. The bitmap is read from the local folder through an ms-appdata URI with the same
         // relative path that SaveToIsoStore wrote, so subfolders in the name resolve the same
         // way.
         var image = new Windows.UI.Xaml.Controls.Image();
         try
         {
            image.Stretch = Windows.UI.Xaml.Media.Stretch.Uniform;
            image.Width = width;
            image.Height = height;
            var img = new Windows.UI.Xaml.Media.Imaging.BitmapImage();
            img.UriSource = new Uri("ms-appdata:///local/" + file_name);
            image.Source = img;
         }
         catch (Exception) { }
         return image;
      }

      /// <summary>
      /// Calculates the size of the string
      /// </summary>
      /// <param name="value">Text to measure</param>
      /// <param name="style">Style of the text</param>
      /// <returns>Size of the text at the current font size</returns>
      private Size MeasureText(string value, StyleInfo style)
      {
         // The fontMetrics sizes are multiplied by fontSize, so they are used as sizes for a font
         // of size 1: a width of 0.5 at a font size of 20 becomes 10.
         Size size = this.fontMetrics.MeasureText(value, style);
         return new Size(fontSize * size.Width, fontSize * size.Height);
      }

      private double GetMaxHeight()
      {
         // Line height is the font's tallest height times fontSize, so it stays 0 while fontSize
         // is still 0.
         if (this.fontMetrics == null) return 0;
         return fontSize * this.fontMetrics.GetMaxHeight();
      }

      private RichTextBlock GetRichTextBox()
      {
         // The width is pinned to the page width, the same width the line splitter measures
         // against. The height may exceed the page height by 60.
         RichTextBlock rtb = new RichTextBlock();
         rtb.MaxHeight = pageSize.Height + 60;
         rtb.MaxWidth = pageSize.Width;
         rtb.Width = pageSize.Width;
         rtb.TextWrapping = TextWrapping.Wrap;
         // Font size and brush are read when the page is built, while the stored pages were split
         // with the values current at layout time.
         rtb.FontSize = fontSize;
         rtb.Foreground = forengraundBrush;
         rtb.IsTextSelectionEnabled = false;
         return rtb;
      }

      /// <summary>
      /// Parses one XHTML section into a new chapter with the given title; an empty section adds no
      /// chapter.
      /// </summary>
      private void ParseSectionBook(string contents, string title)
      {
         if (contents.Equals("")) return;
         // The document type declaration is cut up to its first '>' and &nbsp; is replaced,
         // because XML defines no nbsp entity and XDocument.Parse rejects it when no DTD declares
         // it. The non-breaking space character (code 160) also becomes a plain space, so
         // MeasureString, which splits on ' ' only, can break lines there.
         contents = Regex.Replace(contents, @"<!DOCTYPE(.|\n)*?>", string.Empty);
         contents = contents.Replace("&nbsp;", " ");
         contents = contents.Replace(Convert.ToString(Convert.ToChar(160)), " ");

         // A section that is not well-formed XML makes XDocument.Parse throw, and the exception
         // leaves this method.
         XDocument doc = XDocument.Parse(contents);

         // Only element children of the root are read, and of those only body; text lying directly
         // in body, outside any element, is skipped.
         var elements = doc.Root.Elements();

         var chapter = new ChapterInfo() { Title = title };
         // The chapter is added before its content is parsed, so Book.Chapters.Count already
         // includes it during parsing; ParseImgTag uses Count == 1 to recognise the first chapter.
         Book.Chapters.Add(chapter);

         foreach (var xElement in elements)
         {
            if (xElement.Name.LocalName == "body")
            {
               foreach (var xNode in xElement.Elements())
               {
                  //Разбор стилей
                  var sclass = xNode.Attribute("class");
                  string st_class = string.Empty;
                  if (sclass != null)
                     st_class = sclass.Value;
                  // Each top-level block starts from a fresh style built only from its own class,
                  // and nothing from body is inherited.
                  StyleInfo st_css = GetStyle(st_class);

                  // Dispatch is by local name, so namespaced XHTML tags match. Any name starting
                  // with "h" goes to ParseTitleTag, hr and header included, and elements not
                  // listed here add nothing, together with all the text inside them.
                  if (xNode.Name.LocalName == "div" || xNode.Name.LocalName == "svg")
                     ParseDivTag(xNode, st_css);
                  else if (xNode.Name.LocalName.StartsWith("h"))
                     ParseTitleTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "p")
                     ParseParagraphTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "em")
                     ParseItalicTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "br")
                     ParseEmptyLineTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "b")
                     ParseBoldTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "i")
                     ParseItalicTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "img" || xNode.Name.LocalName == "image")
                     ParseImgTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "a")
                     ParseLinkTag(xNode, st_css);
                  else if (xNode.Name.LocalName == "blockquote")
                     ParseBlockQuoteTag(xNode, st_css);
               }
            }
         }

         // The partly filled page is closed so the next chapter starts on a new page.
         if (curr_Page.Paragraphs.Count > 0)
         {
            listPages.Add(curr_Page);
            curr_Page = new PageInfo();
         }

         // Last() is the chapter created above. A section that produced no page at all loses its
         // chapter again, so an entry pointing to markup without content does not appear.
         Book.Chapters.Last().Pages_r.AddRange(listPages);

         if (listPages.Count == 0)
         {
            Book.Chapters.RemoveAt(Book.Chapters.Count - 1);
         }
         listPages.Clear();
         // lineCount is reset for the next chapter. lastString keeps its value, and each block
         // handler clears it at its start.
         lineCount = 0;
      }

      private StyleInfo GetStyle(string class_style)
      {
         // Builds a style from one CSS class. Only text-align (left, center, right, justify),
         // font-weight bold and font-style italic are read; other properties and values, such as
         // font-weight 700, leave the defaults.
         if (class_style.Equals(String.Empty))
            return new StyleInfo();

         Dictionary<string, string> css = CSS.GetProperties(class_style);
         StyleInfo st_css = new StyleInfo();
         foreach (KeyValuePair<string, string> prop in css)
         {
            switch (prop.Key)
            {
               case "text-align":
                  switch (prop.Value)
                  {
                     case "left":
                        st_css.textAlignment = AlignLeft;
                        break;
                     case "center":
                        st_css.textAlignment = AlignCenter;
                        break;
                     case "right":
                        st_css.textAlignment = AlignRight;
                        break;
                     case "justify":
                        st_css.textAlignment = AlignJustify;
                        break;
                  }//end switch
                  break;
               case "font-weight":
                  if (prop.Value.Equals("bold"))
                     st_css.BoldStyle = true;
                  break;
               case "font-style":
                  if (prop.Value.Equals("italic"))
                     st_css.ItalicStyle = true;
                  break;
            }//end switch
         }
         return st_css;
      }

      private StyleInfo GetStyle(string class_style, StyleInfo style)
      {
         // Overlays a class onto the given style and returns the same object, changed in place;
         // callers pass a clone so the parent's style stays as it was. Bold and italic can only be
         // switched on here, so font-weight normal under a bold parent stays bold.
         if (class_style.Equals(String.Empty))
            return style;

         Dictionary<string, string> css = CSS.GetProperties(class_style);
         foreach (KeyValuePair<string, string> prop in css)
         {
            switch (prop.Key)
            {
               case "text-align":
                  switch (prop.Value)
                  {
                     case "left":
                        style.textAlignment = AlignLeft;
                        break;
                     case "center":
                        style.textAlignment = AlignCenter;
                        break;
                     case "right":
                        style.textAlignment = AlignRight;
                        break;
                     case "justify":
                        style.textAlignment = AlignJustify;
                        break;
                  }//end switch
                  break;
               case "font-weight":
                  if (prop.Value.Equals("bold"))
                     style.BoldStyle = true;
                  break;
               case "font-style":
                  if (prop.Value.Equals("italic"))
                     style.ItalicStyle = true;
                  break;
            }//end switch
         }
         return style;
      }

      private void ParseHeadTitleTag(XElement el)
      {
         // Adds a chapter titled with the element's text and with no pages.
         var title = el.Value;
         var chapter = new ChapterInfo() { Title = title };
         Book.Chapters.Add(chapter);
      }

      private void ParseHeadLinkTag(XElement el)
      {

      }

      private void ParseEmptyLineTag(XElement el, StyleInfo style_class)
      {
         // A br is laid out as a single space through ParseLine, which uses one line of the page
         // and closes the page first when it was already full.
         ParseLine(" ", style_class);

         // Page closing follows the listBlock rule: a block before the last filled its page, so
         // the page is closed after it; the last block stays on the open page unless lineCount is
         // 0. With one block only the lineCount test applies.
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);

            var paragraph = new ParagraphInfo();
            paragraph.Style = new StyleInfo();
            paragraph.Text = block_str;
            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Lays out a p element node by node. firstStr marks that the next text starts a new line and
      /// a new paragraph. lastString holds what is already on the line and decides whether b, i, em
      /// and a continue the line or start their own paragraph.
      /// </summary>
      private void ParseParagraphTag(XElement el, StyleInfo style_class)
      {
         lastString = string.Empty;
         bool firstStr = true;

         foreach (var inodes in el.Nodes())
         {
            switch (inodes.NodeType)
            {
               case System.Xml.XmlNodeType.Element:
                  var inodeE = (XElement)inodes;
                  // Each child gets a clone of the paragraph's style with its own class laid over
                  // it, so a child's class does not leak to its siblings or back to the paragraph.
                  var style = (StyleInfo)style_class.Clone();

                  //Разбор стилей
                  var sclass = inodeE.Attribute("class");
                  string st_class = string.Empty;
                  if (sclass != null)
                     st_class = sclass.Value;
                  StyleInfo st_css = GetStyle(st_class, style);

                  // Block children (div, svg, h*, p, br, img, blockquote) and standalone inline
                  // tags end the current line: firstStr and lastString are reset, so the following
                  // text starts a new indented paragraph.
                  if (inodeE.Name.LocalName == "div" || inodeE.Name.LocalName == "svg")
                  {
                     ParseDivTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName.StartsWith("h"))
                  {
                     ParseTitleTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "p")
                  {
                     ParseParagraphTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "em")
                  {
                     // An em with nothing yet on the line is laid out as its own paragraph; after
                     // some text it continues the same line through the InParagraph variant.
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "br")
                  {
                     ParseEmptyLineTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "b")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseBoldTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseBoldTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "i")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "img" || inodeE.Name.LocalName == "image")
                  {
                     ParseImgTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "a")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseLinkTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseLinkTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "blockquote")
                  {
                     ParseBlockQuoteTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }

                  break;

               case System.Xml.XmlNodeType.Text:
                  // Left and justified text gets a tab before the first run of a paragraph. Later
                  // runs, and all runs of centered or right text, are padded with a space on each
                  // side so they do not run into neighbouring inline text.
                  var str = ((XText)inodes).Value;
                  str = str.Trim(charsToTrim).Trim();
                  if (style_class.textAlignment == AlignLeft
                     || style_class.textAlignment == AlignJustify)
                  {
                     if (firstStr)
                        ParseLineInParagraph("\t" + str, style_class);
                     else
                        ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  else
                  {
                     ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  for (int i = 0; i < listBlock.Count; i++)
                  {
                     var block_str = listBlock.ElementAt(i);

                     var paragraph = new ParagraphInfo();
                     paragraph.Style = (StyleInfo)style_class.Clone();
                     paragraph.Text = block_str;

                     // Runs after the first are flagged addLastParagraph, so BuildPageElement
                     // appends them to the previous paragraph instead of starting a new one.
                     if (!firstStr)
                        paragraph.Style.addLastParagraph = true;
                     curr_Page.Paragraphs.Add(paragraph);

                     if (listBlock.Count == 1)
                     {
                        if (lineCount == 0)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                     }
                     else
                     {
                        if (i != listBlock.Count - 1)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                        else
                        {
                           if (lineCount == 0)
                           {
                              listPages.Add(curr_Page);
                              curr_Page = new PageInfo();
                           }
                        }
                     }
                  }
                  // The next text node of this element continues the line.
                  firstStr = false;
                  break;
            }

         }
      }

      /// <summary>
      /// Same node-by-node layout as ParseParagraphTag, with the blockquote's style as base; the
      /// quote gets no indentation beyond the first-line tab.
      /// </summary>
      private void ParseBlockQuoteTag(XElement ell, StyleInfo style_class)
      {
         lastString = string.Empty;
         bool firstStr = true;

         foreach (var inodes in ell.Nodes())
         {
            switch (inodes.NodeType)
            {
               case System.Xml.XmlNodeType.Element:
                  var inodeE = (XElement)inodes;
                  var style = (StyleInfo)style_class.Clone();

                  //Разбор стилей
                  var sclass = inodeE.Attribute("class");
                  string st_class = string.Empty;
                  if (sclass != null)
                     st_class = sclass.Value;
                  StyleInfo st_css = GetStyle(st_class, style);

                  if (inodeE.Name.LocalName == "div" || inodeE.Name.LocalName == "svg")
                  {
                     ParseDivTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName.StartsWith("h"))
                  {
                     ParseTitleTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "p")
                  {
                     ParseParagraphTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "em")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "br")
                  {
                     ParseEmptyLineTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "b")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseBoldTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseBoldTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "i")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "img" || inodeE.Name.LocalName == "image")
                  {
                     ParseImgTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "a")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseLinkTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseLinkTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "blockquote")
                  {
                     ParseBlockQuoteTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }

                  break;

               case System.Xml.XmlNodeType.Text:
                  var str = ((XText)inodes).Value;
                  str = str.Trim(charsToTrim).Trim();
                  if (style_class.textAlignment == AlignLeft
                     || style_class.textAlignment == AlignJustify)
                  {
                     if (firstStr)
                        ParseLineInParagraph("\t" + str, style_class);
                     else
                        ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  else
                  {
                     ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  for (int i = 0; i < listBlock.Count; i++)
                  {
                     var block_str = listBlock.ElementAt(i);

                     var paragraph = new ParagraphInfo();
                     paragraph.Style = (StyleInfo)style_class.Clone();
                     paragraph.Text = block_str;

                     if (!firstStr)
                        paragraph.Style.addLastParagraph = true;

                     curr_Page.Paragraphs.Add(paragraph);

                     if (listBlock.Count == 1)
                     {
                        if (lineCount == 0)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                     }
                     else
                     {
                        if (i != listBlock.Count - 1)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                        else
                        {
                           if (lineCount == 0)
                           {
                              listPages.Add(curr_Page);
                              curr_Page = new PageInfo();
                           }
                        }
                     }
                  }
                  firstStr = false;
                  break;
            }

         }
      }

      /// <summary>
      /// Same node-by-node layout as ParseParagraphTag. svg elements come here too, so an image
      /// child inside them is passed to ParseImgTag.
      /// </summary>
      private void ParseDivTag(XElement el, StyleInfo style_class)
      {
         lastString = string.Empty;
         bool firstStr = true;

         foreach (var inodes in el.Nodes())
         {
            switch (inodes.NodeType)
            {
               case System.Xml.XmlNodeType.Element:
                  var inodeE = (XElement)inodes;
                  var style = (StyleInfo)style_class.Clone();

                  //Разбор стилей
                  var sclass = inodeE.Attribute("class");
                  string st_class = string.Empty;
                  if (sclass != null)
                     st_class = sclass.Value;
                  StyleInfo st_css = GetStyle(st_class, style);

                  if (inodeE.Name.LocalName == "div" || inodeE.Name.LocalName == "svg")
                  {
                     ParseDivTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName.StartsWith("h"))
                  {
                     ParseTitleTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "p")
                  {
                     ParseParagraphTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "em")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "br")
                  {
                     ParseEmptyLineTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "b")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseBoldTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseBoldTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "i")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseItalicTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseItalicTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "img" || inodeE.Name.LocalName == "image")
                  {
                     ParseImgTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }
                  else if (inodeE.Name.LocalName == "a")
                  {
                     if (lastString == string.Empty)
                     {
                        ParseLinkTag(inodeE, st_css);
                        firstStr = true;
                        lastString = string.Empty;
                     }
                     else
                        ParseLinkTagInParagraph(inodeE, st_css);
                  }
                  else if (inodeE.Name.LocalName == "blockquote")
                  {
                     ParseBlockQuoteTag(inodeE, st_css);
                     firstStr = true;
                     lastString = string.Empty;
                  }

                  break;

               case System.Xml.XmlNodeType.Text:
                  var str = ((XText)inodes).Value;
                  str = str.Trim(charsToTrim);
                  str = str.Trim();
                  if (style_class.textAlignment == AlignLeft
                     || style_class.textAlignment == AlignJustify)
                  {
                     if (firstStr)
                        ParseLineInParagraph("\t" + str, style_class);
                     else
                        ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  else
                  {
                     ParseLineInParagraph(" " + str + " ", style_class);
                  }
                  for (int i = 0; i < listBlock.Count; i++)
                  {
                     var block_str = listBlock.ElementAt(i);

                     var paragraph = new ParagraphInfo();
                     paragraph.Style = (StyleInfo)style_class.Clone();
                     paragraph.Text = block_str;

                     if (!firstStr)
                        paragraph.Style.addLastParagraph = true;
                     curr_Page.Paragraphs.Add(paragraph);

                     if (listBlock.Count == 1)
                     {
                        if (lineCount == 0)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                     }
                     else
                     {
                        if (i != listBlock.Count - 1)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                        else
                        {
                           if (lineCount == 0)
                           {
                              listPages.Add(curr_Page);
                              curr_Page = new PageInfo();
                           }
                        }
                     }
                  }
                  firstStr = false;
                  break;
            }

         }
      }

      /// <summary>
      /// Lays out a heading. Its text always goes through ParseLine, so each text node starts a new
      /// line, and every resulting paragraph is centered whatever its class says. Child elements
      /// are handled as standalone blocks with no inline continuation.
      /// </summary>
      private void ParseTitleTag(XElement el, StyleInfo style_class)
      {
         foreach (var inodes in el.Nodes())
         {
            switch (inodes.NodeType)
            {
               case System.Xml.XmlNodeType.Element:
                  var inodeE = (XElement)inodes;
                  var style = (StyleInfo)style_class.Clone();

                  //Разбор стилей
                  var sclass = inodeE.Attribute("class");
                  string st_class = string.Empty;
                  if (sclass != null)
                     st_class = sclass.Value;
                  StyleInfo st_css = GetStyle(st_class, style);

                  if (inodeE.Name.LocalName == "div" || inodeE.Name.LocalName == "svg")
                     ParseDivTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName.StartsWith("h"))
                     ParseTitleTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "p")
                     ParseParagraphTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "em")
                     ParseItalicTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "br")
                     ParseEmptyLineTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "b")
                     ParseBoldTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "i")
                     ParseItalicTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "img" || inodeE.Name.LocalName == "image")
                     ParseImgTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "a")
                     ParseLinkTag(inodeE, st_css);
                  else if (inodeE.Name.LocalName == "blockquote")
                     ParseBlockQuoteTag(inodeE, st_css);

                  break;

               case System.Xml.XmlNodeType.Text:
                  ParseLine(((XText)inodes).Value.Trim(charsToTrim).Trim(), style_class);
                  for (int i = 0; i < listBlock.Count; i++)
                  {
                     var b_str = listBlock.ElementAt(i);
                     var paragraph = new ParagraphInfo();
                     paragraph.Style = (StyleInfo)style_class.Clone();
                     paragraph.Style.textAlignment = AlignCenter;
                     paragraph.Text = b_str;
                     curr_Page.Paragraphs.Add(paragraph);

                     if (listBlock.Count == 1)
                     {
                        if (lineCount == 0)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                     }
                     else
                     {
                        if (i != listBlock.Count - 1)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                        else
                        {
                           if (lineCount == 0)
                           {
                              listPages.Add(curr_Page);
                              curr_Page = new PageInfo();
                           }
                        }
                     }
                  }
                  break;
            }

         }
      }

      /// <summary>
      /// Lays out a b element as its own paragraph. el.Value joins all text inside it, so nested
      /// markup is flattened: in &lt;b&gt;x&lt;i&gt;y&lt;/i&gt;&lt;/b&gt; both letters come out
      /// bold and neither is italic. Alignment and italic come from the parent style, and bold is
      /// forced on.
      /// </summary>
      private void ParseBoldTag(XElement el, StyleInfo style_class)
      {
         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style_class.textAlignment;
         tempStyle.ItalicStyle = style_class.ItalicStyle;
         tempStyle.BoldStyle = true;

         ParseLine(el.Value.Trim(charsToTrim).Trim(), tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            // All paragraphs produced by this call share one StyleInfo object.
            paragraph.Style = tempStyle;
            paragraph.Text = block_str;
            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Inline form of ParseBoldTag: the text continues the current line after a leading space,
      /// and addLastParagraph joins it to the previous paragraph.
      /// </summary>
      private void ParseBoldTagInParagraph(XElement el, StyleInfo style_class)
      {
         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style_class.textAlignment;
         tempStyle.ItalicStyle = style_class.ItalicStyle;
         tempStyle.BoldStyle = true;

         ParseLineInParagraph(" " + el.Value.Trim(charsToTrim).Trim(), tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            paragraph.Style = tempStyle;
            // Setting the flag on the shared style marks every block of this call. A flagged block
            // at the top of a new page still starts a paragraph, since BuildPageElement only joins
            // when the page already has one.
            paragraph.Style.addLastParagraph = true;
            paragraph.Text = block_str;

            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Mirror of ParseBoldTag, with italic forced on and bold taken from the parent style.
      /// </summary>
      private void ParseItalicTag(XElement el, StyleInfo style_class)
      {
         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style_class.textAlignment;
         tempStyle.BoldStyle = style_class.BoldStyle;
         tempStyle.ItalicStyle = true;

         ParseLine(el.Value.Trim(charsToTrim).Trim(), tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            paragraph.Style = tempStyle;
            paragraph.Text = block_str;
            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Inline form of ParseItalicTag, continuing the current line and joining the previous
      /// paragraph.
      /// </summary>
      private void ParseItalicTagInParagraph(XElement el, StyleInfo style_class)
      {
         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style_class.textAlignment;
         tempStyle.BoldStyle = style_class.BoldStyle;
         tempStyle.ItalicStyle = true;

         ParseLineInParagraph(" " + el.Value.Trim(charsToTrim).Trim(), tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            paragraph.Style = tempStyle;
            paragraph.Style.addLastParagraph = true;
            paragraph.Text = block_str;

            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Keeps href only when it parses as an absolute URI with scheme http, https or mailto. A
      /// relative href such as chapter2.xhtml#note makes new Uri throw, so the target is dropped
      /// and the link is laid out as plain italic text.
      /// </summary>
      private void ParseLinkTag(XElement node_element, StyleInfo style)
      {
         string uri = string.Empty;
         try
         {
            var href = node_element.Attribute("href");
            if (href != null)
            {
               uri = href.Value;
               var linkUri = new Uri(uri);
               if (linkUri.Scheme != "http" && linkUri.Scheme != "https" && linkUri.Scheme != "mailto")
               {
                  uri = string.Empty;
               }
            }
         }
         catch (Exception)
         {
            uri = string.Empty;
         }

         // Link text is italic, and bold from the parent is not carried over.
         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style.textAlignment;
         tempStyle.ItalicStyle = true;

         // The value is not trimmed here, unlike in the bold and italic handlers; the leading
         // space separates it from the text before it.
         ParseLine(" " + node_element.Value, tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            paragraph.Style = tempStyle;
            // Every block of the link gets the same target, so a link split across pages renders
            // as one button per page.
            paragraph.Style.hyperLink = uri;
            paragraph.Text = block_str;

            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Inline form of ParseLinkTag, with the same href filtering; its blocks continue the current
      /// line and join the previous paragraph.
      /// </summary>
      private void ParseLinkTagInParagraph(XElement node_element, StyleInfo style)
      {
         string uri = string.Empty;
         try
         {
            var href = node_element.Attribute("href");
            if (href != null)
            {
               uri = href.Value;
               var linkUri = new Uri(uri);
               if (linkUri.Scheme != "http" && linkUri.Scheme != "https" && linkUri.Scheme != "mailto")
               {
                  uri = string.Empty;
               }
            }
         }
         catch (Exception)
         {
            uri = string.Empty;
         }

         StyleInfo tempStyle = new StyleInfo();
         tempStyle.textAlignment = style.textAlignment;
         tempStyle.ItalicStyle = true;

         ParseLineInParagraph(" " + node_element.Value, tempStyle);
         for (int i = 0; i < listBlock.Count; i++)
         {
            var block_str = listBlock.ElementAt(i);
            var paragraph = new ParagraphInfo();
            paragraph.Style = tempStyle;
            paragraph.Style.hyperLink = uri;
            paragraph.Style.addLastParagraph = true;
            paragraph.Text = block_str;

            curr_Page.Paragraphs.Add(paragraph);

            if (listBlock.Count == 1)
            {
               if (lineCount == 0)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
            }
            else
            {
               if (i != listBlock.Count - 1)
               {
                  listPages.Add(curr_Page);
                  curr_Page = new PageInfo();
               }
               else
               {
                  if (lineCount == 0)
                  {
                     listPages.Add(curr_Page);
                     curr_Page = new PageInfo();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Places an image named by the src attribute; an element without src adds nothing. The image
      /// is looked up by suffix, so src "../images/fig1.png" matches the key "images/fig1.png", and
      /// the first matching key in ExtendedData wins.
      /// </summary>
      private void ParseImgTag(XElement el, StyleInfo style)
      {
         var src = el.Attribute("src");

         if (src != null)
         {
            var str = src.Value;
            foreach (var key in epub.ExtendedData)
            {
               if (str.EndsWith(key.Key))
               {
                  // Base64 first with the raw bytes as fallback, as for the cover.
                  byte[] byteArr = null;
                  try
                  {
                     byteArr = Convert.FromBase64String(key.Value.Content);
                  }
                  catch (Exception)
                  {
                     byteArr = key.Value.getByteArray();
                  }
                  var tempParag = new ParagraphInfo();
                  tempParag.Style = new StyleInfo();
                  tempParag.Style.textAlignment = AlignCenter;
                  // The file name matches the one RePreprocessBook uses for the cover, so the same
                  // key maps to the same file.
                  tempParag.ImagePath = Book.ID + "_" + key.Key;
                  tempParag.CoverPage = false;

                  // An image found while the first chapter has no finished pages becomes the
                  // cover. It fills a whole page of its own, so text before it is closed on the
                  // page before, and it is saved synchronously, so the file exists before the
                  // cover is shown.
                  if (Book.Chapters.Count == 1)
                  {
                     if (listPages.Count == 0)
                     {
                        SaveToIsoStore(Book.ID + "_" + key.Key, byteArr, true);
                        tempParag.CoverPage = true;
                        if (curr_Page.Paragraphs.Count > 0)
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                        }
                        curr_Page.Paragraphs.Add(tempParag);

                        listPages.Add(curr_Page);
                        curr_Page = new PageInfo();
                        lineCount = 0;
                     }
                     else
                     {
                        SaveToIsoStore(Book.ID + "_" + key.Key, byteArr, false);
                        // Inline images reserve half a page of lines, using integer division: for
                        // maxLineCount 25 that is 12. With lineCount 12 the sum is 24, below 25,
                        // and the image joins the page; with 13 the page is closed and the image
                        // opens a new one that counts 12 lines used.
                        if (lineCount + maxLineCount / 2 < maxLineCount)
                        {
                           lineCount += maxLineCount / 2;
                           curr_Page.Paragraphs.Add(tempParag);
                        }
                        else
                        {
                           listPages.Add(curr_Page);
                           curr_Page = new PageInfo();
                           lineCount = maxLineCount / 2;
                           curr_Page.Paragraphs.Add(tempParag);
                        }
                     }
                  }
                  else
                  {
                     // Images in later chapters never become a cover, and they are saved without
                     // waiting.
                     SaveToIsoStore(Book.ID + "_" + key.Key, byteArr, false);
                     if (lineCount + maxLineCount / 2 < maxLineCount)
                     { 
                        lineCount += maxLineCount / 2;
                        curr_Page.Paragraphs.Add(tempParag);
                     }
                     else
                     {
                        listPages.Add(curr_Page);
                        curr_Page = new PageInfo();
                        lineCount = maxLineCount / 2;
                        curr_Page.Paragraphs.Add(tempParag);
                     }
                  }
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Splits text into page-wide lines starting on a new line, appends them to sbLine, and cuts
      /// a block into listBlock whenever the page is full. Each loop pass takes one line and counts
      /// it, so even an empty string uses one line.
      /// </summary>
      private void ParseLine(string tempLine, StyleInfo style)
      {
         listBlock.Clear();
         do
         {
            // The full check comes before measuring, so a page whose last line has just been
            // filled is closed only when more text follows.
            if (lineCount == maxLineCount)
            {
               listBlock.Add(sbLine.ToString());
               sbLine.Clear();
               lineCount = 0;
            }

            int length = MeasureString(tempLine, (int)pageSize.Width, style);

            // The character after the fitting words, the space where the line breaks, is taken
            // along so the next line does not begin with it. For "aa bb cc" with "aa bb" fitting,
            // length 5 becomes 6, the line is "aa bb " and "cc" remains; when the fit reaches the
            // end or leaves one character, nothing is added.
            if (length + 1 < tempLine.Length) length++;
            string temp = tempLine.Substring(0, length);
            sbLine.Append(temp + "  ");
            // lastString keeps the last line placed, so inline text that follows can continue it.
            lastString = temp;
            tempLine = tempLine.Substring(length, tempLine.Length - length);

            lineCount++;
         }
         while (tempLine.Length > 0);

         if (sbLine.Length > 0)
         {
            listBlock.Add(sbLine.ToString());
            sbLine.Clear();
         }
      }

      /// <summary>
      /// Like ParseLine, but the first line continues the current last line. Its width is the page
      /// width minus the width of lastString, and lineCount is lowered by one first so the shared
      /// line is not counted twice. With a page width of 400 and lastString 150 wide, the first
      /// piece must fit in 250.
      /// </summary>
      private void ParseLineInParagraph(string tempLine, StyleInfo style)
      {
         listBlock.Clear();
         bool firstStr = true;

         int lastStr_width = (int)MeasureText(lastString, style).Width;
         int length = 0;
         string temp;
         do
         {
            length = 0;
            if (firstStr)
            {
               if (lastStr_width > 0)
                  lineCount--;
               length = MeasureString(tempLine, (int)pageSize.Width - lastStr_width, style);
            }
            else
               length = MeasureString(tempLine, (int)pageSize.Width, style);

            // Unlike ParseLine, this check follows the measuring and uses >=, and a page break
            // also clears lastString.
            if (lineCount >= maxLineCount)
            {
               // TrimEnd removes the trailing two-space separator along with any other trailing
               // blanks.
               listBlock.Add(sbLine.ToString().TrimEnd());
               sbLine.Clear();
               lastString = String.Empty;
               lineCount = 0;
            }

            if (length + 1 < tempLine.Length) length++;
            temp = tempLine.Substring(0, length);
            sbLine.Append(temp + "  ");
            // If the whole text fits on the shared line, lastString grows by it; otherwise the
            // last line is only the newest piece. With lastString "He said" and " hello " fitting,
            // it becomes "He said hello ".
            if ((temp.Length == tempLine.Length) && (firstStr != false))
               lastString += temp;
            else
               lastString = temp;

            tempLine = tempLine.Substring(length, tempLine.Length - length);

            lineCount++;
            firstStr = false;
         }
         while (tempLine.Length > 0);

         if (sbLine.Length > 0)
         {
            listBlock.Add(sbLine.ToString().TrimEnd());
            sbLine.Clear();
         }
      }

      /// <summary>
      /// Returns how many leading characters of text fit in desWidth, breaking only at single
      /// spaces. Widths are summed word by word, the first word alone and each later one with its
      /// leading space, stopping at the first word whose total reaches desWidth. Words "The", "
      /// quick", " brown" at 30, 55 and 55 against 100 give 30, 85, then 140, so 9 is returned for
      /// "The quick"; a first word at or beyond desWidth gives 0.
      /// </summary>
      private int MeasureString(string text, double desWidth, StyleInfo style)
      {
         double textWidth = 0;
         int index = 0;
         StringBuilder sb = new StringBuilder();
         // Two spaces in a row give an empty word, which is measured and appended as one space, so
         // the count stays aligned with the original text.
         string[] words = text.Split(' ');
         textWidth += MeasureText(words[0], style).Width;
         if (textWidth < desWidth)
         {
            sb.Append(words[0]);
         }
         for (int i = 1; i < words.Length; i++)
         {
            textWidth += MeasureText(" " + words[i], style).Width;

            if (textWidth >= desWidth)
            {
               break;
            }
            else
            {
               sb.Append(" " + words[i]);
            }
         }
         index = sb.Length;
         return index;
      }
      #endregion
      #region Public method(s)
      public void SetPageSize(Size size)
      {
         // Only stores the size. maxLineCount is recomputed by the next SetFont or
         // RePreprocessBook, and pages already laid out keep the old size.
         if (pageSize != size)
         {
            pageSize = size;
         }
      }

      public void SetFont(FontFamily fontFamily, double fontSize, Brush f)
      {
         // Replaces the metrics, size and brush and recomputes maxLineCount from the current page
         // size, so SetPageSize belongs before this call. curr_Page is replaced, dropping any
         // unfinished page, and existing chapters are not laid out again.
         this.fontMetrics = new FontMetrics(new Font(fontFamily.Source));
         this.fontSize = fontSize;
         forengraundBrush = f;
         curr_Page = new PageInfo();
         maxLineCount = (int)Math.Ceiling(pageSize.Height / line_h) - 1;
      }

      /// <summary>
      /// Builds the last page of a chapter and reports its index. It returns null with -1 for an
      /// empty page size, for an index outside the chapter list, or for a chapter with no pages.
      /// </summary>
      public FrameworkElement QueryLastPage(int chapterIndex, out int pageIndex)
      {
         return GetLastPage(chapterIndex, out pageIndex, false);
      }

      /// <summary>
      /// Returns the index only: for a chapter of 12 pages it returns 11, and -1 in the same cases
      /// as QueryLastPage.
      /// </summary>
      public int GetLastPage(int chapterIndex)
      {
         int pageIndex = -1;
         if (pageSize.IsEmpty)
         {
            pageIndex = -1;
            return pageIndex;
         }

         if (chapterIndex < 0 || chapterIndex > Book.Chapters.Count - 1)
         {
            pageIndex = -1;
            return pageIndex;
         }
         ChapterInfo chapter = Book.Chapters[chapterIndex];

         pageIndex = chapter.Pages_r.Count - 1;
         if (pageIndex < 0)
         {
            return pageIndex;
         }

         return pageIndex;
      }

      private FrameworkElement GetLastPage(int chapterIndex, out int pageIndex, bool paginateIfNecessary)
      {
         if (pageSize.IsEmpty)
         {
            pageIndex = -1;
            return null;
         }

         if (chapterIndex < 0 || chapterIndex > Book.Chapters.Count - 1)
         {
            pageIndex = -1;
            return null;
         }

         ChapterInfo chapter = Book.Chapters[chapterIndex];

         int idx = chapter.Pages_r.Count - 1;

         pageIndex = idx;
         if (pageIndex < 0)
         {
            return null;
         }

         return BuildPageElement(chapter, chapter.Pages_r[idx]);
      }

      /// <summary>
      /// Returns null for an empty page size, a negative or too large page index, or an unknown
      /// chapter; otherwise the page is built anew, so every call creates new controls.
      /// </summary>
      public FrameworkElement GetPage(int chapterIndex, int pageIndex)
      {
         if (pageSize.IsEmpty)
         {
            return null;
         }

         if (pageIndex < 0)
         {
            return null;
         }

         if (chapterIndex < 0 || chapterIndex > Book.Chapters.Count - 1)
         {
            return null;
         }

         ChapterInfo chapter = Book.Chapters[chapterIndex];

         if (pageIndex > chapter.Pages_r.Count - 1)
         {
            return null;
         }

         return BuildPageElement(chapter, chapter.Pages_r[pageIndex]);
      }

      /// <summary>
      /// Turns a stored page into a RichTextBlock inside a Canvas. Each ParagraphInfo becomes a new
      /// Paragraph, except a flagged continuation, whose inlines go into the last paragraph built
      /// on this page; a continuation at the top of a page has nothing to join and starts its own
      /// paragraph.
      /// </summary>
      private FrameworkElement BuildPageElement(ChapterInfo chapter, PageInfo pageInfo)
      {
         var tempCan = new Canvas();

         var pageContent = GetRichTextBox();

         var pageParagraphs = new List<Paragraph>();

         foreach (var info in pageInfo.Paragraphs)
         {
            var paragraph = new Paragraph();
            var addPara = true;

            if (info.Style.addLastParagraph && pageParagraphs.Count > 0)
            {
               addPara = false;
               paragraph = pageParagraphs.Last();
            }

            // Alignment is set only on new paragraphs, and a continuation keeps the alignment of
            // the paragraph it joins.
            if (addPara)
               switch (info.Style.textAlignment)
               {
                  case AlignLeft:
                     paragraph.TextAlignment = TextAlignment.Left;
                     break;
                  case AlignCenter:
                     paragraph.TextAlignment = TextAlignment.Center;
                     break;
                  case AlignRight:
                     paragraph.TextAlignment = TextAlignment.Right;
                     break;
                  case AlignJustify:
                     paragraph.TextAlignment = TextAlignment.Justify;
                     break;
               }

            if (info.ImagePath == null)
            {
               // A paragraph whose style has lineBreak set adds no inline at all.
               if (!info.Style.lineBreak)
               {
                  if (info.Style.hyperLink == string.Empty)
                  {
                     // When both flags are set, Bold wraps Italic, which wraps the Run.
                     if (info.Style.BoldStyle && info.Style.ItalicStyle)
                     {
                        Bold bold = new Bold();
                        Italic italic = new Italic();
                        Run run = new Run();
                        run.Text = info.Text;

                        italic.Inlines.Add(run);
                        bold.Inlines.Add(italic);
                        paragraph.Inlines.Add(bold);
                     }
                     else if (info.Style.BoldStyle && !info.Style.ItalicStyle)
                     {
                        Bold bold = new Bold();
                        Run run = new Run();
                        run.Text = info.Text;
                        bold.Inlines.Add(run);
                        paragraph.Inlines.Add(bold);
                     }
                     else if (!info.Style.BoldStyle && info.Style.ItalicStyle)
                     {
                        Italic italic = new Italic();
                        Run run = new Run();
                        run.Text = info.Text;
                        italic.Inlines.Add(run);
                        paragraph.Inlines.Add(italic);
                     }
                     else
                     {
                        Run run = new Run();
                        run.Text = info.Text;
                        paragraph.Inlines.Add(run);
                     }
                  }
                  else
                  {
                     // Links become HyperlinkButtons hosted in an InlineUIContainer, blue, with no
                     // border or padding and a -6 bottom margin; hyperLink was limited to http,
                     // https or mailto during layout.
                     var hyperLink = new HyperlinkButton();
                     hyperLink.Content = info.Text;
                     hyperLink.NavigateUri = new Uri(info.Style.hyperLink);
                     hyperLink.BorderThickness = new Windows.UI.Xaml.Thickness(0);
                     hyperLink.Padding = new Windows.UI.Xaml.Thickness(0);
                     hyperLink.Margin = new Windows.UI.Xaml.Thickness(0, 0, 0, -6);
                     hyperLink.Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Blue);
                     var inlineUI = new InlineUIContainer();
                     inlineUI.Child = hyperLink;
                     paragraph.Inlines.Add(inlineUI);
                  }
               }
            }
            else
            {
               Windows.UI.Xaml.Controls.Image imageTemp = null;

               // A cover fills the page. Other images are drawn one line shorter than the half
               // page that ParseImgTag reserved: with maxLineCount 25, 12 lines are reserved and
               // the image is 11 lines high. maxLineCount is read now, so it matches the layout
               // only while the font and page size are unchanged.
               if (info.CoverPage)
                  imageTemp = createImage(info.ImagePath, pageSize.Width, pageSize.Height);
               else
                  imageTemp = createImage(info.ImagePath, pageSize.Width, line_h * (maxLineCount / 2 - 1));

               InlineUIContainer inlineUIImg = new InlineUIContainer();
               inlineUIImg.Child = imageTemp;
               paragraph.Inlines.Add(inlineUIImg);
            }

            // Only new paragraphs are added, since a joined one is already in the control.
            if (addPara)
            {
               pageContent.Blocks.Add(paragraph);
               pageParagraphs.Add(paragraph);
            }
         }
         tempCan.Children.Add(pageContent);
         return tempCan;
      }

      #endregion
   }
}
