// The phone's screen and touch: shows the visible page as text, numbers the controls, and carries
// out the commands (tap, type, pick, date, time, back, menu, notifications) on the UI thread, then
// waits until the app's handlers are done, asking the user each alert, action sheet or photo path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Nortabex;
using OxyPlot;
using Element = Xamarin.Forms.Element;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Plugin.LocalNotifications;
using StandIn;
using Xamarin.Forms;

namespace Device
{
    public class Phone
    {
        readonly Func<string> readLine;
        readonly TextWriter output;
        readonly List<Element> controls = new List<Element>();
        UiThread ui;
        (string Title, string Message, string[] Choices, TaskCompletionSource<string> Answer)? prompt;

        public Phone(Func<string> readLine, TextWriter output)
        {
            this.readLine = readLine;
            this.output = output;
        }

        /// <summary>Starts the UI thread and loads the app, as the phone's platform code does.</summary>
        public void Start()
        {
            ui = new UiThread();
            Host.Ask = (title, message, choices) =>
            {
                var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                prompt = (title, message, choices, answer);
                return answer.Task;
            };
            Host.Show = output.WriteLine;
            Settle(() => new App());
        }

        /// <summary>The page the user sees now.</summary>
        public Page VisiblePage
        {
            get
            {
                Page page = Application.Current.MainPage;
                while (page is NavigationPage || page is MasterDetailPage)
                {
                    page = page is NavigationPage navigationPage ? navigationPage.CurrentPage
                        : ((MasterDetailPage)page).IsPresented ? ((MasterDetailPage)page).Master : ((MasterDetailPage)page).Detail;
                }
                return page;
            }
        }

        /// <summary>Carries out one command; false for quit.</summary>
        public bool Do(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            Element control = words.Length > 1 && int.TryParse(words[1], out int n) && n >= 1 && n <= controls.Count ? controls[n - 1] : null;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "notifications":
                    foreach (var notification in CrossLocalNotifications.Current.Scheduled.Values.OrderBy(x => x.NotifyTime))
                        output.WriteLine($"#{notification.Id} {notification.NotifyTime:yyyy-MM-dd HH:mm} {notification.Title}: {notification.Body}");
                    return true;
                case "menu" when Application.Current.MainPage is MasterDetailPage menu:
                    Settle(() => menu.IsPresented ^= true);
                    break;
                case "back":
                    Settle(() =>
                    {
                        if (Application.Current.MainPage is MasterDetailPage shown && shown.IsPresented)
                            shown.IsPresented = false;
                        else
                            (VisiblePage.Parent as NavigationPage)?.PopAsync();
                    });
                    break;
                case "tap" when control is Button button:
                    if (!button.IsEnabled)
                        output.WriteLine("that button is disabled");
                    else
                        Settle(button.SendClicked);
                    break;
                case "type" or "pick" or "date" or "time" when control is VisualElement { IsEnabled: false }:
                    output.WriteLine("that control is disabled");
                    break;
                case "tap" when control is View view && view.GestureRecognizers.Count > 0:
                    Settle(() => view.GestureRecognizers.ToList().ForEach(g => g.SendTapped(view)));
                    break;
                case "type" when control is Entry entry:
                    Settle(() => entry.Text = words.Length > 2 ? words[2] : "");
                    break;
                case "pick" when control is Picker picker && words.Length > 2:
                    Settle(() => picker.SelectedIndex = int.Parse(words[2]));
                    break;
                case "date" when control is DatePicker datePicker && words.Length > 2:
                    Settle(() => datePicker.Date = DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case "time" when control is TimePicker timePicker && words.Length > 2:
                    Settle(() => timePicker.Time = TimeSpan.ParseExact(words[2], @"hh\:mm", CultureInfo.InvariantCulture));
                    break;
                default:
                    output.WriteLine("commands: tap N, type N text, pick N index, date N yyyy-MM-dd, time N HH:mm, back, menu, notifications, quit");
                    return true;
            }
            return true;
        }

        /// <summary>Runs the action on the UI thread and waits until the app is done, answering what it asks.</summary>
        void Settle(Action action)
        {
            ui.Run(action, () => prompt != null);
            while (prompt != null)
            {
                var (title, message, choices, answer) = prompt.Value;
                output.WriteLine($"? {title}" + (string.IsNullOrEmpty(message) ? "" : $" - {message}"));
                for (int i = 0; i < choices.Length; i++)
                    output.WriteLine($"  {i + 1}) {choices[i]}");
                string line = readLine()?.Trim() ?? "";
                prompt = null;
                answer.SetResult(choices.Length == 0 ? line
                    : int.TryParse(line, out int i2) && i2 >= 1 && i2 <= choices.Length ? choices[i2 - 1]
                    : choices.FirstOrDefault(c => c == line) ?? choices.Last());
                ui.WaitIdle(() => prompt != null);
            }
            if (ui.Crash != null)
            {
                var crash = ui.Crash;
                ui.Crash = null;
                throw new InvalidOperationException("the app crashed: " + crash.Message, crash);
            }
        }

        /// <summary>Writes the visible page: its title, then its visible elements in tree order.</summary>
        public string Screen()
        {
            var text = new StringWriter();
            ui.Send(_ =>
            {
                controls.Clear();
                var page = VisiblePage;
                text.WriteLine($"==== {page.Title} ====");
                Write(page, text, "");
            }, null);
            output.Write(text.ToString());
            return text.ToString();
        }

        void Write(Element element, TextWriter text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string number() { controls.Add(element); return $"[{controls.Count}] "; }
            switch (element)
            {
                case Button button:
                    text.WriteLine($"{indent}{number()}<{button.Text}>" + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case Label label:
                    string labelText = string.IsNullOrEmpty(label.Text) ? null : label.Text;
                    if (label.GestureRecognizers.Count > 0)
                        text.WriteLine($"{indent}{number()}{labelText} (tap)");
                    else if (labelText != null)
                        text.WriteLine(indent + labelText);
                    return;
                case Entry entry:
                    text.WriteLine($"{indent}{number()}entry: " + (string.IsNullOrEmpty(entry.Text) ? $"({entry.Placeholder})" : entry.Text));
                    return;
                case DatePicker datePicker:
                    text.WriteLine($"{indent}{number()}date: {datePicker.Date:yyyy-MM-dd}");
                    return;
                case TimePicker timePicker:
                    text.WriteLine($"{indent}{number()}time: {timePicker.Time:hh\\:mm}");
                    return;
                case Picker picker:
                    var items = picker.ItemTexts.Select((item, i) => $"{i}) {item}");
                    text.WriteLine($"{indent}{number()}picker {picker.Title}: {(picker.SelectedIndex < 0 ? "-" : picker.ItemTexts.ElementAt(picker.SelectedIndex))}" + (picker.IsEnabled ? "" : " (disabled)"));
                    text.WriteLine($"{indent}    {string.Join("  ", items)}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.WriteLine(indent + "(loading...)");
                    return;
                case WebView webView:
                    string state = webView.Html == null ? "loading or failed" : "loaded: " + Regex.Match(webView.Html, "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value;
                    text.WriteLine($"{indent}web: {webView.Source} ({state})");
                    return;
                case PlotView plotView:
                    WritePlot(plotView.Model, text, indent);
                    return;
            }
            if (element is View tappable && tappable.GestureRecognizers.Count > 0)
            {
                text.WriteLine($"{indent}{number()}(tap):");
                indent += "    ";
            }
            foreach (var child in element.LogicalChildren)
                Write(child, text, indent);
        }

        static void WritePlot(PlotModel model, TextWriter text, string indent)
        {
            text.WriteLine($"{indent}plot: {model.Title}");
            var labels = model.Axes.OfType<CategoryAxis>().SelectMany(a => a.ItemsSource.Cast<object>()).ToList();
            foreach (var series in model.Series)
            {
                if (series is ColumnSeries columns)
                {
                    var bars = columns.ItemsSource.Cast<ColumnItem>().ToList();
                    for (int i = 0; i < bars.Count; i++)
                        text.WriteLine($"{indent}  {(i < labels.Count ? labels[i] : i)}: {bars[i].Value}");
                }
                else if (series is LineSeries line)
                {
                    foreach (DataPoint point in line.ItemsSource)
                        text.WriteLine($"{indent}  {point.X}: {point.Y}");
                }
            }
        }
    }
}
