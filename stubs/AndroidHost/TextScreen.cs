// Stand-in for the Android renderers: shows the current page as numbered lines of text and carries out typed
// commands on it (tap, type, pick, back), as a user would on the phone's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace TelviVo.AndroidHost
{
    /// <summary>A dialog on top of the page: loading (no buttons), alert or action sheet.</summary>
    public class Dialog
    {
        public string Kind;
        public string Title;
        public string Message;
        public string[] Buttons = new string[0];
        /// <summary>Called with the button index, or -1 when Back dismisses the dialog.</summary>
        public Action<int> Answer;
        public bool Cancelable = true;
    }

    /// <summary>One numbered line of the screen and what the commands do to it.</summary>
    public class Item
    {
        public string Line;
        public Action Tap;
        public Action<string> Type;
        public Action<int> Pick;
        /// <summary>The dialog the line belongs to; null for the page's own lines.</summary>
        public Dialog Owner;
    }

    public class TextScreen
    {
        /// <summary>Renderers for the app's own controls, by type (its subclasses too).</summary>
        public static readonly Dictionary<Type, Func<TextScreen, Element, bool>> Renderers = new Dictionary<Type, Func<TextScreen, Element, bool>>();

        public readonly List<Dialog> Dialogs = new List<Dialog>();
        public readonly List<string> Notes = new List<string>();
        List<Item> _items = new List<Item>();
        List<Item> _building;
        StringBuilder _text;
        List<Page> _shown = new List<Page>();
        /// <summary>The list rows drawn so far (by list and item): a row appears once, when first drawn.</summary>
        readonly HashSet<(ListView, object)> _drawn = new HashSet<(ListView, object)>();

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        static Page Root()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>The pages on view, from the root down to the page that holds the content.</summary>
        static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : page is CarouselPage carousel ? carousel.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail : null;
            }
            return chain;
        }

        /// <summary>
        /// Sends Appearing and Disappearing as pages come into and leave view, as the renderers do when
        /// they attach and detach (the flyout menu counts as on view).
        /// </summary>
        public void TrackPages()
        {
            var now = Chain(Root());
            now.AddRange(now.OfType<FlyoutPage>().Select(f => f.Flyout).Where(f => f != null).ToList());
            var gone = _shown.Except(now).Reverse().ToList();
            var come = now.Except(_shown).ToList();
            _shown = now;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
                page.IsPlatformEnabled = true;
            foreach (var page in come)
                page.SendAppearing();
        }

        public string Render()
        {
            _building = new List<Item>();
            _text = new StringBuilder();
            var chain = Chain(Root());
            var leaf = chain.LastOrDefault();
            // The header names the page the navigation shows; under tabs that is the tabbed page.
            var head = chain.LastOrDefault(p => !(p is NavigationPage || p is FlyoutPage || p.Parent is TabbedPage || p.Parent is CarouselPage));
            _text.AppendLine("== " + (head == null ? "(none)" : head.GetType().Name + " " + Q(head.Title)));
            foreach (var page in chain)
            {
                foreach (var tool in page.ToolbarItems)
                    Add("ToolbarItem", tool.Text ?? (tool.IconImageSource as FileImageSource)?.File, null, tool.IsEnabled ? () => ((IMenuItemController)tool).Activate() : (Action)null);
                if (page is TabbedPage tabs)
                    foreach (var tab in tabs.Children)
                    {
                        Add("Tab", tab.Title, null, () => tabs.CurrentPage = tab);
                        if (tab == tabs.CurrentPage)
                            Suffix(" *");
                    }
            }
            if (leaf != null)
                Walk(leaf, false);
            foreach (var flyout in chain.OfType<FlyoutPage>())
            {
                _text.AppendLine("-- menu" + (flyout.IsPresented ? " (open)" : ""));
                Walk(flyout.Flyout, false);
            }
            foreach (var dialog in Dialogs)
            {
                _text.AppendLine("-- " + dialog.Kind + " " + Q(dialog.Title) + (dialog.Message == null ? "" : " " + Q(dialog.Message)));
                for (int i = 0; i < dialog.Buttons.Length; i++)
                {
                    int index = i;
                    Add(dialog.Kind == "alert" ? "AlertButton" : "ActionSheetButton", dialog.Buttons[i], null, () => Answer(dialog, index));
                    _building.Last().Owner = dialog;
                }
            }
            foreach (var note in Notes)
                _text.AppendLine("-- " + note);
            Notes.Clear();
            _items = _building;
            return _text.ToString();
        }

        void Answer(Dialog dialog, int index)
        {
            Remove(dialog);
            dialog.Answer?.Invoke(index);
        }

        /// <summary>Whether a loading dialog shows; read from other threads while the app works.</summary>
        public volatile bool Loading;

        public void Show(Dialog dialog)
        {
            Dialogs.Add(dialog);
            Loading = Dialogs.Any(d => d.Kind == "loading");
        }

        public void Remove(Dialog dialog)
        {
            Dialogs.Remove(dialog);
            Loading = Dialogs.Any(d => d.Kind == "loading");
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        void Add(string type, string text, string value, Action tap, Action<string> typeText = null, Action<int> pick = null)
        {
            var line = "[" + (_building.Count + 1) + "] " + type + " " + Q(text) + (value == null ? "" : " = " + Q(value));
            _building.Add(new Item { Line = line, Tap = tap, Type = typeText, Pick = pick });
            _text.AppendLine(line);
        }

        /// <summary>Adds a line for an element; renderers for the app's controls use this.</summary>
        public void Add(Element element, string text, string value = null, Action tap = null, Action<string> typeText = null, Action<int> pick = null)
        {
            bool disabled = element is VisualElement v && !v.IsEnabled;
            Add(element.GetType().Name, text, value, disabled ? null : tap, disabled ? null : typeText, disabled ? null : pick);
            if (disabled)
                Suffix(" (disabled)");
        }

        /// <summary>Adds to the end of the last line.</summary>
        public void Suffix(string text)
        {
            var item = _building.Last();
            item.Line += text;
            _text.Length -= Environment.NewLine.Length;
            _text.AppendLine(text);
        }

        /// <summary>The text the element shows: a renderer's text for the app's controls, else Text.</summary>
        public static Func<Element, string> TextOf = e => e is Label l ? l.Text ?? l.FormattedText?.ToString() : e is Button b ? b.Text : null;

        static IEnumerable<Element> Children(Element e) => ((IElementController)e).LogicalChildren;

        /// <summary>The texts of the visible labels and buttons inside an element, joined.</summary>
        static string Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                return "";
            var own = TextOf(e);
            var parts = new[] { own }.Concat(e is ViewCell cell ? new[] { Texts(cell.View) } : Children(e).Select(Texts));
            return string.Join(" | ", parts.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>The file names of the visible pictures inside a row or tappable area (status icons), as a suffix.</summary>
        static string Pictures(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                return "";
            var own = e is Image image && image.Source is FileImageSource file ? " (" + file.File + ")" : "";
            return own + string.Concat((e is ViewCell cell ? new[] { cell.View } : Children(e)).Select(Pictures));
        }

        static Action Tapper(Element e)
        {
            var tap = (e as Xamarin.Forms.View)?.GestureRecognizers.OfType<TapGestureRecognizer>().LastOrDefault();
            return tap == null ? null : (Action)(() => tap.SendTapped((Xamarin.Forms.View)e));
        }

        /// <summary>
        /// Prints an element and what it holds. Inside a row or a tappable area (quiet) plain labels are
        /// left out, as the row's line already shows their text.
        /// </summary>
        public void Walk(Element e, bool quiet)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible && !Renderers.Keys.Any(t => t.IsInstanceOfType(e)))
                return;
            for (var type = e.GetType(); type != null; type = type.BaseType)
                if (Renderers.TryGetValue(type, out var render) && render(this, e))
                    return;
            var tapper = Tapper(e);
            switch (e)
            {
                case Label label:
                    if (!quiet || tapper != null)
                        if (!string.IsNullOrEmpty(TextOf(label)))
                            Add(label, TextOf(label), null, tapper);
                    return;
                case Button button:
                    Add(button, TextOf(button) ?? (button.ImageSource as FileImageSource)?.File, null, button.SendClicked);
                    return;
                case ImageButton image:
                    Add(image, (image.Source as FileImageSource)?.File, null, image.SendClicked);
                    return;
                case Entry entry:
                    Add(entry, entry.Placeholder, entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text ?? "", entry.SendCompleted, s => Type(entry, InputView.TextProperty, s));
                    return;
                case SearchBar search:
                    Add(search, search.Placeholder, search.Text ?? "", search.OnSearchButtonPressed, s => Type(search, InputView.TextProperty, s));
                    return;
                case Editor editor:
                    Add(editor, editor.Placeholder, editor.Text ?? "", editor.SendCompleted, s => Type(editor, InputView.TextProperty, s));
                    return;
                case Picker picker:
                    var options = string.Join(" | ", picker.Items.Select((s, i) => i + " " + s));
                    Add(picker, picker.Title, picker.SelectedIndex < 0 || picker.SelectedIndex >= picker.Items.Count ? "" : picker.Items[picker.SelectedIndex], null, null,
                        i => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, i));
                    Suffix(" (" + options + ")");
                    return;
                case DatePicker date:
                    Add(date, null, date.Date.ToString("yyyy-MM-dd"), null, s => Type(date, DatePicker.DateProperty, DateTime.Parse(s)));
                    return;
                case TimePicker time:
                    Add(time, null, time.Time.ToString(@"hh\:mm"), null, s => Type(time, TimePicker.TimeProperty, TimeSpan.Parse(s)));
                    return;
                case Switch toggle:
                    Add(toggle, null, toggle.IsToggled ? "on" : "off", () => Type(toggle, Switch.IsToggledProperty, !toggle.IsToggled));
                    return;
                case CheckBox check:
                    Add(check, null, check.IsChecked ? "on" : "off", () => Type(check, CheckBox.IsCheckedProperty, !check.IsChecked));
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(busy, "running", null, null);
                    return;
                case ListView list:
                    Rows(list, quiet);
                    return;
                case Image image:
                    if (tapper != null)
                        Add(image, (image.Source as FileImageSource)?.File, null, tapper);
                    return;
            }
            if (tapper != null)
            {
                Add(e, Texts(e), null, tapper);
                Suffix(Pictures(e));
                quiet = true;
            }
            foreach (var child in Children(e).ToList())
                Walk(child, quiet);
        }

        /// <summary>The list's rows, made from its templates as the list renderer makes them; a tap is a row tap.</summary>
        void Rows(ListView list, bool quiet)
        {
            if (list.HeaderElement != null)
                Walk(list.HeaderElement, quiet);
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int g = 0; g < rows.Count; g++)
            {
                if (!list.IsGroupingEnabled)
                {
                    Row(list, rows[g], g, -1);
                    continue;
                }
                Add("Group", Texts(rows[g]), null, null);
                var group = rows.GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                    Row(list, group[i], g, i);
            }
            if (list.FooterElement != null)
                Walk(list.FooterElement, quiet);
        }

        void Row(ListView list, Cell cell, int group, int index)
        {
            Action tap = () =>
            {
                if (index < 0)
                    list.NotifyRowTapped(group, cell);
                else
                    list.NotifyRowTapped(group, index, cell);
            };
            var text = cell is TextCell textCell ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s))) : Texts(cell);
            Add(cell.GetType().Name, text, null, cell.IsEnabled ? tap : null);
            Suffix(Pictures(cell));
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, true);
            // As the list renderer does when it makes a row's view (ItemAppearing); sent after this screen is drawn.
            if (_drawn.Add((list, cell.BindingContext)))
                Device.BeginInvokeOnMainThread(() => list.SendCellAppearing(cell));
        }

        static void Type(Element e, BindableProperty property, object value)
        {
            var controller = (IElementController)e;
            if (e is VisualElement)
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            controller.SetValueFromRenderer(property, value);
            if (e is VisualElement)
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>Carries out one command on the screen last shown; returns an error line or null.</summary>
        public string Execute(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts.Length > 0 ? parts[0] : "";
            if (verb == "back")
                return Back();
            if (verb != "tap" && verb != "type" && verb != "pick")
                return "?? unknown command: " + command;
            if (parts.Length < 2 || !int.TryParse(parts[1], out int n) || n < 1 || n > _items.Count)
                return "?? no element: " + command;
            var item = _items[n - 1];
            // A dialog keeps the touches to itself, as on the phone.
            if (Dialogs.Count > 0 && item.Owner != Dialogs.Last())
                return "?? behind the " + Dialogs.Last().Kind + ": " + item.Line;
            if (verb == "tap" && item.Tap != null)
                item.Tap();
            else if (verb == "type" && item.Type != null)
                item.Type(parts.Length > 2 ? parts[2] : "");
            else if (verb == "pick" && item.Pick != null && parts.Length > 2 && int.TryParse(parts[2], out int index))
                item.Pick(index);
            else
                return "?? cannot " + verb + " " + item.Line;
            return null;
        }

        /// <summary>
        /// The phone's Back key: dismisses a cancelable dialog, else goes to the page on top (a modal page that
        /// does not handle it is popped). Back on the first page finishes the activity, which ends the app.
        /// </summary>
        string Back()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    Answer(dialog, -1);
                return null;
            }
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
            }
            else if (!main.SendBackButtonPressed())
                Host.Current.Close();
            return null;
        }
    }
}
