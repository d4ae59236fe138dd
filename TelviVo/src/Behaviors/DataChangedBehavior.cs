using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelviVo.Behaviors
{
    /// <summary>
    /// Runs its Actions on the element each time the bound Value changes. The first value the
    /// binding delivers only sets the start. The behavior and its actions take the element's
    /// BindingContext, so their bindings resolve against it.
    /// </summary>
    [ContentProperty(nameof(Actions))]
    public class DataChangedBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(DataChangedBehavior), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DataChangedBehavior)bindable).OnValueChanged(oldValue));

        VisualElement _element;

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public IList<AnimationAction> Actions { get; } = new List<AnimationAction>();

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _element?.BindingContext;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var action in Actions)
            {
                action.BindingContext = BindingContext;
            }
        }

        async void OnValueChanged(object oldValue)
        {
            if (_element == null || oldValue == null)
            {
                return;
            }

            foreach (var action in Actions)
            {
                var run = action.Run(_element);
                if (action.Await)
                {
                    await run;
                }
            }
        }
    }

    /// <summary>
    /// An animation a DataChangedBehavior runs on its element.
    /// </summary>
    public abstract class AnimationAction : BindableObject
    {
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(uint), typeof(AnimationAction), 250u);

        public uint Duration
        {
            get => (uint)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public Easing EasingFunction { get; set; } = Easing.Linear;

        /// <summary>
        /// When true the behavior waits for this action to end before running the next one.
        /// </summary>
        public bool Await { get; set; }

        public abstract Task Run(VisualElement element);
    }

    /// <summary>
    /// Animates the element's HeightRequest from its current height to NewHeight.
    /// </summary>
    public class ChangeHeightAction : AnimationAction
    {
        public static readonly BindableProperty NewHeightProperty =
            BindableProperty.Create(nameof(NewHeight), typeof(double), typeof(ChangeHeightAction), 0d);

        public double NewHeight
        {
            get => (double)GetValue(NewHeightProperty);
            set => SetValue(NewHeightProperty, value);
        }

        public override Task Run(VisualElement element)
        {
            var done = new TaskCompletionSource<bool>();
            var start = element.HeightRequest < 0 ? element.Height : element.HeightRequest;
            var end = NewHeight;
            element.Animate(nameof(ChangeHeightAction), new Animation(h => element.HeightRequest = h, start < 0 ? 0 : start, end),
                length: Duration, easing: EasingFunction, finished: (v, c) => done.TrySetResult(c));
            return done.Task;
        }
    }

    /// <summary>
    /// Turns the element to FinalAngle, or back to 0 when it is already there.
    /// </summary>
    public class RotateAction : AnimationAction
    {
        public static readonly BindableProperty FinalAngleProperty =
            BindableProperty.Create(nameof(FinalAngle), typeof(double), typeof(RotateAction), 0d);

        public double FinalAngle
        {
            get => (double)GetValue(FinalAngleProperty);
            set => SetValue(FinalAngleProperty, value);
        }

        public override Task Run(VisualElement element)
        {
            var angle = element.Rotation == FinalAngle ? 0 : FinalAngle;
            return element.RotateTo(angle, Duration, EasingFunction);
        }
    }
}
