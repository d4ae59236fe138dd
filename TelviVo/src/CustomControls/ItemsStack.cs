using System.Collections;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
    /// <summary>
    /// StackLayout that makes one child per item of ItemsSource from ItemTemplate. Unless
    /// DisableSelection is set, tapping a child makes its item the SelectedItem.
    /// </summary>
    public class ItemsStack : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsStack), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // A list bound while a new BindingContext is applied gets its item views once the stack has raised
                    // BindingContextChanged: bindings in them through the stack's BindingContext are then applied once.
                    if (bindable.BindingContext == ((ItemsStack)bindable)._context)
                    {
                        BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue);
                    }
                    // With EnableAsync the owner shows it is loading until the new items are laid out,
                    // which is once the bindings being applied now are done.
                    if (newValue != null && ((ItemsStack)bindable).EnableAsync)
                    {
                        Device.BeginInvokeOnMainThread(() => ((ItemsStack)bindable).IsRendering = false);
                    }
                });

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsStack), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ItemsStack), null, BindingMode.TwoWay);

        public static readonly BindableProperty DisableSelectionProperty =
            BindableProperty.Create(nameof(DisableSelection), typeof(bool), typeof(ItemsStack), false);

        public static readonly BindableProperty EnableAsyncProperty =
            BindableProperty.Create(nameof(EnableAsync), typeof(bool), typeof(ItemsStack), false);

        public static readonly BindableProperty IsRenderingProperty =
            BindableProperty.Create(nameof(IsRendering), typeof(bool), typeof(ItemsStack), false, BindingMode.TwoWay);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool DisableSelection
        {
            get => (bool)GetValue(DisableSelectionProperty);
            set => SetValue(DisableSelectionProperty, value);
        }

        public bool EnableAsync
        {
            get => (bool)GetValue(EnableAsyncProperty);
            set => SetValue(EnableAsyncProperty, value);
        }

        public bool IsRendering
        {
            get => (bool)GetValue(IsRenderingProperty);
            set => SetValue(IsRenderingProperty, value);
        }

        object _context;

        public ItemsStack()
        {
            ChildAdded += OnChildAdded;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _context = BindingContext;
            BindableLayout.SetItemsSource(this, ItemsSource);
        }

        void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (DisableSelection || !(e.Element is Xamarin.Forms.View view))
            {
                return;
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, args) => SelectedItem = view.BindingContext;
            view.GestureRecognizers.Add(tap);
        }
    }
}
