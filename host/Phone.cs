// The phone platform's part for BelbeVo: starts App, shows the top popup or the current page as
// text, and hands the user's typing, taps, picks, back presses and camera scans to the app's
// own controls. The tests drive the app through this same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using BelbeVo.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Scandit.BarcodePicker.Unified;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XF.Material.Forms.UI;

namespace BelbeVo.Host
{
    /// <summary>
    /// Everything runs on the thread that builds this object: the constructor captures it as the UI
    /// thread, and Start, Settle, Screen and Run pump the queue themselves. Call them from that
    /// thread, because posted work runs only while one of them pumps.
    /// </summary>
    public class Phone : ICloseApplication
    {
        /// <summary>
        /// A single static key shared by every Phone. Each constructor first unsubscribes it, so
        /// only the newest Phone's handler receives alerts; a test that builds several phones gets
        /// each alert shown once, not once per phone.
        /// </summary>
        static readonly object AlertSubscriber = new object();
        /// <summary>
        /// Looked up with both public and non-public binding flags, so Enable can set the property
        /// whatever its access level.
        /// </summary>
        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// Holds the elements numbered by the last Screen call. Command number N refers to element
        /// N-1 here, so a number means whatever the last printed screen showed at that position.
        /// </summary>
        readonly List<Element> _actions = new List<Element>();
        /// <summary>
        /// The page that Settle last sent Appearing to. It is null before the first Settle.
        /// </summary>
        Page _appeared;

        public Phone()
        {
            Ui = new UiContext();
            // Set before App is constructed, so awaits in app code resume through the Ui queue
            // rather than the thread pool.
            SynchronizationContext.SetSynchronizationContext(Ui);
            // BeginInvokeOnMainThread and Device timers post to the same queue that Settle drains.
            Device.PlatformServices = new PlatformServices(Ui);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            // App code that resolves ICloseApplication gets this Phone, and its closeApplication
            // call only raises Closed.
            DependencyService.RegisterSingleton<ICloseApplication>(this);
            // Removes a subscription left by an earlier Phone under the shared key before adding
            // this one.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, args) => ShowAlert(args));
        }

        public UiContext Ui { get; }

        public App App { get; private set; }

        public bool Closed { get; private set; }

        /// <summary>
        /// Settle throws TimeoutException once this much time passes without the app settling.
        /// </summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The top popup, else the navigation stack's current page.
        /// </summary>
        public Page Top => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? CurrentPage;

        /// <summary>
        /// When MainPage is a NavigationPage this is the page on top of its stack, otherwise
        /// MainPage itself. Popups are never included.
        /// </summary>
        public Page CurrentPage => (App.MainPage as NavigationPage)?.CurrentPage ?? App.MainPage;

        public void Start()
        {
            // PopupNavigation.Instance is static, so popups left by a previous App would otherwise
            // stay on top. The stack is copied with ToList because RemovePageAsync changes it
            // during the loop.
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
            {
                PopupNavigation.Instance.RemovePageAsync(popup);
            }
            App = new App();
            // OnStart is async void, so the work after its first await is only queued. The Settle
            // call that follows pumps it to completion.
            App.SendStart();
            Settle();
        }

        /// <summary>
        /// Only raises the flag. Nothing is torn down, and whoever drives the phone must check
        /// Closed.
        /// </summary>
        public void closeApplication()
        {
            Closed = true;
        }

        /// <summary>
        /// Runs the UI queue until the app has settled: nothing queued, and either a popup that the
        /// user can act on is up, or no popup and no async handler still running.
        /// </summary>
        public void Settle()
        {
            var deadline = DateTime.UtcNow + SettleTimeout;
            while (true)
            {
                // Drains everything already queued without waiting. A callback may post more work,
                // and that is run in the same loop.
                while (Ui.RunOne(TimeSpan.Zero))
                {
                }
                var page = CurrentPage;
                // When the current page has changed, the old page gets Disappearing and the new
                // one gets Appearing. The loop then starts over, because those handlers may queue
                // work or navigate again.
                if (page != _appeared)
                {
                    Enable(page);
                    _appeared?.SendDisappearing();
                    _appeared = page;
                    page.SendAppearing();
                    continue;
                }
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                // Rendering into a scratch list leaves _actions untouched. While a popup is up,
                // running operations do not block settling. For example, an async void handler
                // awaiting an alert keeps Operations at 1 until the alert's button is tapped, so
                // waiting for zero would only end in a timeout.
                if (Ui.IsIdle && (popup != null ? Render(popup, new StringBuilder(), new List<Element>()) > 0 : Ui.Operations == 0))
                {
                    return;
                }
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The app did not settle.");
                }
                // Waits up to 20 ms for a timer or background continuation to post something, so
                // the loop does not spin.
                Ui.RunOne(TimeSpan.FromMilliseconds(20));
            }
        }

        /// <summary>
        /// The screen as text; numbers the elements that the commands act on.
        /// </summary>
        public string Screen()
        {
            var page = Top;
            Enable(page);
            var text = new StringBuilder();
            // The header is the page Title. Without one it is "popup" for a PopupPage, otherwise
            // the page's type name.
            text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? (page is PopupPage ? "popup" : page.GetType().Name) : page.Title)} ==");
            // Refilled on every call, so the numbers in the returned text and in _actions always
            // match.
            _actions.Clear();
            Render(page, text, _actions);
            if (ScanditService.BarcodePicker.IsScanning)
            {
                text.AppendLine("  (the camera is open: scan TEXT shows it a code)");
            }
            return text.ToString();
        }

        /// <summary>
        /// Runs one command against the last screen: type N TEXT, tap N, pick N ITEM, back, scan TEXT.
        /// </summary>
        public string Run(string command)
        {
            // Splitting into at most three parts keeps the rest of the line whole. For example,
            // "type 2 Ann Lee" gives ["type", "2", "Ann Lee"].
            var parts = command.Trim().Split(' ', 3);
            var name = parts[0];
            if (name == "back")
            {
                Back();
            }
            else if (name == "scan" && parts.Length > 1)
            {
                // Everything after "scan " in the trimmed line is passed on, spaces included.
                if (!ScanditService.BarcodePicker.See(command.Trim().Substring(5)))
                {
                    return "(the camera is not open)";
                }
            }
            else if ((name == "type" || name == "tap" || name == "pick") && parts.Length > 1 && int.TryParse(parts[1], out var number))
            {
                // Numbers are 1-based, matching the [N] shown by Render.
                if (number < 1 || number > _actions.Count)
                {
                    return $"(there is no element {number})";
                }
                // Without text the argument is empty, so "type 3" clears entry 3.
                var error = Act(name, _actions[number - 1], parts.Length > 2 ? parts[2] : string.Empty);
                if (error != null)
                {
                    return error;
                }
            }
            else
            {
                return $"(unknown command: {command.Trim()}; use type N TEXT, tap N, pick N ITEM, back, scan TEXT, quit)";
            }
            // Reached only on success; error messages return before any settling. Null means the
            // command ran.
            Settle();
            return null;
        }

        string Act(string name, Element element, string text)
        {
            if (name == "type" && element is Entry entry)
            {
                entry.Text = text;
            }
            else if (name == "pick" && element is SfComboBox combo)
            {
                // Reads the value back: if the combo box did not keep the string, the pick is
                // reported as missing. A non-string item never equals the text.
                combo.SelectedItem = text;
                if (!Equals(combo.SelectedItem, text))
                {
                    return $"(no item {text})";
                }
            }
            else if (name == "tap" && element is Button button)
            {
                ((IButtonController)button).SendClicked();
            }
            else if (name == "tap" && element is Xamarin.Forms.View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                // Fires every tap recognizer on the view, not only the first. Buttons are caught
                // by the branch above, matching Render, which numbers them as buttons.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    tap.SendTapped(view);
                }
            }
            else
            {
                return $"(cannot {name} that element)";
            }
            return null;
        }

        void Back()
        {
            // A popup takes the back press first. When its handler does not claim it, the popup is
            // removed.
            if (PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)
            {
                if (!popup.SendBackButtonPressed())
                {
                    PopupNavigation.Instance.RemovePageAsync(popup);
                }
            }
            else if (!App.MainPage.SendBackButtonPressed() && App.MainPage.Navigation.NavigationStack.Count > 1)
            {
                App.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Turns a DisplayAlert request into an ordinary popup, so it renders, is numbered and can
        /// be tapped like any other page.
        /// </summary>
        void ShowAlert(AlertArguments args)
        {
            var popup = new PopupPage();
            var layout = new StackLayout();
            layout.Children.Add(new Label { Text = args.Title });
            layout.Children.Add(new Label { Text = args.Message });
            // Accept maps to true and Cancel to false. A null button text is skipped, so a
            // one-button alert shows one button.
            foreach (var (text, result) in new[] { (args.Accept, true), (args.Cancel, false) })
            {
                if (text == null)
                {
                    continue;
                }
                var button = new Button { Text = text };
                button.Clicked += (sender, e) =>
                {
                    // The result is set before removal. The Disappearing that removal raises then
                    // calls TrySetResult(false), which has no effect because the result is already
                    // set.
                    args.SetResult(result);
                    PopupNavigation.Instance.RemovePageAsync(popup);
                };
                layout.Children.Add(button);
            }
            // Back closes an alert as its cancel would.
            popup.Disappearing += (sender, e) => args.Result.TrySetResult(false);
            popup.Content = layout;
            PopupNavigation.Instance.PushAsync(popup);
        }

        static void Enable(Page page)
        {
            IsPlatformEnabled.SetValue(page, true);
        }

        /// <summary>
        /// Writes each visible element of the tree; returns how many the user can act on.
        /// </summary>
        static int Render(Element element, StringBuilder text, List<Element> actions)
        {
            // An invisible element hides its whole subtree and adds nothing to actions.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return 0;
            }
            // Adds the element first, so its number is the new count.
            string Number(string line)
            {
                actions.Add(element);
                return $"  [{actions.Count}] {line}";
            }
            string shown = null;
            // A view with tap recognizers is shown as one numbered line captioned by the first
            // label text found inside it. Because shown is set, its children are not rendered
            // separately.
            if (element is Xamarin.Forms.View tappable && !(element is Button) && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                shown = Number(Caption(tappable) ?? "(tap)");
            }
            else if (element is MaterialChip chip)
            {
                shown = $"  chip: {chip.Text}";
            }
            else if (element is Label label)
            {
                // With FormattedText, the span texts are joined without separators.
                var words = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                // An empty label still counts as shown, so nothing is printed and recursion stops.
                shown = string.IsNullOrEmpty(words) ? string.Empty : $"  {words}";
            }
            else if (element is Entry entry)
            {
                // Masked with one asterisk per character; a null Text gives an empty string.
                var typed = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                shown = Number($"{entry.Placeholder}: {typed}");
            }
            else if (element is Button button)
            {
                shown = Number($"({button.Text})");
            }
            else if (element is Image image)
            {
                shown = $"  image: {Source(image.Source)}";
            }
            else if (element is SfComboBox combo)
            {
                var items = combo.ComboBoxSource?.Cast<object>() ?? Enumerable.Empty<object>();
                shown = Number($"{combo.Watermark}: {string.Join(" | ", items)} -- selected: {combo.SelectedItem ?? "none"}");
            }
            else if (element is ListView list)
            {
                var rows = new StringBuilder();
                foreach (var item in list.ItemsSource ?? new object[0])
                {
                    // Each row is built by instantiating the template and binding it to the item.
                    // The cast requires a ViewCell template, and rows get no numbers.
                    var cell = (ViewCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    rows.AppendLine("  - " + string.Join(" ", Labels(cell.View)));
                }
                shown = rows.ToString().TrimEnd();
            }
            else if (element is SfDataGrid grid)
            {
                var rows = new StringBuilder("  | " + string.Join(" | ", grid.Columns.Select(c => c.HeaderText)) + " |");
                foreach (var item in grid.ItemsSource ?? new object[0])
                {
                    // Cell values are read by reflection from the property named by MappingName. A
                    // missing property gives null, which appears as an empty cell.
                    rows.Append(Environment.NewLine + "  | " + string.Join(" | ", grid.Columns.Select(c => item.GetType().GetProperty(c.MappingName)?.GetValue(item))) + " |");
                }
                shown = rows.ToString();
            }
            else if (element is WebView web)
            {
                shown = $"  web page: {(web.Source as UrlWebViewSource)?.Url}";
            }
            if (shown != null)
            {
                if (shown.Length > 0)
                {
                    text.AppendLine(shown);
                }
                // Elements that were shown are leaves. Only elements matching none of the branches
                // above are searched through their logical children.
                return actions.Count;
            }
            // Layouts and other containers land here, and their children are numbered in
            // logical-child order.
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Render(child, text, actions);
            }
            return actions.Count;
        }

        static string Caption(Element element)
        {
            // Searches the whole subtree for label text first, so an image is used only when no
            // label with text exists anywhere below.
            var words = Labels(element).FirstOrDefault();
            if (words != null)
            {
                return words;
            }
            if (element is Image image)
            {
                return $"image: {Source(image.Source)}";
            }
            // Depth-first search through the children for an image caption.
            return ((IElementController)element).LogicalChildren.Select(Caption).FirstOrDefault(c => c != null);
        }

        static IEnumerable<string> Labels(Element element)
        {
            if (element is Label label)
            {
                // Only Text is read here, not FormattedText spans as Render does.
                return string.IsNullOrEmpty(label.Text) ? Enumerable.Empty<string>() : new[] { label.Text };
            }
            return ((IElementController)element).LogicalChildren.SelectMany(Labels);
        }

        static string Source(ImageSource source)
        {
            // Gives the file name for a file source, the URI for a URI source, otherwise ToString.
            // A null source gives null, so the line shows "image: " with nothing after it.
            return source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source?.ToString();
        }
    }
}
