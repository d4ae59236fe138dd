/*
 * Extends ListView with a flag that clears every selection and a rule for showing row separators.
 * Separators show whenever ItemsSource holds items, and otherwise only when
 * ForceRowSeparatorDisplay is true. The rule is applied at construction, when that flag changes
 * and after every property change. Adding a child hides separators until the next property change
 * reapplies the rule.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace TelviVo.CustomControls
{
	public class CustomListView : ListView
	{
		public static readonly BindableProperty ForceRowSeparatorDisplayProperty = BindableProperty.Create(nameof(ForceRowSeparatorDisplay), typeof(bool),
		typeof(CustomListView), false, propertyChanged: OnForceRowSeparatorDisplayChanged);

		public static readonly BindableProperty CollapsedRowHeightProperty = BindableProperty.Create(nameof(CollapsedRowHeight), typeof(int),
		typeof(CustomListView), 20);

		public static readonly BindableProperty ExpandedRowHeightProperty = BindableProperty.Create(nameof(ExpandedRowHeight), typeof(int),
		typeof(CustomListView), 200);

		public static readonly BindableProperty DisableSelectionProperty = BindableProperty.Create(nameof(DisableSelection), typeof(bool),
		typeof(CustomListView), false);

		public bool ForceRowSeparatorDisplay
		{
			get { return (bool)GetValue(ForceRowSeparatorDisplayProperty); }
			set { SetValue(ForceRowSeparatorDisplayProperty, value); }
		}

		public int CollapsedRowHeight
		{
			get { return (int)GetValue(CollapsedRowHeightProperty); }
			set { SetValue(CollapsedRowHeightProperty, value); }
		}

		public int ExpandedRowHeight
		{
			get { return (int)GetValue(ExpandedRowHeightProperty); }
			set { SetValue(ExpandedRowHeightProperty, value); }
		}

		public bool DisableSelection
		{
			get { return (bool)GetValue(DisableSelectionProperty); }
			set { SetValue(DisableSelectionProperty, value); }
		}

		public CustomListView() : base()
		{
			// At construction the flag still has its default of false, so separators start hidden.
			SeparatorVisibility = ForceRowSeparatorDisplay ? SeparatorVisibility.Default : SeparatorVisibility.None;
			this.ItemSelected += OnItemSelected;
		}

		~CustomListView()
		{
			this.ItemSelected -= OnItemSelected;
		}

		/// <summary>
		/// Runs on each selection; with DisableSelection set it puts SelectedItem back to null, so
		/// no row stays selected.
		/// </summary>
		private void OnItemSelected(object sender, EventArgs e)
		{
			var view = (CustomListView)sender;
			if(view != null && view.DisableSelection)
			{
				view.SelectedItem = null;
			}
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// ItemsSource is read as an ICollection to get its count: a list of three items gives
			// Default, while an empty list with the flag false gives None.
			if(ItemsSource != null && ((ICollection)ItemsSource).Count > 0)
			{
				SeparatorVisibility = SeparatorVisibility.Default;
			}
			else
			{
				SeparatorVisibility = ForceRowSeparatorDisplay ? SeparatorVisibility.Default : SeparatorVisibility.None;
			}
		}

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);
			SeparatorVisibility = SeparatorVisibility.None;
		}

		/// <summary>
		/// Reapplies the separator rule with the new flag value, so toggling it updates a list that
		/// is already shown.
		/// </summary>
		private static void OnForceRowSeparatorDisplayChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var listView = (CustomListView)bindable;
			listView.ForceRowSeparatorDisplay = (bool)newValue;
			listView.SeparatorVisibility = listView.ForceRowSeparatorDisplay ? SeparatorVisibility.Default : SeparatorVisibility.None;
		}
	}
}
