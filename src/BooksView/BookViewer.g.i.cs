// Written by hand in place of what the Windows XAML compiler would generate from BookViewer.xaml,
// since that compiler cannot run on Linux: a field for each x:Name, and InitializeComponent,
// which loads the .xaml that ships with the library and wires the size handler.
namespace BooksView
{
    partial class BookViewer : global::Windows.UI.Xaml.Controls.UserControl
    {
        private global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        private global::Windows.UI.Xaml.Controls.Border pageContainer0;
        private global::Windows.UI.Xaml.Controls.Border pageContainer1;
        private global::Windows.UI.Xaml.Controls.Border pageContainer2;
        private global::Windows.UI.Xaml.Controls.Grid manipulationGrid0;
        private global::Windows.UI.Xaml.Controls.Grid manipulationGrid1;
        private global::Windows.UI.Xaml.Controls.Grid manipulationGrid2;
        private global::Windows.UI.Xaml.Controls.Border pageHost0;
        private global::Windows.UI.Xaml.Controls.Border pageHost1;
        private global::Windows.UI.Xaml.Controls.Border pageHost2;
        private global::Windows.UI.Xaml.Controls.Border pageHost3;
        private global::Windows.UI.Xaml.Controls.Border pageHost4;
        private global::Windows.UI.Xaml.Controls.Border pageHost5;
        private global::Windows.UI.Xaml.Controls.TextBlock NumberPage1;
        private global::Windows.UI.Xaml.Controls.TextBlock NumberPage2;
        private global::Windows.UI.Xaml.Controls.TextBlock TitleBook;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///BooksView/BookViewer.xaml"));

            this.LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            this.pageContainer0 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer0");
            this.pageContainer1 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer1");
            this.pageContainer2 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageContainer2");
            this.manipulationGrid0 = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("manipulationGrid0");
            this.manipulationGrid1 = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("manipulationGrid1");
            this.manipulationGrid2 = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("manipulationGrid2");
            this.pageHost0 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost0");
            this.pageHost1 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost1");
            this.pageHost2 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost2");
            this.pageHost3 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost3");
            this.pageHost4 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost4");
            this.pageHost5 = (global::Windows.UI.Xaml.Controls.Border)this.FindName("pageHost5");
            this.NumberPage1 = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("NumberPage1");
            this.NumberPage2 = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("NumberPage2");
            this.TitleBook = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TitleBook");

            this.LayoutRoot.SizeChanged += this.OnManipulationGridSizeChanged;
        }
    }
}
