/*
 * Animates page turns across three page containers, each given a PlaneProjection hinged at its
 * left edge, by setting z-order and Y rotation for a progress fraction. Attach must run before
 * ShowPageTransition or Detach, since both read the arrays it fills. Indexes wrap modulo 3, so the
 * current, next and prior pages cycle through the same three slots.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls;
using Windows.Foundation;

namespace BooksView
{
    public class FlipTransition : PageTransition
    {
        FrameworkElement[] pageContainers = new FrameworkElement[3];
        PlaneProjection[] projections = new PlaneProjection[3];

        public override double AnimationDuration
        {
            get { return 500; }
        }

        public override void Attach(Panel containerPanel,
            FrameworkElement pageContainer0, FrameworkElement pageContainer1, 
                FrameworkElement pageContainer2)
        {
            pageContainers[0] = pageContainer0;
            pageContainers[1] = pageContainer1;
            pageContainers[2] = pageContainer2;

            for (int index = 0; index < 3; index++)
            {
                // CenterOfRotationX is a fraction of the element's width, so 0 hinges the rotation
                // on the left edge.
                projections[index] = new PlaneProjection { CenterOfRotationX = 0 };
                pageContainers[index].Projection = projections[index];
            }
        }

        public override void Detach()
        {
            foreach (FrameworkElement pageContainer in pageContainers)
            {
                pageContainer.RenderTransform = null;
            }
        }

        protected override void ShowPageTransition(int baseIndex, double fraction)
        {
            // For baseIndex 2, next is 0 and prior is 1; adding 2 instead of subtracting 1 keeps
            // the result non-negative.
            int nextIndex = (baseIndex + 1) % 3;
            int priorIndex = (baseIndex + 2) % 3;

            // A non-negative fraction turns the current page forward: it is stacked on top and
            // rotates from 0 degrees at fraction 0 to 90, edge-on, at 1, uncovering the next page
            // beneath it.
            if (fraction >= 0)
            {
                Canvas.SetZIndex(pageContainers[priorIndex], 1);
                Canvas.SetZIndex(pageContainers[nextIndex], 2);
                Canvas.SetZIndex(pageContainers[baseIndex], 3);

                projections[baseIndex].RotationY = 90 * fraction;
                projections[nextIndex].RotationY = 0;
                projections[priorIndex].RotationY = 0;
            }
            else
            {
                Canvas.SetZIndex(pageContainers[nextIndex], 1);
                Canvas.SetZIndex(pageContainers[baseIndex], 2);
                Canvas.SetZIndex(pageContainers[priorIndex], 3);

                // Adding 1 maps -1..0 onto 0..90 degrees, so the prior page lies flat at -1 and
                // is fully edge-on at 0.
                projections[priorIndex].RotationY = 90 * (fraction + 1);
                projections[baseIndex].RotationY = 0;
                projections[nextIndex].RotationY = 0;
            }
        }
    }
}
