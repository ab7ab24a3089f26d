/*
 * Shows a book one page at a time and turns pages by tap, horizontal drag or jump. Three Border
 * slots form a ring: pageHostBaseIndex marks the current page, the next page sits one slot ahead
 * modulo 3 and the previous page two slots ahead, and the page provider fills them. A drag moves
 * PageTransition.FractionalBaseIndex directly. On release or tap, a DoubleAnimator eases it to the
 * neighbour, and its Completed handler rotates both base indices, adopts the neighbour's chapter
 * and page indices and refills the slot that wrapped around. Any change to ChapterIndex or
 * PageIndex raises PageChanged, which refreshes the title and the book-wide page number.
 */
using System;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.Storage;
using Windows.UI.Xaml.Input;
using Windows.Storage.Provider;
using Windows.UI.ViewManagement;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.System;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using System.Linq;

namespace BooksView
{
    using Windows.Graphics.Display;

    using Windows.UI.Popups;



    public partial class BookViewerPortrait : UserControl, BookView
    {
        /// <summary>
        /// Setting PageProvider loads nothing by itself; pages appear only after JumpToPage.
        /// </summary>
        public static readonly DependencyProperty PageProviderProperty =
                    DependencyProperty.Register("PageProvider", typeof(IPageProvider), typeof(BookViewerPortrait), new PropertyMetadata(null, OnPageProviderChanged));

        /// <summary>
        /// Replacing the transition detaches the old one and attaches the new one to the page
        /// containers, carrying over its fractional position.
        /// </summary>
        public static readonly DependencyProperty PageTransitionProperty =
            DependencyProperty.Register("PageTransition", typeof(PageTransition), typeof(BookViewerPortrait), new PropertyMetadata(null, OnPageTransitionChanged));

        /// <summary>
        /// ChapterIndex and PageIndex share OnPageChanged, so each one whose value changes raises
        /// PageChanged on its own.
        /// </summary>
        public static readonly DependencyProperty ChapterIndexProperty =
            DependencyProperty.Register("ChapterIndex", typeof(int), typeof(BookViewerPortrait), new PropertyMetadata(0, OnPageChanged));

        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(BookViewerPortrait), new PropertyMetadata(0, OnPageChanged));

        /// <summary>
        /// True from Begin of any page animation until its Completed handler runs; taps and new
        /// drags are ignored meanwhile.
        /// </summary>
        bool animationInProgress;
        /// <summary>
        /// Set only when a manipulation starts while no animation is running, and cleared when the
        /// manipulation completes.
        /// </summary>
        bool gestureInProgress;
        /// <summary>
        /// These mirror whether the next and previous ring slots hold a page, and are recomputed
        /// after every load or rebase.
        /// </summary>
        bool canGoNextPage;
        bool canGoPrevPage;
        /// <summary>
        /// Drag distance in page widths, positive toward the next page and clamped to [-1, 1].
        /// </summary>
        double dragFactor;
        /// <summary>
        /// Both bases advance by 1 modulo 3 on a forward turn and by 2 modulo 3 (back one) on a
        /// backward turn. They always move in step, so they hold the same value.
        /// </summary>
        int pageHostBaseIndex;
        int pageConteinerBaseIndex;
        /// <summary>
        /// Indices of the pages loaded into the next and previous slots, so a finished animation
        /// can adopt them without asking the provider again.
        /// </summary>
        int nextPageChapterIndex;
        int nextPagePageIndex;
        int prevPageChapterIndex;
        int prevPagePageIndex;

        /// <summary>
        /// Page element last loaded by JumpToPage; ShowSearchItem searches and draws into it.
        /// </summary>
        Canvas currentCanvas;

        /// <summary>
        /// Ring of page slots: the current page at the base index, the next page at +1 and the
        /// previous page at +2, all modulo 3.
        /// </summary>
        Border[] pageHosts = new Border[3];

        /// <summary>
        /// When true, taps do not turn pages and drags do not move them, but TappEvent still fires.
        /// </summary>
        public bool disableTouch { get; set; }

        public BookViewerPortrait()
        {
            this.InitializeComponent();

            this.disableTouch = false;

            // Slot 0 starts as the current page because both base indices default to 0.
            pageHosts[0] = this.pageHost0;
            pageHosts[1] = this.pageHost1;
            pageHosts[2] = this.pageHost2;

            // ManipulationStarted event is horizontally and vertically constrained
            this.ManipulationMode = ManipulationModes.TranslateX | ManipulationModes.TranslateY;

            //A Page changed
            this.PageChanged += this.OnBookViewerPortraitPageChanged;
        }

        public IPageProvider PageProvider
        {
            get { return (IPageProvider)GetValue(PageProviderProperty); }
            set { SetValue(PageProviderProperty, value); }
        }

        public PageTransition PageTransition
        {
            get { return (PageTransition)GetValue(PageTransitionProperty); }
            set { SetValue(PageTransitionProperty, value); }
        }

        public int ChapterIndex
        {
            get { return (int)GetValue(ChapterIndexProperty); }
            protected set { SetValue(ChapterIndexProperty, value); }
        }

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            protected set { SetValue(PageIndexProperty, value); }
        }

        /// <summary>
        /// Resets any leftover drag and marks the event handled.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs args)
        {
            this.dragFactor = 0;
            args.Handled = true;
            base.OnManipulationStarting(args);
        }

        /// <summary>
        /// Turns a page only when touch is enabled and no drag or animation is running.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs args)
        {
            if (!this.disableTouch)
            {
                if (!this.animationInProgress && !this.gestureInProgress)
                {

                    Point ptTapped = args.GetPosition(this);
                    int xPage = (int)this.pageContainer0.ActualWidth;

                    // The tap zones are the two halves of pageContainer0's width. With width 480,
                    // X = 100 turns back and X = 300 turns forward, while X = 240 exactly, or any
                    // X outside 0..480, does nothing.
                    if (ptTapped.X > 0 && ptTapped.X < xPage / 2)
                    {
                        if (this.canGoPrevPage)
                            this.AnimateToPrevPage();
                    }
                    else if (ptTapped.X > xPage / 2 && ptTapped.X < xPage)
                    {
                        if (this.canGoNextPage)
                            this.AnimateToNextPage();
                    }
                }
            }
            // The host gets every tap, to show its own controls.
            if (this.TappEvent != null)
                this.TappEvent(this, args);

            // Indicate event is handled...
            args.Handled = true;
            base.OnTapped(args);
        }

        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs args)
        {
            this.dragFactor = 0;
            // A manipulation that starts during an animation is not tracked, so its deltas and its
            // release are ignored.
            this.gestureInProgress = !this.animationInProgress;

            if (this.gestureInProgress)
            {
                // A turn is allowed only toward a slot the provider filled.
                this.canGoNextPage = this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child != null;
                this.canGoPrevPage = this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child != null;
            }

            // Indica event is handled...
            args.Handled = true;
            base.OnManipulationStarted(args);
        }

        /// <summary>
        /// Each delta subtracts the horizontal move divided by the page width, so a leftward finger
        /// motion heads toward the next page. With width 400, a 120 px leftward drag gives 0.3.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs args)
        {
            // If animation in progress, ignore...
            if (!this.disableTouch && !this.animationInProgress && this.gestureInProgress)
            {
                // Update drag factor...
                this.dragFactor -= args.Delta.Translation.X / this.pageContainer0.ActualWidth;

                // Native translate (not animated...)
                var min = this.canGoPrevPage ? -1 : 0;
                // The clamp opens to -1 or 1 only where a neighbour exists, so on the first page a
                // rightward drag stays at 0.
                var max = this.canGoNextPage ? 1 : 0;

                // Update transition animator...
                this.dragFactor = Math.Max(min, Math.Min(max, this.dragFactor));
                // The position is the container base plus the drag: base 2 and a drag of 0.3 set
                // 2.3.
                this.PageTransition.FractionalBaseIndex = this.pageConteinerBaseIndex + this.dragFactor;
            }

            // Indicate event is handled...
            args.Handled = true;
            base.OnManipulationDelta(args);
        }

        /// <summary>
        /// The release decides the turn. A drag past 0.3 page widths goes forward, past -0.3 goes
        /// back, and anything in between springs back. With touch disabled, dragFactor stays 0, so
        /// every drag ends in AnimateToSamePage.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            // A drag that began during an animation starts no second one.
            if (this.gestureInProgress)
            {
                if (this.dragFactor > 0.3)
                {
                    this.AnimateToNextPage();
                }
                else if (this.dragFactor < -0.3)
                {
                    this.AnimateToPrevPage();
                }
                else
                {
                    this.AnimateToSamePage();
                }
            }

            // Reste drag positions...
            this.dragFactor = 0;
            this.gestureInProgress = false;

            // Base event processing...
            base.OnManipulationCompleted(e);
        }

        /// <summary>
        /// Animates FractionalBaseIndex to base + 1, then rotates the ring forward. From base 0,
        /// slot 1 becomes current, the old current slot 0 becomes previous, and slot 2, which held
        /// the old previous page, is refilled with the new next page.
        /// </summary>
        private void AnimateToNextPage()
        {
            var animator = new DoubleAnimator
            {
                Target = this.PageTransition,
                Property = PageTransition.FractionalBaseIndexProperty,
                ToValue = this.pageConteinerBaseIndex + 1,
                Duration = this.CalculateFractionalDuration(this.pageConteinerBaseIndex + 1),
                Completed = (sender, args) =>
                {
                    // Rebase...
                    this.pageConteinerBaseIndex = (this.pageConteinerBaseIndex + 1) % 3;
                    this.pageHostBaseIndex = (this.pageHostBaseIndex + 1) % 3;
                    // Snaps the transition onto the new base, so a target of 3 reached from base 2
                    // becomes 0 after the rebase.
                    this.PageTransition.FractionalBaseIndex = this.pageConteinerBaseIndex;

                    // Save prev page information to be able using it on next time called
                    //     animation...
                    this.prevPageChapterIndex = this.ChapterIndex;
                    this.prevPagePageIndex = this.PageIndex;

                    // Set next page and draw the associated page...
                    this.ChapterIndex = this.nextPageChapterIndex;
                    // These assignments raise PageChanged before SetupNextPage refills the slot.
                    // The flags computed in that handler therefore still see the old slot
                    // contents, so they are computed again below.
                    this.PageIndex = this.nextPagePageIndex;

                    // Start populate pages...
                    this.SetupNextPage();

                    // Enable gestures...
                    this.canGoNextPage = this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child != null;
                    this.canGoPrevPage = this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child != null;

                    // Animation done...
                    this.animationInProgress = false;
                }
            };

            // Set before Begin so that taps and new drags are blocked until Completed clears it.
            this.animationInProgress = true;

            animator.Begin();
        }

        /// <summary>
        /// Mirror of AnimateToNextPage. Adding 2 modulo 3 steps back one, so base 0 becomes 2. The
        /// old current page becomes the next page, and SetupPrevPage refills the slot that held the
        /// old next page.
        /// </summary>
        private void AnimateToPrevPage()
        {
            var animator = new DoubleAnimator
            {
                Target = this.PageTransition,
                Property = PageTransition.FractionalBaseIndexProperty,
                ToValue = this.pageConteinerBaseIndex - 1,
                Duration = this.CalculateFractionalDuration(this.pageConteinerBaseIndex - 1),
                Completed = (sender, args) =>
                {
                    // Rebase...
                    this.pageConteinerBaseIndex = (this.pageConteinerBaseIndex + 2) % 3;
                    this.pageHostBaseIndex = (this.pageHostBaseIndex + 2) % 3;
                    this.PageTransition.FractionalBaseIndex = this.pageConteinerBaseIndex;

                    // Save next page info to be able using it on next time called
                    //   animation...
                    this.nextPageChapterIndex = this.ChapterIndex;
                    this.nextPagePageIndex = this.PageIndex;

                    // Update page index and draw the associated page...
                    this.ChapterIndex = this.prevPageChapterIndex;
                    // As in the forward case, PageChanged fires here before the refill, which is
                    // why the flags are updated again after it.
                    this.PageIndex = this.prevPagePageIndex;

                    // Start populate pages...
                    this.SetupPrevPage();

                    // Enable gestures...
                    this.canGoNextPage = this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child != null;
                    this.canGoPrevPage = this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child != null;

                    // Animation done...
                    this.animationInProgress = false;
                }
            };

            this.animationInProgress = true;

            animator.Begin();
        }

        /// <summary>
        /// Springs back to the current base after a short drag; no indices or slots change.
        /// </summary>
        private void AnimateToSamePage()
        {
            var animator = new DoubleAnimator
            {
                Target = this.PageTransition,
                Property = PageTransition.FractionalBaseIndexProperty,
                ToValue = this.pageConteinerBaseIndex,
                Duration = this.CalculateFractionalDuration(this.pageConteinerBaseIndex),
                Completed = (sender, args) => this.animationInProgress = false
            };

            this.animationInProgress = true;

            animator.Begin();
        }

        /// <summary>
        /// The duration scales with the remaining distance. If AnimationDuration is 500 and a
        /// release at 0.4 heads for 1, the delta of 0.6 gives 300 ms; a release exactly on the
        /// target gives zero.
        /// </summary>
        private Duration CalculateFractionalDuration(double fractionalBaseIndexDestination)
        {
            var pageDelta = Math.Abs(fractionalBaseIndexDestination - this.PageTransition.FractionalBaseIndex);
            var animationDuration = pageDelta * this.PageTransition.AnimationDuration;
            var animationTimeSpan = TimeSpan.FromMilliseconds(animationDuration);
            var duration = new Duration(animationTimeSpan);

            return duration;
        }
        /// <summary>
        /// Raised by JumpToPage and by every value change of ChapterIndex or PageIndex.
        /// </summary>
        public event EventHandler PageChanged;

        /// <summary>
        /// Raised on every tap, even when touch is disabled or a turn is running.
        /// </summary>
        public event EventHandler<TappedRoutedEventArgs> TappEvent;

        public SearchMarkInfo m { get; set; }

        /// <summary>
        /// Highlights the first case-insensitive occurrence of m.Words in the first child of
        /// currentCanvas, read as a RichTextBlock. A window of m.Words.Length characters slides
        /// forward one position at a time and is selected and compared. The scan stops at a match
        /// or when the pointer becomes null, and exceptions from Select are swallowed so the scan
        /// continues.
        /// </summary>
        public void ShowSearchItem()
        {
            RichTextBlock richText = null;
            if (this.currentCanvas != null)
            {
                foreach (var child in this.currentCanvas.Children)
                {
                    richText = (RichTextBlock)child;
                    break;
                }

                // Selection is switched on only for the scan, which reads each candidate through
                // Select and SelectedText, and is switched off again at the end.
                richText.IsTextSelectionEnabled = true;
                // Get the text pointers for the range found by the search function.
                TextPointer start = null, end = null;
                TextPointer current = richText.ContentStart;

                // An empty search string skips the scan, so nothing is highlighted.
                if (this.m.Words.Length > 0)
                {
                    // Get the text pointers for the range found by the search function.
                    while (current != null)
                    {
                        try
                        {
                            richText.Select(current, current.GetPositionAtOffset(this.m.Words.Length, LogicalDirection.Forward));
                        }
                        catch (Exception)
                        {
                        }
                        // Set the range to the selected range.

                        // Check to make sure we actually selected something.
                        if (richText.SelectedText.Length != 0)
                        {
                            // Both sides are lowercased, so "Book" matches "book".
                            if (richText.SelectedText.ToLower().Equals(this.m.Words.ToLower()))
                            {
                                start = current;
                                end = current.GetPositionAtOffset(this.m.Words.Length, LogicalDirection.Forward);
                                break;
                            }
                            current = current.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }
                        else
                        {
                            current = current.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }
                    }
                }
                // end points one character past the match, so the union of the two character
                // rectangles runs from the first matched character through the character after the
                // match.
                if (start != null && end != null)
                {
                    // For all the character rectangles in the range, union all the rectangles.
                    Rect boundingRect = start.GetCharacterRect(LogicalDirection.Forward);
                    Rect rect = end.GetCharacterRect(LogicalDirection.Forward);
                    boundingRect.Union(rect);

                    // Create rectangle element to "highlight" the found search text.
                    if (!boundingRect.IsEmpty)
                    {
                        Rectangle highlightRect = new Rectangle();
                        // With alpha 127 of 255, the fill is about half transparent. The rectangle
                        // is added as the last canvas child and is not removed by this method.
                        highlightRect.Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(127, 42, 212, 212));
                        highlightRect.Width = boundingRect.Width;
                        highlightRect.Height = boundingRect.Height;
                        Canvas.SetLeft(highlightRect, boundingRect.Left);
                        Canvas.SetTop(highlightRect, boundingRect.Top);
                        currentCanvas.Children.Add(highlightRect);
                    }

                }
                richText.IsTextSelectionEnabled = false;
            }
        }
        /// <summary>
        /// On resize, a loaded book is reflowed. All three slots are cleared, the ring is reset to
        /// slot 0, and JumpToPage reloads the same chapter and page at the new size. While the
        /// current slot is empty, the method returns without doing anything.
        /// </summary>
        private void OnManipulationGridSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // If existing pages...
            if (this.pageHosts[this.pageHostBaseIndex].Child == null)
                return;

            for (int index = 0; index < 3; index++)
            {
                // Clear...
                this.pageHosts[index].Child = null;
            }

            // Both bases are reset together, keeping them equal.
            this.pageHostBaseIndex = 0;
            this.pageConteinerBaseIndex = 0;
            this.JumpToPage(this.ChapterIndex, this.PageIndex);
        }

        /// <summary>
        /// Loads the given page into the current slot and fetches its neighbours. Returns false
        /// without loading when there is no provider, the book has no chapters, the provider
        /// returns null, or land_orientation was 1. In that last case the flag is reset to 0, so
        /// only one call is skipped. PageChanged is raised before every check except the provider
        /// check.
        /// </summary>
        public bool JumpToPage(int chapterIndex, int pageIndex)
        {
            // If no provider, ignore...
            if (this.PageProvider == null)
                return false;


            // If pag change event, run it!
            if (this.PageChanged != null)
                this.PageChanged(this, EventArgs.Empty);

            // Setup custom page size...
            this.PageProvider.SetPageSize(new Size(this.pageHosts[0].ActualWidth, this.pageHosts[0].ActualHeight));

            // Size, read from slot 0, and font reach the provider before any GetPage call.
            this.PageProvider.SetFont(this.FontFamily, this.FontSize, this.Foreground);

            // Book...
            if (this.PageProvider.Book.Chapters.Count == 0) return false;

            //Check orientation
            if (this.PageProvider.Book.land_orientation == 1)
            {
                this.PageProvider.Book.land_orientation = 0;
                return false;
            }
            this.PageProvider.Book.land_orientation = 0;

            // Assign...
            this.ChapterIndex = chapterIndex;
            // Changing either index here raises PageChanged again through OnPageChanged.
            this.PageIndex = pageIndex;

            // Get page from provider...
            var pageElement = this.PageProvider.GetPage(this.ChapterIndex, this.PageIndex);

            // Check...
            if (pageElement != null)
            {
                // A page element that is not a Canvas makes this cast throw.
                this.currentCanvas = (Canvas)pageElement;
                // Assign...
                this.pageHosts[this.pageHostBaseIndex].Child = pageElement;

                // Update state...
                this.SetupNextPage();
                // The neighbours are fetched after the indices are assigned, so they start from
                // the new ChapterIndex and PageIndex.
                this.SetupPrevPage();

                // Reset positions...
                this.PageTransition.FractionalBaseIndex = this.pageConteinerBaseIndex;

                // Enable gestures...
                this.canGoNextPage = this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child != null;
                this.canGoPrevPage = this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child != null;
                // Base...
                return true;
            }

            // Not done...
            return false;
        }

        /// <summary>
        /// The next page is page + 1 in the same chapter. If the provider returns null there, page
        /// 0 of the following chapter is tried. If that is null too, the slot is emptied, which
        /// disables forward turns, and the stored indices still name the attempted chapter.
        /// </summary>
        private void SetupNextPage()
        {
            this.nextPageChapterIndex = this.ChapterIndex;
            this.nextPagePageIndex = this.PageIndex + 1;
            var nextPageElement = this.PageProvider.GetPage(this.nextPageChapterIndex, this.nextPagePageIndex);

            // Check...
            if (nextPageElement == null)
            {
                this.nextPageChapterIndex += 1;
                this.nextPagePageIndex = 0;
                nextPageElement = this.PageProvider.GetPage(this.nextPageChapterIndex, this.nextPagePageIndex);
            }

            // Assign...
            this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child = nextPageElement;
        }

        /// <summary>
        /// The previous page is page - 1 in the same chapter. From page 0, it is the last page of
        /// the preceding chapter, whose index QueryLastPage writes into prevPagePageIndex; chapter
        /// 3, page 0 asks for chapter 2. On page 0 of chapter 0, the slot is emptied, which
        /// disables backward turns.
        /// </summary>
        private void SetupPrevPage()
        {
            this.prevPageChapterIndex = this.ChapterIndex;
            this.prevPagePageIndex = this.PageIndex - 1;
            FrameworkElement prevPageElement = null;

            if (this.prevPagePageIndex != -1)
            {
                prevPageElement = this.PageProvider.GetPage(this.prevPageChapterIndex, this.prevPagePageIndex);
            }
            else if (this.prevPageChapterIndex != 0)
            {
                this.prevPageChapterIndex -= 1;
                prevPageElement = this.PageProvider.QueryLastPage(this.prevPageChapterIndex, out this.prevPagePageIndex);
            }

            // Assign...
            this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child = prevPageElement;
        }

        /// <summary>
        /// Applies the background to the control and to all three page containers. The foreground
        /// is passed to the provider by SetFont in JumpToPage and initPageProvider.
        /// </summary>
        public void initColor(Windows.UI.Xaml.Media.SolidColorBrush back, Windows.UI.Xaml.Media.SolidColorBrush foreg)
        {
            this.Background = back;
            this.Foreground = foreg;
            this.pageContainer0.Background = back;
            this.pageContainer1.Background = back;
            this.pageContainer2.Background = back;
        }
        /// <summary>
        /// The provider receives the new font on the next JumpToPage or initPageProvider.
        /// </summary>
        public void initFont(String fontFamily, double fontsize)
        {
            this.FontFamily = new Windows.UI.Xaml.Media.FontFamily(fontFamily);
            this.FontSize = fontsize;
        }

        /// <summary>
        /// Sends the slot size and font to the provider without loading a page, the same first
        /// steps JumpToPage takes.
        /// </summary>
        public void initPageProvider()
        {
            if (this.PageProvider == null)
                return;

            this.PageProvider.SetPageSize(new Size(this.pageHosts[0].ActualWidth, this.pageHosts[0].ActualHeight));

            this.PageProvider.SetFont(this.FontFamily, this.FontSize, this.Foreground);
        }

        private static void OnPageProviderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        private static void OnPageTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BookViewerPortrait).OnPageTransitionChanged((PageTransition)args.OldValue, (PageTransition)args.NewValue);
        }

        /// <summary>
        /// The fractional position carries over from the old transition; with no old transition,
        /// the new one starts at -1. The new transition is attached to the layout root and to all
        /// three page containers.
        /// </summary>
        private void OnPageTransitionChanged(PageTransition oldPageTransition, PageTransition newPageTransition)
        {
            double fractionalBaseIndexToSet = -1;

            if (oldPageTransition != null)
            {
                fractionalBaseIndexToSet = oldPageTransition.FractionalBaseIndex;
                oldPageTransition.Detach();
            }

            if (newPageTransition != null)
            {
                newPageTransition.Attach(this.LayoutRoot, this.pageContainer0, this.pageContainer1, this.pageContainer2);
                newPageTransition.FractionalBaseIndex = fractionalBaseIndexToSet;
            }
        }

        /// <summary>
        /// Only when both indices are within range, writes them back into the book and shows the
        /// title and a 1-based page number counted across chapters. With earlier chapters of 10 and
        /// 12 pages, page index 4 of chapter 2 gives 10 + 12 + 4 + 1 = 27.
        /// </summary>
        private void OnBookViewerPortraitPageChanged(object sender, EventArgs args)
        {
            BookInfo book = this.PageProvider.Book;
            int chapterIndex = this.ChapterIndex;
            int pageIndex = this.PageIndex;
            if (chapterIndex < book.Chapters.Count &&
                pageIndex < book.Chapters[chapterIndex].Pages_r.Count
                )
            {
                book.CurrentChapterIndex = this.ChapterIndex;
                book.CurrentPageIndex = this.PageIndex;

                int currentPage = 0;
                for (int i = 0; i < book.CurrentChapterIndex; i++)
                {
                    currentPage += book.Chapters.ElementAt(i).Pages_r.Count;
                }
                currentPage += book.CurrentPageIndex;
                currentPage += 1;

                this.TitleBook.Text = book.TitleBook;
                this.NumberPage2.Text = currentPage.ToString();
            }
            // The flags are refreshed even when the indices are out of range.
            this.canGoNextPage = this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child != null;
            this.canGoPrevPage = this.pageHosts[(this.pageHostBaseIndex + 2) % 3].Child != null;
        }

        /// <summary>
        /// Empties the current and next slots; the previous slot keeps its page.
        /// </summary>
        public void clearScreen()
        {
            // Assign...
            this.pageHosts[this.pageHostBaseIndex].Child = null;
            this.pageHosts[(this.pageHostBaseIndex + 1) % 3].Child = null;

        }

        /// <summary>
        /// The framework calls this only when the value actually changes, so setting the same index
        /// again raises nothing.
        /// </summary>
        private static void OnPageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BookViewerPortrait self = obj as BookViewerPortrait;

            if (self.PageChanged != null)
                self.PageChanged(self, EventArgs.Empty);
        }
        
    }
}
