// Written by hand in place of what the Windows XAML compiler would generate from BookViewerPortrait.xaml,
// since that compiler cannot run on Linux: a field for each x:Name, and InitializeComponent,
// which loads the .xaml that ships with the library and wires the size handler.
namespace BooksView
{
    partial class BookViewerPortrait : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        private global::Windows.UI.Xaml.Controls.Border pageContainer0;
        private global::Windows.UI.Xaml.Controls.Border pageContainer1;
        private global::Windows.UI.Xaml.Controls.Border pageContainer2;
        private global::Windows.UI.Xaml.Controls.Border pageHost0;
        private global::Windows.UI.Xaml.Controls.Border pageHost1;
        private global::Windows.UI.Xaml.Controls.Border pageHost2;
        private global::Windows.UI.Xaml.Controls.TextBlock TitleBook;
        private global::Windows.UI.Xaml.Controls.TextBlock NumberPage2;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///BooksView/BookViewerPortrait.xaml"));

            this.LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            this.pageContainer0 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer0");
            this.pageContainer1 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer1");
            this.pageContainer2 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer2");
            this.pageHost0 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost0");
            this.pageHost1 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost1");
            this.pageHost2 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost2");
            this.TitleBook = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TitleBook");
            this.NumberPage2 = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("NumberPage2");

            this.LayoutRoot.SizeChanged += this.OnManipulationGridSizeChanged;
        }
    }
}
