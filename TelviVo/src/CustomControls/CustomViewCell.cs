/*
 * Makes a list cell that, on each tap, runs an optional command and then, if animation is enabled
 * and its parent is a CustomListView, animates its own height between that list's collapsed and
 * expanded row heights. A private flag blocks a second animation until the first finishes, and the
 * expanded state flips only when the animation completes.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty EnableAnimationProperty = BindableProperty.Create("EnableAnimationExpanded", typeof(bool), typeof(CustomViewCell), false, BindingMode.OneWay);

        public static readonly BindableProperty CellIsExpandedProperty = BindableProperty.Create(nameof(CellIsExpanded), typeof(bool), typeof(CustomViewCell), false, BindingMode.TwoWay);

        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(int), typeof(CustomViewCell), 250);

        public static readonly BindableProperty CellTappedCommandProperty = BindableProperty.Create(nameof(CellTappedCommand), typeof(ICommand), typeof(CustomViewCell), null, BindingMode.OneWay);

        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }

        public bool CellIsExpanded
        {
            get { return (bool)GetValue(CellIsExpandedProperty); }
            set { SetValue(CellIsExpandedProperty, value); }
        }

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }

            set { SetValue(DurationProperty, value); }
        }

        public ICommand CellTappedCommand
        {
            get { return (ICommand)GetValue(CellTappedCommandProperty); }

            set { SetValue(CellTappedCommandProperty, value); }
        }

        /// <summary>
        /// Set just before an animation starts and cleared in its finish callback, so taps in
        /// between still run the command but start no new animation.
        /// </summary>
        private bool DisableAnimations { get; set; }

        protected override void OnTapped()
        {
            // The command runs on every tap, ahead of all the early returns below, and always gets
            // a null parameter.
            if (CellTappedCommand != null && CellTappedCommand.CanExecute(null))
                CellTappedCommand.Execute(null);

            if (!EnableAnimation)
                return;

            if (DisableAnimations)
                return;

            // Only a CustomListView parent supplies the two row heights; under any other parent
            // nothing animates and CellIsExpanded stays unchanged.
            var parent = Parent as CustomListView;

            if (parent != null)
            {
                DisableAnimations = true;
                // The target is chosen from the current height: with collapsed 60 and expanded
                // 120, Height 120 animates down to 60 and any other value animates up to 120. The
                // animation runs on the parent list under a fixed name, ticking every 16 ms for
                // Duration milliseconds.
                new Animation(
                    d =>
                    {
                        Height = d;
                        ForceUpdateSize();
                    },
                    Height,
                    Height == parent.ExpandedRowHeight ? parent.CollapsedRowHeight : parent.ExpandedRowHeight,
                    Easing.CubicInOut).Commit(Parent as ListView, "ExpandCustomViewCellAnimation", 16, (uint)Duration, Easing.CubicInOut, (v, c) =>
                    {
                        CellIsExpanded = !CellIsExpanded;
                        DisableAnimations = false;
                    });
            }
        }
    }
}
