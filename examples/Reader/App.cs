using System;
using BooksView;
using BooksView.BooksView_XamlTypeInfo;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Reader
{
    /// <summary>
    /// The host's part: shows the user guide in the viewer that fits the window. The app hands
    /// BooksView's XAML type information on, so the viewers' .xaml can be loaded.
    /// </summary>
    public class App : Application, IXamlMetadataProvider
    {
        XamlMetaDataProvider booksViewTypes = new XamlMetaDataProvider();

        public static void Main(string[] args)
        {
            Application.Start(p => new App());
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            Window window = Window.Current;
            Rect bounds = window.Bounds;

            // A window wider than tall shows two pages side by side, else one.
            BookView viewer;
            if (bounds.Width > bounds.Height)
            {
                viewer = new BookViewer();
            }
            else
            {
                viewer = new BookViewerPortrait();
            }

            var provider = new PageProvider(new BookInfo());
            viewer.PageProvider = provider;
            viewer.PageTransition = new FlipTransition();
            viewer.initFont("Segoe UI", 20);
            viewer.initColor(new SolidColorBrush(Colors.White), new SolidColorBrush(Colors.Black));

            // The pages are cut to the viewer's size, so the book is opened once it is laid out.
            var element = (FrameworkElement)viewer;
            SizeChangedEventHandler opened = null;
            opened = (sender, e) =>
            {
                element.SizeChanged -= opened;
                viewer.initPageProvider();
                provider.PreprocessBook("help");
                viewer.JumpToPage(0, 0);
            };
            element.SizeChanged += opened;

            window.Content = element;
            window.Activate();
        }

        public IXamlType GetXamlType(Type type)
        {
            return booksViewTypes.GetXamlType(type);
        }

        public IXamlType GetXamlType(string fullName)
        {
            return booksViewTypes.GetXamlType(fullName);
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return booksViewTypes.GetXmlnsDefinitions();
        }
    }
}
