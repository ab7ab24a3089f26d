/*
 * Shows a book as two-page spreads and turns them by tap, by drag or by a direct jump. Six page
 * hosts form a ring: the host at pageHostBaseIndex and the one after it hold the visible left and
 * right pages, base+2 and base+3 hold the following spread, and base+4 and base+5 hold the
 * preceding one. JumpToPage fills the visible spread, then SetupNextPage and SetupPrevPage preload
 * the neighbouring spreads. After each animated turn the ring rotates by two hosts, and only the
 * spread on the far side is reloaded. ChapterIndex and PageIndex track the right-hand page, and
 * each change of their values raises PageChanged, which refreshes the title and the page numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

using Book = BooksView.BookInfo;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkID=234236

namespace BooksView
{
	public partial class BookViewer : UserControl, BookView
	{
		/// <summary>
		/// Changing the provider runs OnPageProviderChanged, which does nothing, so a new provider
		/// shows nothing until JumpToPage is called.
		/// </summary>
		public static readonly DependencyProperty PageProviderProperty = 
			DependencyProperty.Register(
				"PageProvider",
				typeof(IPageProvider),
				typeof(BookViewer),
				new PropertyMetadata(null, OnPageProviderChanged));

		public static readonly DependencyProperty PageTransitionProperty = 
			DependencyProperty.Register(
				"PageTransition", 
				typeof(PageTransition), 
				typeof(BookViewer),
				new PropertyMetadata(null, OnPageTransitionChanged));

		/// <summary>
		/// ChapterIndex and PageIndex share OnPageChanged, so changing either one raises
		/// PageChanged.
		/// </summary>
		public static readonly DependencyProperty ChapterIndexProperty = 
			DependencyProperty.Register(
				"ChapterIndex",
				typeof(int),
				typeof(BookViewer),
				new PropertyMetadata(0, OnPageChanged));				

		public static readonly DependencyProperty PageIndexProperty = 
			DependencyProperty.Register(
				"PageIndex",
				typeof(int),
				typeof(BookViewer),
				new PropertyMetadata(0, OnPageChanged));		
        
		/// <summary>
		/// Ring of six hosts, addressed relative to pageHostBaseIndex modulo 6, with two hosts for
		/// each spread.
		/// </summary>
		Border[] pageHosts = new Border[6];
		bool animationInProgress;
		bool gestureInProgress;
		
		/// <summary>
		/// True when the host at base+2 (next spread) or base+4 (previous spread) has a child; taps
		/// and drags toward a side are allowed only when its flag is set.
		/// </summary>
		bool canGoNextPage;
		bool canGoPrevPage;
		/// <summary>
		/// Fraction of a page width dragged in the current gesture: positive toward the next
		/// spread, negative toward the previous one, clamped to -1..1.
		/// </summary>
		double dragFactor;
		
		/// <summary>
		/// pageHostBaseIndex starts at 0 and moves by 2 or 4 modulo 6, so it is always 0, 2 or 4;
		/// pageConteinerBaseIndex moves one step modulo 3 for each spread.
		/// </summary>
		int pageHostBaseIndex;
		int pageConteinerBaseIndex;
		
		/// <summary>
		/// After SetupNextPage these point at the right page of the next spread, and a forward turn
		/// adopts them as the current position.
		/// </summary>
		int nextPageChapterIndex;
		int nextPagePageIndex;
		
		/// <summary>
		/// After SetupPrevPage these point at the right page of the previous spread, or at its left
		/// page if that left page was null.
		/// </summary>
		int prevPageChapterIndex;
		int prevPagePageIndex;

        /// <summary>
        /// Backing delegate for PageChanged; JumpToPage and OnPageChanged invoke it directly.
        /// </summary>
        private EventHandler PageChangedHandler;
        /// <summary>
        /// Blocks taps and drag movement; a drag made while it is set leaves dragFactor at 0, so on
        /// release the view only springs back.
        /// </summary>
        public bool disableTouch { get; set; }

        public event EventHandler PageChanged
        {
            add
            {
                    PageChangedHandler =
                        (EventHandler)Delegate.Combine(PageChangedHandler, value);
              
            }
            remove
            {
                    PageChangedHandler =
                        (EventHandler)Delegate.Remove(PageChangedHandler, value);
              
            }
        }

        /// <summary>
        /// Search mark whose Words text ShowSearchItem highlights.
        /// </summary>
        public SearchMarkInfo m { get; set; }

        /// <summary>
        /// Left and right page canvases, set only in JumpToPage.
        /// </summary>
        Canvas currentCanvas;
        Canvas currentCanvas2;
  
        /// <summary>
        /// Highlights the first case-insensitive match of m.Words on each of the two canvases by
        /// overlaying a rectangle. It checks each text position in turn, selecting Words.Length
        /// characters from that position and comparing the selection with the search text.
        /// </summary>
        public void ShowSearchItem()
        {
            RichTextBlock rtb = null;
            if (currentCanvas != null)
            {

                
                // Only the first child is examined, and it is expected to be the page's
                // RichTextBlock.
                foreach (var item in currentCanvas.Children)
                {
                    rtb = item as RichTextBlock;
                    break;
                }

                // Text selection is turned on for the scan, because the comparison reads
                // SelectedText, and is turned off again at the end.
                rtb.IsTextSelectionEnabled = true;

                TextPointer tps = null;
                TextPointer tpe = null;
                
                TextPointer p = rtb.ContentStart;

                if (m.Words.Length > 0)
                {
                    while (p != null)
                    {
                        // A Select that fails near the end of the text is ignored, and the scan
                        // moves on by one position.
                        try
                        {
                            rtb.Select(p, p.GetPositionAtOffset(m.Words.Length, LogicalDirection.Forward));
                        }
                        catch (Exception)
                        {

                        }
                        if (rtb.SelectedText.Length != 0)
                        {
                            
                            // ToLower on both sides makes the match case-insensitive; the loop
                            // stops at the first match, so later occurrences are not marked.
                            if (rtb.SelectedText.ToLower().Equals(m.Words.ToLower()))
                            {
                                
                                tps = p;
                                tpe = p.GetPositionAtOffset(m.Words.Length, LogicalDirection.Forward);
                                break;

                            }
                            p = p.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }
                        else
                        {
                            p = p.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }

                    }

                }

                if (tps != null && tpe != null)
                {
                    var startrect = tps.GetCharacterRect(LogicalDirection.Forward);
                    var endrect = tpe.GetCharacterRect(LogicalDirection.Forward);
                    // The union of the first and last character boxes gives one bounding
                    // rectangle, which covers whole lines when the match wraps.
                    startrect.Union(endrect);
                    if (!startrect.IsEmpty)
                    {
                        var rect = new Rectangle();

                        // Alpha 127 of 255 leaves the text under the highlight readable.
                        rect.Fill = new SolidColorBrush(Color.FromArgb(127, 42, 212, 212));

                        rect.Width = startrect.Width;
                        rect.Height = startrect.Height;
                        Canvas.SetLeft(rect, startrect.Left);
                        Canvas.SetTop(rect, startrect.Top);
                        currentCanvas.Children.Add(rect);
                    }
                }

                rtb.IsTextSelectionEnabled = false;
            }

            rtb = null;
            // Same scan and highlight for the right-hand page.
            if (currentCanvas2 != null)
            {
                foreach (var item in currentCanvas2.Children)
                {
                    rtb = item as RichTextBlock;
                    break;
                }

                rtb.IsTextSelectionEnabled = true;

                TextPointer tps2 = null;
                TextPointer tpe2 = null;
                TextPointer p2 = rtb.ContentStart;

                if (m.Words.Length > 0)
                {
                    while (p2 != null)
                    {
                        try
                        {
                            rtb.Select(p2, p2.GetPositionAtOffset(m.Words.Length, LogicalDirection.Forward));
                        }
                        catch (Exception)
                        {

                        }
                        if (rtb.SelectedText.Length != 0)
                        {
                            if (rtb.SelectedText.ToLower().Equals(m.Words.ToLower()))
                            {
                                tps2 = p2;
                                tpe2 = p2.GetPositionAtOffset(m.Words.Length, LogicalDirection.Forward);
                                break;

                            }
                            p2 = p2.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }
                        else
                        {
                            p2 = p2.GetPositionAtOffset(1, LogicalDirection.Forward);
                        }

                    }

                }

                if (tps2 != null && tpe2 != null)
                {
                    var startrect = tps2.GetCharacterRect(LogicalDirection.Forward);
                    var endrect = tpe2.GetCharacterRect(LogicalDirection.Forward);
                    startrect.Union(endrect);
                    if (!startrect.IsEmpty)
                    {
                        var rect = new Rectangle();

                        rect.Fill = new SolidColorBrush(Color.FromArgb(127, 42, 212, 212));

                        rect.Width = startrect.Width;
                        rect.Height = startrect.Height;
                        Canvas.SetLeft(rect, startrect.Left);
                        Canvas.SetTop(rect, startrect.Top);
                        currentCanvas2.Children.Add(rect);
                    }
                }

                rtb.IsTextSelectionEnabled = false;
            }
        }

        public BookViewer()
        {
            this.InitializeComponent();
            this.disableTouch = false;

            pageHosts[0] = pageHost0;
            pageHosts[1] = pageHost1;
            pageHosts[2] = pageHost2;
            pageHosts[3] = pageHost3;
            pageHosts[4] = pageHost4;
            pageHosts[5] = pageHost5;
			
            // Enables both translation axes so this control receives the drag gestures handled
            // below.
            this.ManipulationMode = ManipulationModes.TranslateY | ManipulationModes.TranslateX;
            
            // Keeps the title, the page numbers and the canGo flags in step with every page
            // change.
            this.PageChanged += OnBookViewerPageChanged;
        }
        
        public IPageProvider PageProvider
		{
			set { this.SetValue(PageProviderProperty, value); }
			get { return (IPageProvider)this.GetValue(PageProviderProperty); }
		}

		public PageTransition PageTransition
		{
			set { this.SetValue(PageTransitionProperty, value); }
			get { return (PageTransition)this.GetValue(PageTransitionProperty); }
		}
		
		public int ChapterIndex
		{
			protected set { this.SetValue(ChapterIndexProperty, value); }
			get { return (int)this.GetValue(ChapterIndexProperty); }
		}
		
		public int PageIndex
		{
			protected set { this.SetValue(PageIndexProperty, value); }
			get { return (int)this.GetValue(PageIndexProperty); }
		}
        
		/// <summary>
		/// When the size changes, pages must be laid out again at the new size. All hosts are
		/// cleared and the current position is reloaded; nothing happens while the visible host is
		/// still empty.
		/// </summary>
		void OnManipulationGridSizeChanged(object sender, SizeChangedEventArgs args)
		{
			if (pageHosts[pageHostBaseIndex].Child == null)
				return;
			
			for (int i = 0; i < 6; i++) {
				pageHosts[i].Child = null;
			}
			
			// The ring restarts at host 0 and container 0, so JumpToPage fills hosts 0 to 5 from
			// scratch.
			pageHostBaseIndex = 0;
			pageConteinerBaseIndex = 0;
			
			this.JumpToPage(ChapterIndex, PageIndex);
		}

        /// <summary>
        /// Shows the spread that contains the given page and preloads both neighbouring spreads. It
        /// returns false when there is no provider, when there are no chapters, when
        /// land_orientation was 0, or when the left page is null. On success ChapterIndex and
        /// PageIndex point at the right page.
        /// </summary>
        public bool JumpToPage(int chapterIndex, int pageIndex)
        {
            if (this.PageProvider == null)
                return false;

            if (this.PageChangedHandler != null)
            {
                this.PageChangedHandler(this, EventArgs.Empty);
            }
            // Every host takes the size of host 0.
            this.PageProvider.SetPageSize(
                new Windows.Foundation.Size(
                pageHosts[0].ActualWidth, pageHosts[0].ActualHeight));
            this.PageProvider.SetFont(
                this.FontFamily, this.FontSize, this.Foreground);

            if (this.PageProvider.Book.Chapters.Count == 0)
            {
                return false;
            }

            // A call made while land_orientation is 0 only sets it to 1 and returns false; the
            // next call goes on to load pages.
            if (this.PageProvider.Book.land_orientation == 0)
            {
                this.PageProvider.Book.land_orientation = 1;

                 return false;
            }
            else
                this.PageProvider.Book.land_orientation = 1;
            // k is the 1-based position of the target page across the whole book, counted from the
            // Pages_r counts of earlier chapters.
            int k = 0;
            for (int i = 0; i < chapterIndex; i++)
            {
                k += PageProvider.Book.Chapters[i].Pages_r.Count;
            }
            k += pageIndex;
            

            k += 1;

            ChapterIndex = chapterIndex;
            PageIndex = pageIndex;
            // An even k means the target is a right-hand page, so the position steps back one page
            // to the left page. Example: with 5 pages in chapter 0, chapter 1 page 0 gives k = 6,
            // which moves to the last page of chapter 0.
            if (k % 2 == 0)
            {
                if (PageIndex == 0)
                {
                    if (ChapterIndex > 0)
                    {
                        ChapterIndex = ChapterIndex - 1;
                        PageIndex = PageProvider.GetLastPage(ChapterIndex);
                    }
                }
                else
                {
                    PageIndex = PageIndex - 1;
                }
            }
            // The provider's pages are expected to be Canvas elements, because ShowSearchItem
            // searches their children.
            FrameworkElement element = PageProvider.GetPage(ChapterIndex, PageIndex);
        

            if (element != null)
            {
                currentCanvas = (Canvas)element;
                pageHosts[pageHostBaseIndex].Child = element;
                // The position now moves to the right page, and it stays there as the tracked page
                // of the spread.
                PageIndex = PageIndex + 1;
                FrameworkElement element2 = PageProvider.GetPage(ChapterIndex, PageIndex);

                // A null right page means the chapter has ended, so the right page is page 0 of
                // the next chapter.
                if (element2 == null)
                {
                    this.ChapterIndex = this.ChapterIndex + 1;
                    this.PageIndex = 0;
                    element2 = PageProvider.GetPage(ChapterIndex, PageIndex);
                }

                currentCanvas2 = (Canvas)element2;
                pageHosts[(pageHostBaseIndex + 1) % 6].Child = element2;

                SetupNextPage();
                SetupPrevPage();
                
                // Snaps the transition to the current container, so no turn appears part-done.
                this.PageTransition.FractionalBaseIndex = pageConteinerBaseIndex;
                this.canGoNextPage = pageHosts[(pageHostBaseIndex + 2) % 6].Child != null;
                this.canGoPrevPage = pageHosts[(pageHostBaseIndex + 4) % 6].Child != null;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the right page of the next spread into base+3, rolling over to the next chapter on
        /// a null page.
        /// </summary>
        private void SetupNextTwoPage()
        {
            nextPagePageIndex++;
            FrameworkElement element = PageProvider.GetPage(nextPageChapterIndex, nextPagePageIndex);
            if (element == null)
            {
                nextPageChapterIndex++;
                nextPagePageIndex = 0;
                element = PageProvider.GetPage(nextPageChapterIndex, nextPagePageIndex);
            }
            pageHosts[(pageHostBaseIndex + 3) % 6].Child = element;
        }

        /// <summary>
        /// Loads the left page of the next spread, the page after the current right page, into
        /// base+2, then its right page.
        /// </summary>
        private void SetupNextPage()
        {
            nextPageChapterIndex = ChapterIndex;
            nextPagePageIndex = PageIndex + 1;
            FrameworkElement element = PageProvider.GetPage(nextPageChapterIndex, nextPagePageIndex);
            if (element == null)
            {
                nextPageChapterIndex++;
                nextPagePageIndex = 0;
                element = PageProvider.GetPage(nextPageChapterIndex, nextPagePageIndex);
            }
            pageHosts[(pageHostBaseIndex + 2) % 6].Child = element;
            SetupNextTwoPage();
        }

        /// <summary>
        /// Loads the right page of the previous spread into base+5, using the same chapter rollover
        /// as the forward case.
        /// </summary>
        private void SetupPrevTwoPage()
        {
            prevPagePageIndex++;
            FrameworkElement element = PageProvider.GetPage(prevPageChapterIndex, prevPagePageIndex);
            if (element == null)
            {
                prevPageChapterIndex++;
                prevPagePageIndex = 0;
                element = PageProvider.GetPage(prevPageChapterIndex, prevPagePageIndex);
            }
            pageHosts[(pageHostBaseIndex + 5) % 6].Child = element;

        }

        /// <summary>
        /// The previous spread's left page lies three pages before the current right page. Within
        /// the chapter that is PageIndex - 3; otherwise it is located by its position in the whole
        /// book.
        /// </summary>
        private void SetupPrevPage()
        {
            prevPageChapterIndex = ChapterIndex;
            prevPagePageIndex = PageIndex - 3;
            FrameworkElement element = null;
            if (prevPagePageIndex >= 0)
            {
                element = PageProvider.GetPage(prevPageChapterIndex, prevPagePageIndex);
            }
            else
            {
                // k = (pages before this chapter) + PageIndex - 2 is the 1-based position of that
                // page. Example: chapter 0 has 5 pages and the right page is chapter 1 page 1;
                // then k = 4, which gives chapter 0 page 3.
                int k = 0;
                for (int i = 0; i < ChapterIndex; i++)
                {
                    k += PageProvider.Book.Chapters[i].Pages_r.Count;
                }
				k += this.PageIndex;
                k = k - 2;
                int s = 0;
                int j = 0;
                int jj = 0;
                bool found = false;
                // Counts pages in book order until the k-th page, leaving its chapter in j and its
                // in-chapter index in jj.
                foreach (ChapterInfo chap in PageProvider.Book.Chapters)
                {
                    jj = 0;
                    foreach (PageInfo page in chap.Pages_r)
                    {
                        s = s + 1;

                        if (k == s)
                        {
                            found = true;
                            break;
                        }
                        else
                        {
                            jj = jj + 1;
                        }
                    }

                    if (found == true)
                    {
                        break;
                    }
                    else
                    {
                        j = j + 1;
                    }
                }
                // If k is below 1, nothing matches: j ends at the chapter count and jj at the last
                // chapter's page count.
                prevPageChapterIndex = j;
                prevPagePageIndex = jj;
                element = PageProvider.GetPage(prevPageChapterIndex, prevPagePageIndex);

            }
            pageHosts[(pageHostBaseIndex + 4) % 6].Child = element;
            // The right page is loaded only when a left page exists; otherwise base+5 keeps its
            // old child.
            if (element != null)
            {

                SetupPrevTwoPage();

            }
        }
        
        /// <summary>
        /// Each gesture starts with no drag offset and does not reach parent elements.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs args)
		{
			this.dragFactor = 0;
            args.Handled = true;
			base.OnManipulationStarting(args);
		}
		
		/// <summary>
		/// A tap on the left half turns back and a tap on the right half turns forward, except
		/// during an animation or a drag. A tap exactly on the midpoint or at the edges does
		/// nothing.
		/// </summary>
		protected override void OnTapped(TappedRoutedEventArgs args)
		{
			if (!disableTouch && !animationInProgress && !gestureInProgress)
			{
				var pt = args.GetPosition(this);
				
				int pageWidth = (int)pageContainer0.ActualWidth;
				
				if (pt.X > 0 && pt.X < pageWidth / 2) {
					if (canGoPrevPage)
						AnimateToPrevPage();
				} else if (pt.X > pageWidth / 2 && pt.X < pageWidth) {
					if (canGoNextPage)
						AnimateToNextPage();
				}
			}
			args.Handled = true; 
			base.OnTapped(args);
		}
		
		protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs args)
		{
			this.dragFactor = 0;
			// A drag that starts while an animation runs does not count as a gesture, so it
			// neither moves nor turns the page.
			this.gestureInProgress = !animationInProgress;
			
			if (gestureInProgress){
				canGoNextPage = pageHosts[(pageHostBaseIndex + 2) % 6].Child != null;
				canGoPrevPage = pageHosts[(pageHostBaseIndex + 4) % 6].Child != null;
			}
			
            // Set the Handled flag to true so manipulation events aren't passed parent
            args.Handled = true;
            base.OnManipulationStarted(args);
		}


        /// <summary>
        /// Moves the transition with the finger. The deltas are incremental and build up in
        /// dragFactor; for example, a 200-pixel leftward move on an 800-pixel page adds 0.25. The
        /// bounds are 0 on a side where no turn is possible.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs args)
        {
            if (!disableTouch && gestureInProgress)
            {
                double pageWidth = pageContainer0.ActualWidth;
                double factor = dragFactor - args.Delta.Translation.X/pageWidth;
                double topLimit = canGoNextPage ? 1 : 0;
                double bottomLimit = canGoPrevPage ? -1 : 0;
                dragFactor = System.Math.Max(bottomLimit, System.Math.Min(topLimit, factor));
                PageTransition.FractionalBaseIndex = pageConteinerBaseIndex + dragFactor;
            }

            // Set the Handled flag to true so manipulation events aren't passed parent
            args.Handled = true;

            base.OnManipulationDelta(args);
        }
	
		protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
		{
			// A drag must pass 30 percent of the page width to turn the page; anything shorter
			// springs back. A drag that began during an animation starts none.
			if (gestureInProgress) {
				if (dragFactor > 0.3)
					AnimateToNextPage();
				else {
					if (dragFactor < -0.3)
						AnimateToPrevPage();
					else
						AnimateToSamePage();
					dragFactor = 0;
				}
			}
			
			// Cleared even when the gesture did not count, so the next tap is accepted.
			gestureInProgress = false;
			base.OnManipulationCompleted(e);
		}

		/// <summary>
		/// Animates FractionalBaseIndex one container forward. When the animation ends, both ring
		/// indices rotate, the old spread becomes the previous spread, and only the new next spread
		/// is loaded.
		/// </summary>
		void AnimateToNextPage()
        {
            DoubleAnimator animator = new DoubleAnimator
			{
				Target = this.PageTransition,
				Property = PageTransition.FractionalBaseIndexProperty,
				ToValue = pageConteinerBaseIndex + 1,
				Duration = this.CalculateFractionalDuration(pageConteinerBaseIndex + 1),
				Completed = delegate(object sender, EventArgs args){
                   
                    // Example: container 2 and host 4 become container 0 and host 0. The new
                    // base+4 and base+5 are the hosts of the spread just left, so they need no
                    // reload.
                    pageConteinerBaseIndex = (pageConteinerBaseIndex + 1) % 3;
                    pageHostBaseIndex = (pageHostBaseIndex + 2) % 6;

                    this.PageTransition.FractionalBaseIndex = pageConteinerBaseIndex;

                    // The old right page becomes the previous spread's tracked page, which matches
                    // what SetupPrevPage would have left.
                    prevPageChapterIndex = ChapterIndex;
                    prevPagePageIndex = PageIndex;

                    ChapterIndex = nextPageChapterIndex;
                    PageIndex = nextPagePageIndex;

                    SetupNextPage();

                    this.canGoNextPage = pageHosts[(pageHostBaseIndex + 2) % 6].Child != null;
                    this.canGoPrevPage = pageHosts[(pageHostBaseIndex + 4) % 6].Child != null;

                    this.animationInProgress = false;
				}};
            this.animationInProgress = true;
			animator.Begin();
		}

        /// <summary>
        /// Mirror of the forward turn: adding 2 modulo 3 and 4 modulo 6 steps both ring indices
        /// back by one spread, the old spread becomes the next spread, and only the new previous
        /// spread is loaded.
        /// </summary>
        void AnimateToPrevPage()
        {
            DoubleAnimator animator = new DoubleAnimator
			{
				Target = this.PageTransition,
				Property = PageTransition.FractionalBaseIndexProperty,
				ToValue = pageConteinerBaseIndex - 1,
				Duration = this.CalculateFractionalDuration(pageConteinerBaseIndex - 1),
				Completed = delegate(object sender, EventArgs args){
									
                    pageConteinerBaseIndex = (pageConteinerBaseIndex + 2) % 3;
                    pageHostBaseIndex = (pageHostBaseIndex + 4) % 6;

                    this.PageTransition.FractionalBaseIndex = pageConteinerBaseIndex;

                    nextPageChapterIndex = ChapterIndex;
                    nextPagePageIndex = PageIndex;

                    ChapterIndex = prevPageChapterIndex;
                    PageIndex = prevPagePageIndex;

                    SetupPrevPage();

                    this.canGoNextPage = pageHosts[(pageHostBaseIndex + 2) % 6].Child != null;
                    this.canGoPrevPage = pageHosts[(pageHostBaseIndex + 4) % 6].Child != null;
                    
                    this.animationInProgress = false;
				}};
            this.animationInProgress = true;
            animator.Begin();
        }
        
		/// <summary>
		/// Springs the transition back to the current container after a short drag.
		/// </summary>
		void AnimateToSamePage()
        {
            DoubleAnimator animator = new DoubleAnimator
			{
				Target = this.PageTransition,
				Property = PageTransition.FractionalBaseIndexProperty,
				ToValue = pageConteinerBaseIndex,
				Duration = this.CalculateFractionalDuration(pageConteinerBaseIndex),
				Completed = delegate(object sender, EventArgs args){
                    this.animationInProgress = false;
				}};
            this.animationInProgress = true;
			animator.Begin();
		}
		
		/// <summary>
		/// Duration scales with the remaining distance. Example: after a 0.4 drag forward with
		/// AnimationDuration at 500, the remaining 0.6 of a step takes 300 ms.
		/// </summary>
		Windows.UI.Xaml.Duration CalculateFractionalDuration(double fractionalBaseIndexDestination)
		{
			double stepsToBeCompleted = System.Math.Abs(
				fractionalBaseIndexDestination - PageTransition.FractionalBaseIndex);
			double milliseconds = stepsToBeCompleted * PageTransition.AnimationDuration;
			TimeSpan span = TimeSpan.FromMilliseconds(milliseconds);
			
			return new Windows.UI.Xaml.Duration(span);
		}
		
        /// <summary>
        /// Moves the containers from the old transition to the new one and keeps its
        /// FractionalBaseIndex; the first transition starts at -1.
        /// </summary>
        private void OnPageTransitionChanged(PageTransition oldPageTransition, PageTransition newPageTransition)
        {
			double oldFBI = -1;
			
            if (oldPageTransition != null)
			{
				oldFBI = oldPageTransition.FractionalBaseIndex;
                oldPageTransition.Detach();
			}

            if (newPageTransition != null)
			{
				newPageTransition.Attach(LayoutRoot, pageContainer0, pageContainer1, pageContainer2);
				newPageTransition.FractionalBaseIndex = oldFBI;
			}
        }
		
		/// <summary>
		/// Applies the colours to the control and to all three page containers.
		/// </summary>
		public void initColor(SolidColorBrush back, SolidColorBrush foreg)
		{
			Background = back;
			Foreground = foreg;

			pageContainer0.Background = back;
			pageContainer1.Background = back;
			pageContainer2.Background = back;
		}
		
		public void initFont(string fontFamily, double fontsize)
		{
			FontFamily = new FontFamily(fontFamily);
			FontSize = fontsize;
		}
		
		/// <summary>
		/// Passes the current size and font to the provider without loading any page.
		/// </summary>
		public void initPageProvider()
		{
			if (this.PageProvider == null)
				return;
			
			this.PageProvider.SetPageSize(
                new Windows.Foundation.Size(
                pageHosts[0].ActualWidth, pageHosts[0].ActualHeight));
            this.PageProvider.SetFont(
                this.FontFamily, this.FontSize, this.Foreground);
		}

        /// <summary>
        /// Empties the two visible hosts; pageHostBaseIndex is always even, so base+1 stays within
        /// the array.
        /// </summary>
        public void clearScreen()
        {
            pageHosts[pageHostBaseIndex].Child = null;
            pageHosts[pageHostBaseIndex+1].Child = null;
        }

		static void OnPageProviderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // do nothings
        }

        static void OnPageTransitionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BookViewer).OnPageTransitionChanged((PageTransition)args.OldValue, (PageTransition)args.NewValue);
        }

        /// <summary>
        /// Saves the position on the book and shows the title and page numbers. The tracked page is
        /// the right page, so its 0-based index k equals the left page's 1-based number. Example:
        /// with 5 pages in chapter 0, chapter 1 page 0 shows 5 and 6.
        /// </summary>
        void OnBookViewerPageChanged(object sender, EventArgs args)
        {
            Book b = PageProvider.Book;
            int chapterIndex = this.ChapterIndex;
            int pageIndex = this.PageIndex;
            if (chapterIndex < b.Chapters.Count && pageIndex < b.Chapters[chapterIndex].Pages_r.Count)
            {
                b.CurrentChapterIndex = this.ChapterIndex;
                b.CurrentPageIndex = this.PageIndex;

                int k = 0;
                for (int i = 0; i < b.CurrentChapterIndex; i++)
                {
                    k += b.Chapters.ElementAt(i).Pages_r.Count;
                }
                k += b.CurrentPageIndex;

                this.TitleBook.Text = b.TitleBook;
                this.NumberPage1.Text = k.ToString();
                this.NumberPage2.Text = (k+1).ToString();
            }
            else if (b.Chapters.Count > 0)
            {

                // If the position is outside the book, the numbers shown start at the first page
                // of the last chapter.
                int lastChapterStart = 0;
                for (int i = 0; i < b.Chapters.Count - 1; i++)
                {
                    lastChapterStart += b.Chapters.ElementAt(i).Pages_r.Count;
                }

                try
                {
                    this.TitleBook.Text = b.TitleBook == null ? "" : b.TitleBook;
                    this.NumberPage1.Text = lastChapterStart.ToString();
                    this.NumberPage2.Text = (lastChapterStart+1).ToString();
                }
                catch (Exception)
                {
                }

            }

            // Recomputed here as well, because a jump can change which neighbouring hosts are
            // filled.
            this.canGoNextPage = pageHosts[(pageHostBaseIndex + 2) % 6].Child != null;
            this.canGoPrevPage = pageHosts[(pageHostBaseIndex + 4) % 6].Child != null;
        }


        /// <summary>
        /// Raises PageChanged for ChapterIndex and PageIndex changes, including the intermediate
        /// changes made inside JumpToPage.
        /// </summary>
        static void OnPageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BookViewer view = obj as BookViewer;
            if (view.PageChangedHandler != null)
                view.PageChangedHandler(view, EventArgs.Empty);
        }
	}
}
