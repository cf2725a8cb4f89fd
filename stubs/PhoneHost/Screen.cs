// Stand-in for the phone's screen (the Android head's renderers): the page shown, as numbered lines of text that the
// commands address, then the open dialogs, the toasts and what the app opened or wrote.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace PhoneHost
{
    public partial class Phone
    {
        private readonly List<(object Element, Action Tap)> _items = new List<(object Element, Action Tap)>();
        private StringBuilder _screen;
        private ZXingScannerView _scanner;

        /// <summary>The text a view shows, or null for a view without text (used to measure it too).</summary>
        private static string TextOf(VisualElement view)
        {
            switch (view)
            {
                case Label label: return label.Text ?? label.FormattedText?.ToString();
                case Button button: return button.Text;
                case Entry entry: return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                case Editor editor: return string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                case SearchBar search: return string.IsNullOrEmpty(search.Text) ? search.Placeholder : search.Text;
                case Picker picker: return picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.Title;
                default: return null;
            }
        }

        /// <summary>
        /// Unlike the Android renderers, which draw native views, this writes the page as numbered
        /// text lines. Each number is the view's position in _items, and its Tap stands in for a
        /// touch on that view; Tap is null where a touch does nothing.
        /// </summary>
        private string Render(bool clearNotes)
        {
            _items.Clear();
            _scanner = null;
            _screen = new StringBuilder();
            var shown = _visible.LastOrDefault();
            if (shown == null) _screen.AppendLine("(no page)");
            else
            {
                _screen.AppendLine($"== {shown.Title} ==");
                foreach (var item in _visible.SelectMany(page => page.ToolbarItems))
                {
                    Add("toolbar", string.IsNullOrEmpty(item.Text) ? ImageName(item.IconImageSource) : item.Text, item, item.IsEnabled ? ((IMenuItemController)item).Activate : (Action)null);
                }

                Walk(shown, false);
                var menu = _visible.OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented);
                if (menu != null)
                {
                    _screen.AppendLine("-- menu --");
                    Walk(menu.Master, false);
                }
            }

            foreach (var dialog in UserDialogs.OpenDialogs)
            {
                _screen.AppendLine($"-- dialog: {dialog.Title}{(dialog.IsProgress ? $" {dialog.PercentComplete}%" : "")} --");
                if (!string.IsNullOrEmpty(dialog.Message)) _screen.AppendLine(dialog.Message);
                if (dialog.Choices.Count > 0) _screen.AppendLine(string.Join("  ", dialog.Choices.Select((choice, i) => $"({i + 1}) {choice}")));
            }

            lock (_notes)
            {
                _notes.AddRange(UserDialogs.TakeToasts().Select(toast => "toast: " + toast));
                while (Ui.Errors.TryDequeue(out var error)) _notes.Add("! " + error);
                _notes.ForEach(note => _screen.AppendLine(note));
                if (clearNotes) _notes.Clear();
            }

            return _screen.ToString();
        }

        private void Add(string kind, string text, object element, Action tap = null)
        {
            _items.Add((element, tap));
            _screen.AppendLine($"[{_items.Count}] {kind}: {text}{(element is VisualElement { IsEnabled: false } || element is Cell { IsEnabled: false } ? " (disabled)" : "")}");
        }

        /// <summary>Shows the visible views in the element; inside a list row only the views that are not text.</summary>
        private void Walk(Element element, bool inRow)
        {
            if (element is Picker || element is DatePicker) Opens((VisualElement)element);
            if (element is VisualElement { IsVisible: false, IsFocused: false }) return;
            // A view that holds a list (a list control with a command for its rows) is shown with its rows.
            var tap = element is View view && !HoldsList(view) ? TapOf(view) : null;
            switch (element)
            {
                case Label label:
                    if (!inRow || tap != null) Add("label", TextOf(label), label, tap);
                    return;
                case Button button:
                    Add("button", button.Text, button, button.IsEnabled ? button.SendClicked : (Action)null);
                    return;
                case ImageButton imageButton:
                    Add("button", ImageName(imageButton.Source), imageButton, imageButton.IsEnabled ? imageButton.SendClicked : (Action)null);
                    return;
                case Image image:
                    if (!inRow || tap != null) Add("image", ImageName(image.Source), image, tap);
                    return;
                case Entry entry:
                    Add("entry", Field(entry.Text, entry.Placeholder), entry);
                    return;
                case Editor editor:
                    Add("editor", Field(editor.Text, editor.Placeholder), editor);
                    return;
                case SearchBar search:
                    Add("search", Field(search.Text, search.Placeholder), search);
                    return;
                case Switch toggle:
                    Add("switch", toggle.IsToggled ? "on" : "off", toggle);
                    return;
                case Picker picker:
                    Add("picker", $"{picker.Title}: {TextOf(picker)} [{string.Join("|", picker.Items)}]", picker);
                    return;
                case DatePicker datePicker:
                    Add("date", datePicker.Date.ToString("yyyy-MM-dd"), datePicker);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) Add("busy", "...", indicator);
                    return;
                case ProgressBar progress:
                    Add("progress", $"{progress.Progress:P0}", progress);
                    return;
                case WebView web:
                    Add("web", WebText(web.Source), web);
                    return;
                // Unlike the ZXing scanner view on a phone, this runs no camera preview or
                // decoding. The line shows only IsScanning, and the view is kept in _scanner.
                case ZXingScannerView scanner:
                    _scanner = scanner;
                    Add("camera", scanner.IsScanning ? "scanning" : "off", scanner);
                    return;
                case ListView list:
                    Rows(list);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) Add("section", section.Title, section);
                        foreach (var cell in section) Row(cell, () => ((ITableViewController)table).Model.RowSelected(cell));
                    }

                    return;
            }

            if (tap != null) Add("tap", string.Join(" | ", Texts(element)), element, tap);
            else
            {
                foreach (var child in Children(element)) Walk(child, inRow);
            }
        }

        private void Rows(ListView list)
        {
            if (list.Header is View header) Walk(header, false);
            var items = list.TemplatedItems;
            for (var i = 0; i < items.Count; i++)
            {
                var index = i;
                if (!list.IsGroupingEnabled)
                {
                    Row(items[index], () => list.NotifyRowTapped(index, items[index]));
                    continue;
                }

                var group = ((ITemplatedItemsList<Cell>)items).GetGroup(index);
                if (group.HeaderContent != null) Add("group", CellText(group.HeaderContent), group.HeaderContent);
                for (var j = 0; j < group.Count; j++)
                {
                    var inGroup = j;
                    Row(group[inGroup], () => list.NotifyRowTapped(index, inGroup, group[inGroup]));
                }
            }

            if (list.Footer is View footer) Walk(footer, false);
        }

        /// <summary>
        /// A list row: its texts, tapped as a whole; a view cell's switches, entries and buttons follow it, then the
        /// actions a long press on the row offers.
        /// </summary>
        private void Row(Cell cell, Action tap)
        {
            switch (cell)
            {
                case SwitchCell toggle:
                    Add("switch", $"{toggle.Text}: {(toggle.On ? "on" : "off")}", toggle);
                    break;
                case EntryCell entry:
                    Add("entry", $"{entry.Label}: {Field(entry.Text, entry.Placeholder)}", entry);
                    break;
                case ViewCell viewCell when viewCell.View?.IsVisible == false:
                    break;
                default:
                    Add("row", CellText(cell), cell, cell.IsEnabled ? OnClickOf(cell) ?? tap : null);
                    if (cell is ViewCell withView && withView.View != null) Walk(withView.View, true);
                    foreach (var action in cell.ContextActions)
                    {
                        Add("action", action.Text, action, action.IsEnabled ? ((IMenuItemController)action).Activate : (Action)null);
                    }

                    break;
            }
        }

        private static string CellText(Cell cell)
        {
            if (cell is ViewCell view) return view.View == null ? "" : string.Join(" | ", Texts(view.View));
            var text = cell as TextCell;
            var image = (cell as ImageCell)?.ImageSource;
            return string.Join(" | ", new[] { image == null ? null : ImageName(image), text?.Text, text?.Detail }.Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>The texts and image names in the element, in the order shown.</summary>
        private static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement { IsVisible: false }) return Enumerable.Empty<string>();
            var text = element is Image image ? ImageName(image.Source) : TextOf(element as VisualElement);
            return !string.IsNullOrEmpty(text) ? new[] { text } : Children(element).SelectMany(Texts);
        }

        private static IEnumerable<Element> Children(Element element) =>
            element is Grid ? element.LogicalChildren.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn) : (IEnumerable<Element>)element.LogicalChildren;

        private static bool HoldsList(Element element) => element.LogicalChildren.Any(child => child is ListView || HoldsList(child));

        /// <summary>
        /// How the user taps a view that is no button: its tap gestures, else the click its renderer reports (OnClick,
        /// as for the app's clickable frames, cells and link labels), else its Command or ClickCommand (with the
        /// matching parameter); null if it cannot be tapped.
        /// </summary>
        private static Action TapOf(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count > 0) return () => taps.ForEach(t => t.SendTapped(view));
            var click = OnClickOf(view);
            if (click != null) return click;
            var property = view.GetType().GetProperties().FirstOrDefault(p => (p.Name == "Command" || p.Name == "ClickCommand") && typeof(ICommand).IsAssignableFrom(p.PropertyType));
            if (view is Button || view is ImageButton || !(property?.GetValue(view) is ICommand command)) return null;
            var parameter = view.GetType().GetProperty(property.Name + "Parameter")?.GetValue(view);
            return () =>
            {
                if (command.CanExecute(parameter)) command.Execute(parameter);
            };
        }

        /// <summary>The element's OnClick(), which the Android renderers call for a click; null if it has none.</summary>
        private static Action OnClickOf(object element)
        {
            var onClick = element.GetType().GetMethod("OnClick", System.Type.EmptyTypes);
            return onClick == null ? null : () => onClick.Invoke(element, null);
        }

        /// <summary>
        /// The picker's list opens when the app focuses the picker, as its renderer does; until an option is picked it
        /// is shown, also where the picker itself is hidden behind a view showing its value.
        /// </summary>
        private static void Opens(VisualElement picker)
        {
            picker.FocusChangeRequested -= OnFocusChangeRequested;
            picker.FocusChangeRequested += OnFocusChangeRequested;
        }

        /// <summary>
        /// Here focus only sets IsFocused and reports success, and no native list dialog opens. The
        /// Android picker and date picker renderers instead open a dialog with their options when
        /// focused.
        /// </summary>
        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs request)
        {
            ((VisualElement)sender).SetValue(VisualElement.IsFocusedPropertyKey, request.Focus);
            request.Result = true;
        }

        private static string Field(string text, string placeholder) => $"\"{text}\"" + (string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})");

        private static string ImageName(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source == null ? "-" : $"({source.GetType().Name})";

        /// <summary>A web page's address, or the text of its HTML (a frame shows as its address) followed by its style sheet (the colours it is shown in).</summary>
        private static string WebText(WebViewSource source)
        {
            if (source is UrlWebViewSource url) return url.Url;
            var html = (source as HtmlWebViewSource)?.Html ?? "";
            // A WebView on a phone renders the HTML and runs its scripts. Here the script and
            // style blocks are dropped, each iframe is replaced by its src, and the remaining tags
            // are stripped. Whitespace is collapsed, the text is cut to 300 characters, and the
            // first style block's contents are added at the end.
            var style = Regex.Replace(Regex.Match(html, "<style[^>]*>(.*?)</style>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value, "\\s+", " ").Trim();
            html = Regex.Replace(html, "<(style|script)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<iframe[^>]*\\ssrc=\"([^\"]*)\"[^>]*>", " $1 ", RegexOptions.IgnoreCase);
            var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), "\\s+", " ")).Trim();
            return (text.Length > 300 ? text.Substring(0, 300) + "..." : text) + (style == "" ? "" : $" [style: {style}]");
        }
    }
}
