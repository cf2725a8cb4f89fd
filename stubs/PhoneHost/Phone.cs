// Stand-in for the phone and the Android head's activity (MainActivity): starts the app on the UI thread, sends it
// the lifecycle calls a phone sends (start, pages appearing and disappearing, back button, theme, sleep), and lets a
// person or a test use it by text commands; after each command it returns the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Views.Support;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PhoneHost
{
    public partial class Phone : IDisposable
    {
        public const string Commands = "tap N | type N TEXT | pick N OPTION | toggle N | move N PLACE | back | menu | scan TEXT | answer N|ok|cancel|TEXT"
                                       + " | theme dark|light | shortcut NAME | network wifi|mobile|none | deny camera|contacts|storage"
                                       + " | picture [FILE] | quit (an empty line shows the screen again)";

        private readonly List<string> _notes = new List<string>();
        private List<Page> _visible = new List<Page>();

        private Phone(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Ui = new UiThread();
            SetUpPlatform();

            // A new phone: nothing open from an earlier one, every permission granted, no picture laid ready.
            foreach (var dialog in UserDialogs.OpenDialogs) dialog.Hide();
            UserDialogs.TakeToasts();
            lock (CrossPermissions.Current.Denied) CrossPermissions.Current.Denied.Clear();
            MediaImplementation.PictureToReturn = null;
        }

        /// <summary>The phone's storage: app folders, documents written, Application.Properties.</summary>
        public string DataFolder { get; }

        public UiThread Ui { get; }

        public Application App { get; private set; }

        public bool IsClosed { get; private set; }

        /// <summary>How long the UI thread must stay idle before the screen is read.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(150);

        /// <summary>The longest wait for the UI thread to become idle.</summary>
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>The port of the cloud stand-in (stubs/CloudServer) if not 8765; set before the app starts.</summary>
        public int? CloudPort { get; set; }

        /// <summary>Repeats each command read by Run in the output (for piped input).</summary>
        public bool Echo { get; set; }

        /// <summary>Called with true for dark, false for light: at start and on the theme command (App.SetTheme).</summary>
        public Action<bool> DarkModeChanged { get; set; }

        /// <summary>The app's shortcuts by name (add-seal-check, scan-error-code).</summary>
        public IDictionary<string, Action> Shortcuts { get; } = new Dictionary<string, Action>();

        /// <summary>Called on the UI thread when the app goes to sleep (as MainActivity closes the databases on pause).</summary>
        public Action Pausing { get; set; }

        /// <summary>
        /// Sets up the platform, creates the application on the UI thread (as MainActivity.LoadInitialView does) and
        /// starts it.
        /// </summary>
        public static Phone Start(string dataFolder, Func<Phone, Application> createApp)
        {
            var phone = new Phone(dataFolder);
            phone.Ui.Invoke(() =>
            {
                phone.App = createApp(phone);
                Application.SetCurrentApplication(phone.App);
                phone.DarkModeChanged?.Invoke(phone.RequestedTheme == OSAppTheme.Dark);
                phone.App.SendStart();
            });
            phone.Settle();
            phone.Ui.Invoke(() => phone.Render(false));
            return phone;
        }

        /// <summary>Shows a line under the screen the next time it is read.</summary>
        public void Show(string note)
        {
            lock (_notes) _notes.Add(note);
        }

        /// <summary>Runs one command on the UI thread, waits until the app is idle and returns the screen.</summary>
        public string Execute(string command)
        {
            if (IsClosed) return Screen();
            var parts = (command ?? "").Trim().Split(new[] { ' ' }, 2);
            try
            {
                Ui.Invoke(() => Perform(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].Trim() : ""));
            }
            catch (UsageException e)
            {
                Show("? " + e.Message);
            }
            catch (Exception e)
            {
                Show("! " + e);
            }

            return Screen();
        }

        /// <summary>The screen once the app is idle; lines shown under it are shown once.</summary>
        public string Screen()
        {
            if (IsClosed) return "(the app is closed)" + Environment.NewLine;
            Settle();
            string screen = null;
            Ui.Invoke(() => screen = Render(true));
            return screen;
        }

        /// <summary>Reads the screen until it holds the text or the time is up; returns the last screen.</summary>
        public string WaitFor(string text, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            string screen = null;
            while (!IsClosed && DateTime.UtcNow < end && screen?.Contains(text) != true)
            {
                Settle();
                Ui.Invoke(() => screen = Render(false));
            }

            return Screen();
        }

        /// <summary>Shows the screen, then runs each command read and shows the screen after it, until quit or the end.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Screen());
            string line;
            while (!IsClosed && (line = input.ReadLine()) != null)
            {
                if (Echo) output.WriteLine("> " + line);
                output.Write(Execute(line));
            }

            Close();
        }

        /// <summary>Runs the commands, one a line, and returns every screen shown.</summary>
        public string Run(string commands)
        {
            var output = new StringWriter();
            Run(new StringReader(commands), output);
            return output.ToString();
        }

        /// <summary>The app goes to sleep and the phone closes it (MainActivity's OnPause and Finish).</summary>
        public void Close()
        {
            if (IsClosed) return;
            IsClosed = true;
            Ui.Invoke(() =>
            {
                App?.SendSleep();
                Pausing?.Invoke();
            });
        }

        public void Dispose()
        {
            Close();
            // The app's process ends with the phone: its singletons (sockets, timers) go with it.
            Ui.Invoke(() => ((App as Prism.Unity.PrismApplication)?.Container as Prism.Unity.UnityContainerExtension)?.Instance.Dispose());
            Ui.Dispose();
        }

        private void Perform(string verb, string argument)
        {
            switch (verb)
            {
                case "":
                    return;
                case "tap":
                    (Item(argument).Tap ?? throw new UsageException(argument + " cannot be tapped"))();
                    return;
                case "type":
                    Type(Item(argument).Element, Rest(argument));
                    return;
                case "pick":
                    Pick(Item(argument).Element, Rest(argument));
                    return;
                case "toggle":
                    Toggle(Item(argument).Element);
                    return;
                case "move":
                    Move(Item(argument).Element, Rest(argument));
                    return;
                case "back":
                    Back();
                    return;
                case "menu":
                    var menu = _visible.OfType<MasterDetailPage>().FirstOrDefault() ?? throw new UsageException("this page has no menu");
                    menu.IsPresented = !menu.IsPresented;
                    return;
                case "scan":
                    if (_scanner?.DeliverScan(argument) != true) throw new UsageException("no camera is scanning");
                    return;
                case "answer":
                    Answer(argument);
                    return;
                case "theme":
                    RequestedTheme = argument == "dark" ? OSAppTheme.Dark : argument == "light" ? OSAppTheme.Light : throw new UsageException("theme dark|light");
                    DarkModeChanged?.Invoke(RequestedTheme == OSAppTheme.Dark);
                    App.TriggerThemeChanged(new AppThemeChangedEventArgs(RequestedTheme));
                    return;
                case "shortcut":
                    (Shortcuts.TryGetValue(argument, out var shortcut) ? shortcut : throw new UsageException("shortcuts: " + string.Join(", ", Shortcuts.Keys)))();
                    return;
                case "network":
                    if (argument == "wifi") Connectivity.SetNetwork(NetworkAccess.Internet, ConnectionProfile.WiFi);
                    else if (argument == "mobile") Connectivity.SetNetwork(NetworkAccess.Internet, ConnectionProfile.Cellular);
                    else if (argument == "none") Connectivity.SetNetwork(NetworkAccess.None);
                    else throw new UsageException("network wifi|mobile|none");
                    return;
                case "deny":
                    if (!Enum.TryParse(argument, true, out Permission permission)) throw new UsageException("deny camera|contacts|storage");
                    lock (CrossPermissions.Current.Denied) CrossPermissions.Current.Denied.Add(permission);
                    return;
                case "picture":
                    MediaImplementation.PictureToReturn = argument == "" ? null : Path.GetFullPath(argument);
                    return;
                case "quit":
                    Close();
                    return;
                default:
                    throw new UsageException("commands: " + Commands);
            }
        }

        private (object Element, Action Tap) Item(string argument)
        {
            var number = argument.Split(' ')[0];
            return int.TryParse(number, out var n) && n >= 1 && n <= _items.Count ? _items[n - 1] : throw new UsageException($"no item {number} on the screen");
        }

        private static string Rest(string argument) => argument.Contains(' ') ? argument.Substring(argument.IndexOf(' ') + 1) : "";

        private static void Type(object element, string text)
        {
            switch (element)
            {
                case Entry entry:
                    Focus(entry, () =>
                    {
                        entry.Text = text;
                        entry.SendCompleted();
                    });
                    break;
                case Editor editor:
                    Focus(editor, () => editor.Text = text);
                    break;
                case SearchBar search:
                    Focus(search, () =>
                    {
                        search.Text = text;
                        search.OnSearchButtonPressed();
                    });
                    break;
                case EntryCell cell:
                    cell.Text = text;
                    cell.SendCompleted();
                    break;
                default:
                    throw new UsageException("only entries, editors and search bars take text");
            }
        }

        private static void Pick(object element, string option)
        {
            switch (element)
            {
                case Picker picker:
                    var index = picker.Items.ToList().FindIndex(item => string.Equals(item, option, StringComparison.OrdinalIgnoreCase));
                    if (index < 0) throw new UsageException("options: " + string.Join(", ", picker.Items));
                    Focus(picker, () => picker.SelectedIndex = index);
                    break;
                case DatePicker datePicker:
                    if (!DateTime.TryParse(option, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) throw new UsageException("pick N YYYY-MM-DD");
                    Focus(datePicker, () => datePicker.Date = date);
                    break;
                default:
                    throw new UsageException("only pickers offer options");
            }
        }

        private static void Toggle(object element)
        {
            if (element is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
            else if (element is SwitchCell cell) cell.On = !cell.On;
            else throw new UsageException("only switches toggle");
        }

        /// <summary>
        /// The drag of a row to another place (1 the first) while the list's Sorting.IsReorderable is on, as the Android
        /// head's IsReorderableEffect does it: through the ChangeOrdinal of the list's items.
        /// </summary>
        private static void Move(object element, string place)
        {
            var list = (element as Cell)?.Parent as ListView;
            if (list == null || !Sorting.GetIsReorderable(list) || !(list.ItemsSource is IOrderableCollection orderable)) throw new UsageException("only rows of a reorderable list move");
            var items = (IList)list.ItemsSource;
            if (!int.TryParse(place, out var target) || target < 1 || target > items.Count) throw new UsageException($"move N PLACE (1 to {items.Count})");
            orderable.ChangeOrdinal(items.IndexOf(((Cell)element).BindingContext), target - 1);
        }

        /// <summary>The user touches the view, changes it and leaves it, as with a keyboard or a picker's list.</summary>
        private static void Focus(VisualElement element, Action change)
        {
            element.SetValue(VisualElement.IsFocusedPropertyKey, true);
            change();
            element.SetValue(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>
        /// The hardware back button: closes the menu; else the top modal page handles it or is popped; else the main
        /// page handles it (a NavigationPage pops its page).
        /// </summary>
        private async void Back()
        {
            var main = App.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            var menu = _visible.OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented);
            if (menu != null) menu.IsPresented = false;
            else if (modal == null) main?.SendBackButtonPressed();
            else if (!modal.SendBackButtonPressed()) await main.Navigation.PopModalAsync();
        }

        /// <summary>Answers the top dialog that has buttons: by number, by text, ok (the first) or cancel (the last).</summary>
        private static void Answer(string answer)
        {
            var dialog = UserDialogs.OpenDialogs.LastOrDefault(d => d.Choices.Count > 0) ?? throw new UsageException("no dialog to answer");
            var index = int.TryParse(answer, out var n) ? n - 1 : dialog.Choices.ToList().FindIndex(c => string.Equals(c, answer, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && answer == "ok") index = 0;
            if (index < 0 && answer == "cancel") index = dialog.Choices.Count - 1;
            if (index < 0 || index >= dialog.Choices.Count) throw new UsageException("answers: " + string.Join(", ", dialog.Choices));
            dialog.Choose(index);
        }

        /// <summary>
        /// Waits until the app is idle, then lays out the pages now on the screen and tells the pages that appeared
        /// and disappeared, again until no page changes.
        /// </summary>
        private void Settle()
        {
            for (var round = 0; round < 10 && !IsClosed; round++)
            {
                Ui.WaitIdle(Quiet, MaxWait);
                var changed = false;
                Ui.Invoke(() =>
                {
                    var pages = VisiblePages();
                    var rendered = pages.Aggregate(false, (any, page) => Enable(page) || any);
                    foreach (var page in pages)
                    {
                        page.Layout(ScreenBounds);
                        if (rendered) page.ForceLayout();
                    }

                    var gone = _visible.Except(pages).Reverse().ToList();
                    var come = pages.Except(_visible).ToList();
                    _visible = pages;
                    gone.ForEach(page => page.SendDisappearing());
                    come.ForEach(page => page.SendAppearing());
                    changed = rendered || gone.Count + come.Count > 0;
                });
                if (!changed) return;
            }
        }

        /// <summary>Marks the views that are new on the screen as having a renderer, so that they are measured and laid out.</summary>
        private static bool Enable(Element element)
        {
            var enabled = element is VisualElement visual && !visual.IsPlatformEnabled;
            if (enabled) ((VisualElement)element).IsPlatformEnabled = true;
            if (enabled && element is Picker picker) picker.FocusChangeRequested += OpenList;
            return element.LogicalChildren.Aggregate(enabled, (any, child) => Enable(child) || any);
        }

        /// <summary>A picker the app focuses opens its list, as on the phone: a dialog whose answer is the option picked.</summary>
        private static void OpenList(object sender, VisualElement.FocusRequestArgs request)
        {
            var picker = (Picker)sender;
            if (!request.Focus) return;
            request.Result = true;
            UserDialogs.Instance.ActionSheet(new ActionSheetConfig
            {
                Title = picker.Title,
                Options = picker.Items.Select((item, i) => new ActionSheetOption(item, () => Focus(picker, () => picker.SelectedIndex = i))).ToList()
            });
        }

        /// <summary>The top modal page or the main page, and the pages shown inside it, the shown page last.</summary>
        private List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var page = App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                if (page is MasterDetailPage menu && menu.IsPresented) pages.Add(menu.Master);
                page = page is MasterDetailPage detail ? detail.Detail
                    : page is NavigationPage navigation ? navigation.CurrentPage
                    : (page as MultiPage<Page>)?.CurrentPage;
            }

            return pages;
        }

        private sealed class UsageException : Exception
        {
            public UsageException(string message) : base(message)
            {
            }
        }
    }
}
