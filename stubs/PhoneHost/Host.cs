// Stand-in for the phone itself: starts EvlaBex's real App as the phone does, then reads
// commands, one a line, and after each prints the screen as text and what the app asked of the
// phone. Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Coding4Fun.Toolkit.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace EvlaBex.PhoneHost
{
    public class Host
    {
        private readonly PhoneApplicationFrame Frame;
        private readonly List<string> Asked = new List<string>();
        private string LastShown = "";

        /// <summary>
        /// Creates the App, raises its launching event and opens the start page of the manifest,
        /// or the address given, as a tile or a link opens the app.
        /// </summary>
        public Host(string startUri = null)
        {
            Deployment.Current.Dispatcher.Attach();
            System.Windows.Phone.Take();
            System.IO.IsolatedStorage.IsolatedStorageSettings.Launch();
            var app = new EvlaBex.Phone.App();
            Frame = app.RootFrame;
            PhoneApplicationService.Current.Launch();
            if (startUri == null)
            {
                var manifest = System.Xml.Linq.XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
                startUri = "/" + manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            }
            Frame.Navigate(Launch(startUri));
            Settle();
        }

        /// <summary>
        /// A tile's address as it is; a link of another app's scheme as the phone hands it on.
        /// </summary>
        private static Uri Launch(string uri)
        {
            return new Uri(uri.Contains("://") ? "/Protocol?encodedLaunchUri=" + Uri.EscapeDataString(uri) : uri, UriKind.Relative);
        }

        public static void Main(string[] args)
        {
            var host = new Host(args.Length > 0 ? args[0] : null);
            Console.WriteLine(host.Screen());
            string line;
            while (!host.Frame.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                if (line.Trim().Length > 0)
                    Console.WriteLine(host.Do(line.Trim()));
        }

        /// <summary>
        /// Runs one command and answers with the screen after it.
        /// </summary>
        public string Do(string command)
        {
            var words = command.Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                if (words[0] == "wait")
                {
                    var until = DateTime.Now.AddSeconds(10);
                    Func<bool> shown = () => { Asked.AddRange(System.Windows.Phone.Take()); return (LastShown + Screen(false) + string.Join("\n", Asked)).Contains(arg); };
                    while (!shown() && DateTime.Now < until)
                    {
                        Pump(false);
                        Thread.Sleep(20);
                    }
                    if (!shown())
                        Asked.Add("error: timed out waiting for \"" + arg + "\"");
                    return Screen();
                }
                Run(words[0], arg);
                Settle();
            }
            catch (Exception ex)
            {
                Asked.Add("error: " + ex.Message);
            }
            return Screen();
        }

        private void Run(string verb, string arg)
        {
            var page = Frame.Content as PhoneApplicationPage;
            var parts = arg.Split(new[] { ' ' }, 2);
            switch (verb)
            {
                case "tap": Tap(arg); break;
                case "type":
                    var text = parts.Length > 1 ? parts[1] : "";
                    if (parts[0] == "prompt" && InputPrompt.Open != null)
                        InputPrompt.Open.Value = text;
                    else if (Find(parts[0]) is TextBox)
                        ((TextBox)Find(parts[0])).Text = text;
                    else
                        ((PasswordBox)Need(parts[0])).Password = text;
                    break;
                case "select": ((Selector)Need(parts[0])).SelectedIndex = int.Parse(parts[1]); break;
                case "scroll":
                    var list = Visible(Need(parts[0])).OfType<ListBox>().First();
                    list.RaiseManipulation(() => list.ScrollTo(parts.Length > 1 && parts[1] == "top" ? 0 : list.FirstVisible + ListBox.Screenful));
                    break;
                case "back": Frame.PressBack(); break;
                case "doubletap":
                    var target = Visible(page).Where(e => e.Name == arg || Text(e).Contains(arg)).Reverse()
                        .FirstOrDefault(e => e.RaiseDoubleTap() || GestureService.Listeners.ContainsKey(e) && GestureService.Listeners[e].RaiseDoubleTap(Centre(e)));
                    if (target == null && !Listener(page).RaiseDoubleTap(Centre(page)))
                        throw new InvalidOperationException("nothing to double tap: " + arg);
                    break;
                case "swipe":
                    var pivot = Visible(page).OfType<Pivot>().FirstOrDefault();
                    int step = arg == "left" ? 1 : -1;
                    if (GestureService.Listeners.ContainsKey(page) || pivot == null)
                        Listener(page).RaiseDrag(-step * page.ActualWidth * 0.5, 0);
                    else
                        pivot.SelectedIndex = (pivot.SelectedIndex + step + pivot.View.Count) % pivot.View.Count;
                    break;
                case "pinch": Listener(page).RaisePinch(Centre(page), double.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "slide":
                    var slider = (Slider)Need(parts[0]);
                    slider.RaiseManipulation(() => slider.Value = double.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "link": Visible(page).OfType<WebBrowser>().Last().Notify(arg); break;
                case "ok":
                case "cancel":
                    if (InputPrompt.Open == null)
                        throw new InvalidOperationException("no prompt is open");
                    InputPrompt.Open.Close(verb == "ok" ? PopUpResult.Ok : PopUpResult.Cancelled);
                    break;
                case "rotate": page.Rotate(); break;
                case "open": Frame.Navigate(Launch(arg)); break;
                case "tick": Deployment.Current.Dispatcher.RunPending(true); break;
                default: throw new InvalidOperationException("unknown command: " + verb);
            }
        }

        /// <summary>
        /// Taps the app bar entry, the element with the name, or the button whose text is the
        /// text ("TEXT#N" for the Nth such button).
        /// </summary>
        private void Tap(string arg)
        {
            var page = (PhoneApplicationPage)Frame.Content;
            var bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                var entry = bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(b => b.Text == arg);
                if (entry != null)
                {
                    // On a real phone a disabled app bar entry simply ignores the tap; this stub
                    // throws instead, and Do turns that into an error line in its output.
                    if (!entry.IsEnabled)
                        throw new InvalidOperationException(arg + " is disabled");
                    entry.OnClick();
                    return;
                }
            }
            var element = Find(arg);
            if (element is Button)
            {
                // A disabled Button on a real phone gets no Click and nothing else happens; here
                // the tap throws, which Do reports as an error line.
                if (!((Button)element).IsEnabled)
                    throw new InvalidOperationException(arg + " is disabled");
                ((Button)element).OnClick();
            }
            else if (element != null)
                element.RaiseTap();
            else
                throw new InvalidOperationException("nothing to tap: " + arg);
        }

        private FrameworkElement Find(string arg)
        {
            var nth = Regex.Match(arg, @"^(.*)#(\d+)$");
            var text = nth.Success ? nth.Groups[1].Value : arg;
            var all = Visible((FrameworkElement)Frame.Content).ToList();
            return all.FirstOrDefault(e => e.Name == arg)
                ?? all.OfType<Button>().Where(b => Text(b) == text).Skip(nth.Success ? int.Parse(nth.Groups[2].Value) - 1 : 0).FirstOrDefault()
                ?? all.OfType<Button>().FirstOrDefault(b => Text(b).StartsWith(text, StringComparison.OrdinalIgnoreCase));
        }

        private FrameworkElement Need(string name)
        {
            return Find(name) ?? throw new InvalidOperationException("no element named " + name);
        }

        private static GestureListener Listener(FrameworkElement e)
        {
            return GestureService.Listeners.ContainsKey(e) ? GestureService.Listeners[e] : throw new InvalidOperationException("no gesture listener on the page");
        }

        private static Point Centre(FrameworkElement e)
        {
            return new Point(e.ActualWidth / 2, e.ActualHeight / 2);
        }

        /// <summary>
        /// The elements on screen: not collapsed or transparent, the selected pivot item only,
        /// and a list's screenful.
        /// </summary>
        private static IEnumerable<FrameworkElement> Visible(FrameworkElement e)
        {
            // Unlike Silverlight on the phone, where an element with zero opacity still takes
            // taps, this stub treats it as off screen, so Find and Tap never reach it.
            if (e == null || e.Visibility == Visibility.Collapsed || e.Opacity == 0)
                yield break;
            yield return e;
            IEnumerable<FrameworkElement> children = e.LogicalChildren;
            if (e is Pivot)
                children = new[] { ((Pivot)e).SelectedContainer };
            else if (e is ListBox)
                children = children.Skip(((ListBox)e).FirstVisible).Take(ListBox.Screenful);
            foreach (var c in children.ToList())
                foreach (var v in Visible(c))
                    yield return v;
        }

        private static string Text(FrameworkElement e)
        {
            if (e is TextBlock)
                return ((TextBlock)e).Text ?? "";
            if (e is ContentControl && ((ContentControl)e).Content != null && !(((ContentControl)e).Content is FrameworkElement))
                return ((ContentControl)e).Content.ToString();
            return string.Join(" ", e.LogicalChildren.Select(Text).Where(t => t.Length > 0));
        }

        /// <summary>
        /// Runs the UI thread's work until it has been idle a quarter of a second, 5 s at most.
        /// </summary>
        private void Settle()
        {
            var until = DateTime.Now.AddSeconds(5);
            var idleSince = DateTime.Now;
            while (DateTime.Now < until && DateTime.Now - idleSince < TimeSpan.FromMilliseconds(250))
            {
                if (Pump(false))
                    idleSince = DateTime.Now;
                Thread.Sleep(10);
            }
        }

        private bool Pump(bool forceTimers)
        {
            try
            {
                return Deployment.Current.Dispatcher.RunPending(forceTimers);
            }
            catch (Exception ex)
            {
                Asked.Add("error: " + ex.Message);
                return true;
            }
        }

        /// <summary>
        /// The screen as text, then (unless only looking) what the app asked of the phone since.
        /// </summary>
        public string Screen(bool take = true)
        {
            var page = Frame.Content as PhoneApplicationPage;
            var sb = new StringBuilder();
            sb.AppendLine("== " + (page == null ? "(no page)" : page.GetType().Name) + " " + Frame.CurrentSource + (page != null && page.Orientation.HasFlag(PageOrientation.Landscape) ? " [landscape]" : "")
                + (page != null && page.Background is System.Windows.Media.SolidColorBrush ? " background " + ((System.Windows.Media.SolidColorBrush)page.Background).Color : ""));
            foreach (var e in Visible(page))
                Describe(sb, e);
            if (page != null && SystemTray.Indicators.ContainsKey(page) && SystemTray.Indicators[page].IsVisible)
                sb.AppendLine("progress: " + SystemTray.Indicators[page].Text);
            var bar = page == null ? null : page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                sb.Append("app bar" + (bar.Mode == ApplicationBarMode.Minimized ? " (mini):" : ":"));
                foreach (ApplicationBarMenuItem b in bar.Buttons)
                    sb.Append(" [" + b.Text + (b.IsEnabled ? "" : " (disabled)") + "]");
                sb.AppendLine(" | menu: " + string.Join(", ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(m => m.Text)));
            }
            if (InputPrompt.Open != null)
                sb.AppendLine("prompt: " + InputPrompt.Open.Title + " - " + InputPrompt.Open.Message + " [" + InputPrompt.Open.Value + "]");
            if (take)
            {
                Asked.AddRange(System.Windows.Phone.Take());
                foreach (var line in Asked)
                    sb.AppendLine("phone: " + line);
                Asked.Clear();
                LastShown = sb.ToString();
            }
            return sb.ToString();
        }

        private static void Describe(StringBuilder sb, FrameworkElement e)
        {
            var name = string.IsNullOrEmpty(e.Name) ? "" : " " + e.Name;
            if (e is TextBlock && !string.IsNullOrEmpty(((TextBlock)e).Text))
                sb.AppendLine("text: " + ((TextBlock)e).Text);
            else if (e is ToggleButton)
                sb.AppendLine((((ToggleButton)e).IsChecked == true ? "[x] " : "[ ] ") + Text(e));
            else if (e is Button)
                sb.AppendLine("[" + Text(e) + "]" + (((Button)e).IsEnabled ? "" : " (disabled)"));
            else if (e is TextBox)
                sb.AppendLine("textbox" + name + ": " + ((TextBox)e).Text);
            else if (e is PasswordBox)
                sb.AppendLine("password" + name + ": " + new string('*', ((PasswordBox)e).Password.Length));
            else if (e is Image && ((Image)e).Source is BitmapImage)
            {
                var t = e.RenderTransform as System.Windows.Media.CompositeTransform;
                sb.AppendLine("image: " + ((Image)e).Source + (t == null || t.TranslateX == 0 && t.TranslateY == 0 && t.ScaleX == 1 ? "" : string.Format(CultureInfo.InvariantCulture, " (at {0:0.#},{1:0.#} zoom {2:0.##})", t.TranslateX, t.TranslateY, t.ScaleX)));
            }
            else if (e is Slider)
                sb.AppendLine("slider" + name + ": " + ((Slider)e).Value.ToString("0.#", CultureInfo.InvariantCulture) + " of " + ((Slider)e).Maximum.ToString("0.#", CultureInfo.InvariantCulture) + (((Slider)e).IsEnabled ? "" : " (disabled)"));
            else if (e is ListPicker)
                sb.AppendLine("picker" + name + ": " + Text(((ListPicker)e).LogicalChildren.ElementAtOrDefault(((ListPicker)e).SelectedIndex) ?? new TextBlock()) + " of " + ((ListPicker)e).LogicalChildren.Count());
            else if (e is Pivot)
                sb.AppendLine("pivot" + name + ": " + string.Join(" | ", e.LogicalChildren.Select((c, i) => (i == ((Pivot)e).SelectedIndex ? "*" : "") + (((PivotItem)c).Header ?? "").ToString().ToUpper())));
            else if (e is Panel && (e.Margin.Left > 1 || e.Opacity < 1))
                sb.AppendLine("indent " + e.Margin.Left + ", opacity " + e.Opacity.ToString("0.#", CultureInfo.InvariantCulture) + ":");
            else if (e is ListBox)
                sb.AppendLine("list" + name + ": " + ((ListBox)e).View.Count + " items, from " + (((ListBox)e).FirstVisible + 1));
            else if (e is WebBrowser && ((WebBrowser)e).Html != null)
            {
                var html = ((WebBrowser)e).Html;
                var body = Regex.Match(html, "<body>(.*)</body>", RegexOptions.Singleline).Groups[1].Value;
                sb.AppendLine("browser: " + System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body, "<(p|div|br)[^>]*>", " "), "<[^>]*>", "")).Trim());
                foreach (Match m in Regex.Matches(body, "<(a|img)[^>]*(href|src)=['\"]([^'\"]*)"))
                    sb.AppendLine("  " + (m.Groups[1].Value == "a" ? "link: " : "image: ") + System.Net.WebUtility.HtmlDecode(m.Groups[3].Value));
            }
        }
    }
}
