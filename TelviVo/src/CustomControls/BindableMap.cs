/*
 * Extends the Xamarin.Forms Map with two bindable properties so a view model can drive the map
 * through bindings. Setting Pins replaces the map's whole pin collection, and setting MoveToRegion
 * recentres the map on the given span. Both go through static change callbacks that cast the
 * bindable object back to the map.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TelviVo.CustomControls
{
    public class BindableMap : Map
    {
        /// <summary>
        /// Declared as a plain IEnumerable, but OnPinsChanged casts the new value to
        /// IEnumerable&lt;Pin&gt;, so bound items must be Pin objects.
        /// </summary>
        public static readonly BindableProperty PinsProperty =
            BindableProperty.Create(propertyName: "Pins",
                returnType: typeof(System.Collections.IEnumerable),
                declaringType: typeof(BindableMap),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnPinsChanged);
        public static readonly BindableProperty MoveToRegionProperty =
           BindableProperty.Create(propertyName: "MoveToRegion",
               returnType: typeof(MapSpan),
               declaringType: typeof(BindableMap),
               defaultValue: null,
               defaultBindingMode: BindingMode.TwoWay,
               propertyChanged: OnMoveToRegionChanged);

        private static void OnPinsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var bindableMap = (BindableMap)bindable;
            // Clears first so the map shows exactly the new sequence rather than old and new pins
            // together.
            bindableMap.Pins.Clear();
            foreach (var pin in (IEnumerable<Pin>)newValue)
            {
                bindableMap.Pins.Add(pin);
            }
        }
        private static void OnMoveToRegionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var bindableMap = (BindableMap)bindable;
            bindableMap.MoveToRegion((MapSpan)newValue);
        }
    }
}
