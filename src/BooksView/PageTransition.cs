using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace BooksView
{
    /// <summary>
    /// Shows the turn between the three page containers that a viewer cycles through.
    /// FractionalBaseIndex is the shown container plus the part of a turn done: 1.5 is container
    /// 1 half turned away over container 2. This base class shows no turn; FlipTransition does.
    /// </summary>
    public class PageTransition : DependencyObject
    {
        public static readonly DependencyProperty FractionalBaseIndexProperty =
            DependencyProperty.Register(
                "FractionalBaseIndex",
                typeof(double),
                typeof(PageTransition),
                new PropertyMetadata(0.0, OnFractionalBaseIndexChanged));

        public double FractionalBaseIndex
        {
            set { this.SetValue(FractionalBaseIndexProperty, value); }
            get { return (double)this.GetValue(FractionalBaseIndexProperty); }
        }

        /// <summary>
        /// Milliseconds for a whole turn.
        /// </summary>
        public virtual double AnimationDuration
        {
            get { return 0; }
        }

        public virtual void Attach(Panel containerPanel,
            FrameworkElement pageContainer0, FrameworkElement pageContainer1,
                FrameworkElement pageContainer2)
        {
        }

        public virtual void Detach()
        {
        }

        /// <summary>
        /// baseIndex is the container, 0 to 2; fraction runs from -1 to 1.
        /// </summary>
        protected virtual void ShowPageTransition(int baseIndex, double fraction)
        {
        }

        static void OnFractionalBaseIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The whole part is brought into 0..2, so -1 is container 2 and 3 is container 0; the
            // rest keeps its sign, so the fraction stays between -1 and 1.
            double fractionalBaseIndex = (double)args.NewValue;
            double whole = Math.Truncate(fractionalBaseIndex);
            int baseIndex = (((int)whole % 3) + 3) % 3;

            (obj as PageTransition).ShowPageTransition(baseIndex, fractionalBaseIndex - whole);
        }
    }
}
