using System;
using System.Diagnostics;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace BooksView
{
    /// <summary>
    /// Moves a double dependency property from its present value to ToValue over Duration, one
    /// step a frame, then sets ToValue exactly and calls Completed. A Storyboard can't do this: it
    /// needs the property's name, and this is handed the DependencyProperty itself.
    /// </summary>
    public class DoubleAnimator
    {
        double fromValue;
        Stopwatch clock;

        public DependencyObject Target { get; set; }
        public DependencyProperty Property { get; set; }
        public double ToValue { get; set; }
        public Duration Duration { get; set; }
        public EventHandler Completed { get; set; }

        public void Begin()
        {
            this.fromValue = (double)this.Target.GetValue(this.Property);
            this.clock = Stopwatch.StartNew();
            CompositionTarget.Rendering += this.OnRendering;
        }

        void OnRendering(object sender, object args)
        {
            double milliseconds = this.Duration.TimeSpan.TotalMilliseconds;
            double progress = milliseconds > 0 ? this.clock.Elapsed.TotalMilliseconds / milliseconds : 1;

            if (progress < 1)
            {
                this.Target.SetValue(this.Property, this.fromValue + (this.ToValue - this.fromValue) * progress);
                return;
            }

            CompositionTarget.Rendering -= this.OnRendering;
            this.Target.SetValue(this.Property, this.ToValue);
            if (this.Completed != null)
            {
                this.Completed(this, EventArgs.Empty);
            }
        }
    }
}
