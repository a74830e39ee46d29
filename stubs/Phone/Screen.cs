// Stands in for the phone's screen and the user's finger: shows what the app has on screen as text (the top page and its
// visible elements in tree order, interactive ones numbered, then dialogs, the fingerprint prompt, toasts and what the app
// opened) and carries out the user's commands on it through the UI thread (see README "Start the app on the phone").
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using AndroidHost;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Fingerprint;
using Plugin.Maui.AppRating;
using SimpleToolkit.SimpleShell;
using ZXing.Net.Maui.Controls;
using Map = Microsoft.Maui.Controls.Maps.Map;
using Switch = Microsoft.Maui.Controls.Switch;

namespace TextPhone;

public sealed class Screen : IDisposable
{
    sealed record Target(string Text, Action Tap, Action<string> Type = null, Action<string> Pick = null);

    static int requests;
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);
    readonly List<string> news = [];
    readonly Dictionary<ItemsView, Dictionary<object, View>> itemViews = [];
    readonly HashSet<Element> named = [];
    List<Target> targets = [];
    List<string> lines;
    // Set after a command: the next one draws the screen anew first. Kept apart from lines, which a draw on the UI thread
    // may be filling while a quick second tap (TapAtOnce) ends.
    volatile bool stale = true;

    /// <summary>The screen's height in device-independent units.</summary>
    static double ScreenHeight => DeviceDisplay.Current.MainDisplayInfo.Height / DeviceDisplay.Current.MainDisplayInfo.Density;
    int errorsSeen, openedSeen;

    static Screen() => ActivitySource.AddActivityListener(new ActivityListener
    {
        ShouldListenTo = s => s.Name == "System.Net.Http",
        Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
        ActivityStarted = _ => Interlocked.Increment(ref requests),
        ActivityStopped = _ => Interlocked.Decrement(ref requests),
    });

    public Screen()
    {
        Toast.Shown += OnToast;
        AppRating.Requested += OnRating;
    }

    public void Dispose()
    {
        Toast.Shown -= OnToast;
        AppRating.Requested -= OnRating;
    }

    void OnToast(string text) { lock (news) news.Add("Toast: " + text); }
    void OnRating() { lock (news) news.Add("Rating: the store's rating sheet"); }

    /// <summary>Waits until no HTTP request of the app is in flight and the UI thread is idle, or, on a page that keeps
    /// working (a scan, a countdown), until the screen has not changed for two seconds.</summary>
    public void Settle()
    {
        var end = DateTime.UtcNow.AddMinutes(1);
        var (shown, since, still) = ("", DateTime.UtcNow, (string)null);
        string Steady() => Regex.Replace(Render(), "Progress: .*", "");
        while (Phone.Running && DateTime.UtcNow < end)
        {
            bool quiet = Volatile.Read(ref requests) == 0 && ThreadPool.PendingWorkItemCount == 0, idle = Phone.WaitIdle(250);
            if (!quiet || Volatile.Read(ref requests) > 0) shown = "";
            // Idle twice with the same screen in between: work the app started on the thread pool has shown itself by then.
            else if (idle)
            {
                var seen = Steady();
                if (seen == still) return;
                still = seen;
                Thread.Sleep(150);
            }
            else if (Steady() is var now && now != shown) (shown, since) = (now, DateTime.UtcNow);
            else if (DateTime.UtcNow - since > TimeSpan.FromSeconds(2)) return;
        }
    }

    /// <summary>The screen as text; its numbers are the ones the next command uses.</summary>
    public string Render()
    {
        var text = Phone.Running ? Phone.RunOnUi(Draw).GetAwaiter().GetResult() : "(the app is closed)";
        List<string> extra;
        lock (news) extra = [.. news];
        lock (Phone.Opened) extra.AddRange(Phone.Opened.Skip(openedSeen).Select(o => "Opened: " + o));
        lock (Phone.Errors) extra.AddRange(Phone.Errors.Skip(errorsSeen).Select(e => { Console.Error.WriteLine(e); return $"Error: {e.GetType().Name}: {e.Message}"; }));
        return string.Join('\n', [text, .. extra]);
    }

    /// <summary>The number of the first interactive element whose line contains text, or 0.</summary>
    public int Find(string text)
    {
        Render();
        return targets.FindIndex(t => t.Text.Contains(text, StringComparison.OrdinalIgnoreCase)) + 1;
    }

    /// <summary>Carries out one command: tap N, type N text, pick N value, back, wait S, say text, net on|off,
    /// gps LAT LON|on|off, file PATH, terminal RSSI [CARD...]|off, bluetooth on|off, quit. Then waits until the app is idle.</summary>
    public async Task Do(string command)
    {
        var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        lock (news) news.Clear();
        lock (Phone.Opened) openedSeen = Phone.Opened.Count;
        lock (Phone.Errors) errorsSeen = Phone.Errors.Count;
        if (stale) Render();
        Action act = words[0] switch
        {
            "tap" => Get(rest, out _).Tap ?? throw new ArgumentException("That cannot be tapped (pick or type it)."),
            "type" => Bind(Get(rest, out var value).Type, value, "typed into"),
            "pick" => Bind(Get(rest, out var value).Pick, value, "picked"),
            "net" => () => Phone.Online = OnOff(rest),
            "gps" => rest is "on" or "off" ? () => Phone.Gps = OnOff(rest) : Position(rest),
            "file" => () => Phone.NextFilePick = Path.GetFullPath(rest),
            "terminal" => () => BleTerminal.Hold(rest, t => { lock (news) news.Add("Terminal: " + t); }),
            "bluetooth" => () => BleRadio.State = OnOff(rest) ? BluetoothState.On : BluetoothState.Off,
            "wait" => double.TryParse(rest, CultureInfo.InvariantCulture, out _) ? null : throw new ArgumentException("wait SECONDS"),
            "back" or "say" or "quit" => null,
            _ => throw new ArgumentException($"Unknown command \"{words[0]}\"."),
        };
        try
        {
            if (act != null) await Phone.RunOnUi(act);
            else if (words[0] == "back") await (Dismiss() ?? Phone.Back());
            else if (words[0] == "wait") await Task.Delay(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
            else if (words[0] == "say") await Phone.Say(rest);
            else await Phone.Quit();
        }
        catch (Exception e) when (e is not ArgumentException)
        {
            lock (Phone.Errors) Phone.Errors.Add(e);
        }
        stale = true;
        Settle();
    }

    /// <summary>Back on a dialog or the fingerprint prompt cancels it (its last button, refuse).</summary>
    static Task Dismiss()
    {
        var prompt = FingerprintDevice.Pending;
        Dialog dialog;
        lock (Phone.Dialogs) dialog = Phone.Dialogs.LastOrDefault();
        return prompt != null ? Phone.RunOnUi(() => prompt.Answer(false)) : dialog != null ? Phone.RunOnUi(() => dialog.Answer(dialog.Buttons[^1])) : null;
    }

    Target Get(string args, out string value)
    {
        var parts = args.Split(' ', 2);
        value = parts.Length > 1 ? parts[1] : "";
        if (!int.TryParse(parts[0], out int n) || n < 1 || n > targets.Count) throw new ArgumentException($"No element [{parts[0]}] on screen.");
        return targets[n - 1];
    }

    static Action Bind(Action<string> action, string value, string what) =>
        action == null ? throw new ArgumentException($"That cannot be {what}.") : () => action(value);

    static bool OnOff(string value) => value == "on" || (value == "off" ? false : throw new ArgumentException("on or off"));

    static Action Position(string args)
    {
        var p = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length != 2 || !double.TryParse(p[0], CultureInfo.InvariantCulture, out var lat) || !double.TryParse(p[1], CultureInfo.InvariantCulture, out var lon))
            throw new ArgumentException("gps LAT LON");
        return () => Phone.Location = new Location(lat, lon);
    }

    string Draw()
    {
        stale = false;
        lines = [];
        targets = [];
        named.Clear();
        var root = (Phone.Window as Window)?.Page;
        if (root == null) return "(no page)";
        var nav = root.Navigation;
        var first = root is Shell shell ? (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page : root;
        var pages = new[] { first }.Concat(nav.NavigationStack).Concat(nav.ModalStack).Where(p => p != null).Distinct().ToList();
        var top = pages.Last();
        Dialog[] dialogs;
        lock (Phone.Dialogs) dialogs = [.. Phone.Dialogs];
        var prompt = FingerprintDevice.Pending;
        bool live = dialogs.Length == 0 && prompt == null;
        var titleLabel = top.Title is { Length: > 0 } ? null : top.FindByName<Label>("TitleLabel");
        if (titleLabel != null) named.Add(titleLabel);
        var title = top.Title is { Length: > 0 } ? top.Title : titleLabel?.IsVisible == true ? titleLabel.Text : null;
        lines.Add($"== {top.GetType().Name}{(title == null ? "" : $" \"{title}\"")}" +
            (pages.Count > 1 ? $"  (over {string.Join(", ", pages.SkipLast(1).Select(p => p.GetType().Name))})" : ""));
        Walk(top, live);
        if (root is SimpleShell { Content: { } chrome } && top == pages[0]) Walk(chrome, live);
        foreach (var d in dialogs)
        {
            var head = $"{(d.Kind == "sheet" ? "Sheet" : d.Kind == "prompt" ? "Prompt" : "Alert")} \"{d.Title}\"{(d.Message == null ? "" : ": " + d.Message)}";
            if (d.Kind == "prompt") head += " " + Number($"= \"{d.Text}\"", () => { }, s => d.Text = s);
            lines.Add(head + string.Concat(d.Buttons.Select(b => "  " + Number(b, () => d.Answer(b)))));
        }
        if (prompt != null)
            lines.Add($"Fingerprint \"{prompt.Title}\": {prompt.Reason}  {Number("accept", () => prompt.Answer(true))}  {Number("refuse", () => prompt.Answer(false))}");
        return string.Join('\n', lines.Select(l => l.ReplaceLineEndings(" / ")));
    }

    string Number(string text, Action tap, Action<string> type = null, Action<string> pick = null)
    {
        targets.Add(new Target(text, tap, type, pick));
        return $"[{targets.Count}] {text}";
    }

    void Line(bool live, string text, Action tap, Action<string> type = null, Action<string> pick = null) =>
        lines.Add(live ? Number(text, tap, type, pick) : text);

    void Walk(Element e, bool live)
    {
        if (e is SimpleNavigationHost || named.Contains(e)) return;
        var v = e as VisualElement;
        // Hidden, transparent, or slid off the screen (a panel parked below it, as the app's expanders wait).
        if (v != null && (!v.IsVisible || v.Opacity <= 0.01 || Math.Abs(v.TranslationY) >= ScreenHeight)) return;
        bool self = live && (v == null || v.IsEnabled && !v.InputTransparent);
        if (v != null && v.InputTransparent && (v is not Layout l || l.CascadeInputTransparent)) live = false;
        var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        if (taps is { Count: > 0 } && e is not Button)
        {
            var (text, from) = FirstText(e);
            if (from is Label) named.Add(from);
            var single = taps.Where(t => t.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps[0]).ToList();
            // Only recognizers that need at most one tap are fired, each once. When every one
            // needs more taps, the first is fired once anyway, so a double-tap target answers a
            // single tap here, unlike on a device.
            Line(self, $"Tap \"{text}\"", () => single.ForEach(t => SendTapped.Invoke(t, [e, null])));
        }
        switch (e)
        {
            case Label label:
                if (!named.Contains(label) && Text(label) is { Length: > 0 } t && !t.Contains("\\u")) lines.Add($"Label: {t}");
                return;
            case Button b:
                Line(self && b.IsEnabled, $"Button \"{Shown(b, b.Text)}\"{(b.IsEnabled ? "" : " (disabled)")}",
                    () => { var i = (IButton)b; i.Pressed(); i.Released(); i.Clicked(); });
                return;
            case InputView input when input is Entry or Editor:
                Line(self, $"{e.GetType().Name} \"{input.Placeholder}\" = \"{input.Text}\"{(input is Entry { IsPassword: true } ? " (password)" : "")}",
                    () => ((IView)input).IsFocused = true, s => Type(input, s));
                return;
            case CheckBox c:
                Line(self, $"CheckBox \"{Beside(c)}\" {(c.IsChecked ? "on" : "off")}", () => c.IsChecked = !c.IsChecked, null, s => c.IsChecked = Toggle(s, c.IsChecked));
                return;
            case Switch sw:
                Line(self, $"Switch \"{Beside(sw)}\" {(sw.IsToggled ? "on" : "off")}", () => sw.IsToggled = !sw.IsToggled, null, s => sw.IsToggled = Toggle(s, sw.IsToggled));
                return;
            case Picker p:
                Line(self, $"Picker \"{p.Title}\" = \"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}\" [{string.Join(" | ", p.Items.Select((x, i) => $"{i} {x}"))}]", null, null,
                    s => p.SelectedIndex = int.TryParse(s, out var i) && i >= -1 && i < p.Items.Count ? i : throw new ArgumentException("pick N index"));
                return;
            case DatePicker dp:
                // The date is typed as yyyy-MM-dd in place of a calendar. Any other form throws
                // FormatException from ParseExact rather than the usage message other commands
                // give.
                Line(self, $"DatePicker = {dp.Date:yyyy-MM-dd}", null, null, s => dp.Date = DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                return;
            case TimePicker tp:
                // The time is typed as hh:mm, so 09:30 works but 9:30 throws FormatException,
                // since ParseExact demands two-digit hours.
                Line(self, $"TimePicker = {tp.Time:hh\\:mm}", null, null, s => tp.Time = TimeSpan.ParseExact(s, "hh\\:mm", CultureInfo.InvariantCulture));
                return;
            case Image img:
                if (taps is not { Count: > 0 }) lines.Add($"Image: {Source(img.Source)}");
                return;
            case ActivityIndicator ai:
                if (ai.IsRunning) lines.Add("ActivityIndicator: running");
                return;
            case GraphicsView g when g.GetType().GetProperty("Progress")?.GetValue(g) is double progress:
                lines.Add($"Progress: {progress * 100:0} %");
                return;
            case BarcodeGeneratorView qr:
                lines.Add($"Barcode {qr.Format}: \"{qr.Value}\"");
                return;
            case Map map:
                var c0 = map.VisibleRegion?.Center;
                lines.Add(c0 == null ? "Map" : $"Map: {c0.Latitude:0.####}, {c0.Longitude:0.####}");
                lines.AddRange(map.Pins.Select(pin => $"Pin \"{pin.Label}\": {pin.Location?.Latitude:0.####}, {pin.Location?.Longitude:0.####}"));
                return;
            case ChartView chart:
                lines.Add("Chart: " + string.Join(" | ", (chart.Series ?? []).Select(s =>
                    (string.IsNullOrEmpty(s.Name) ? "" : s.Name + ": ") + string.Join(", ", (s.Values as IEnumerable)?.Cast<object>() ?? []))));
                return;
            case DrawingView dv:
                // A tap draws one fixed four-point zigzag in the view's current colour and width,
                // not a stroke the user shapes, so each tap adds or replaces one line per the
                // view's multi-line mode.
                Line(self, $"DrawingView ({dv.Lines.Count} lines)", () => dv.DrawLine([new(10, 40), new(40, 10), new(70, 40), new(100, 10)]));
                return;
            case RefreshView r:
                // Pulling only sets IsRefreshing. This case breaks instead of returning, so the
                // walk still goes on into the refresh view's content.
                Line(self, "RefreshView (pull to refresh)", () => r.IsRefreshing = true);
                break;
            case ItemsView items:
                Items(items, live);
                return;
        }
        foreach (var child in (e as IVisualTreeElement)?.GetVisualChildren().OfType<Element>() ?? []) Walk(child, live);
    }

    /// <summary>A CollectionView's items, each realized once through its item template (as the platform list would) and kept while the item stays.</summary>
    readonly Dictionary<View, DataTemplate> itemTemplates = [];

    void Items(ItemsView view, bool live)
    {
        var source = (view.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? [];
        if (!itemViews.TryGetValue(view, out var made)) itemViews[view] = made = new(ReferenceEqualityComparer.Instance);
        foreach (var gone in made.Keys.Except(source, ReferenceEqualityComparer.Instance).ToList())
        {
            view.RemoveLogicalChild(made[gone]);
            made.Remove(gone);
        }
        if (source.Count == 0 && view.EmptyView != null)
        {
            if (view.EmptyView is View empty)
            {
                if (empty.Parent == null) view.AddLogicalChild(empty);
                Walk(empty, live);
            }
            else lines.Add($"Label: {view.EmptyView}");
        }
        var selectable = view as SelectableItemsView;
        foreach (var item in source)
        {
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            if (made.TryGetValue(item, out var itemView) && itemTemplates.GetValueOrDefault(itemView) != template)
            {
                view.RemoveLogicalChild(itemView);
                itemView = null;
            }
            if (itemView == null)
            {
                // An item whose template is null, or makes no View, is shown as a plain label of
                // the item's ToString() text.
                itemView = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                itemTemplates[itemView] = template;
                itemView.BindingContext = item;
                view.AddLogicalChild(itemView);
                made[item] = itemView;
            }
            if (selectable is { SelectionMode: not SelectionMode.None } && FirstText(itemView) is var (text, from))
            {
                if (from is Label) named.Add(from);
                Line(live, $"Item \"{text}\"{(Selected(selectable, item) ? " (selected)" : "")}", () => Select(selectable, item));
            }
            Walk(itemView, live);
        }
    }

    static bool Selected(SelectableItemsView view, object item) =>
        view.SelectionMode == SelectionMode.Single ? Equals(view.SelectedItem, item) : view.SelectedItems?.Contains(item) == true;

    static void Select(SelectableItemsView view, object item)
    {
        if (view.SelectionMode == SelectionMode.Single) view.SelectedItem = item;
        else if (!view.SelectedItems.Remove(item)) view.SelectedItems.Add(item);
    }

    /// <summary>
    /// Focus is set, the text replaced whole, Completed raised and focus dropped, in that order, so
    /// every typed text acts as if the user pressed return. On a device, Completed fires only on
    /// that key and the text changes a character at a time.
    /// </summary>
    static void Type(InputView input, string text)
    {
        ((IView)input).IsFocused = true;
        input.Text = text;
        if (input is Entry entry) entry.SendCompleted();
        else ((Editor)input).SendCompleted();
        ((IView)input).IsFocused = false;
    }

    static bool Toggle(string value, bool now) => value switch
    {
        "on" => true,
        "off" => false,
        "" or "toggle" => !now,
        _ => throw new ArgumentException("pick N on|off|toggle"),
    };

    static string Text(Label label) => label.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : Shown(label, label.Text);

    /// <summary>Text as a user reads it: an icon glyph (private-use code points) by the element's description, AutomationId or x:Name.</summary>
    static string Shown(Element e, string text)
    {
        if (text == null || !text.Any(ch => ch is >= '\uE000' and <= '\uF8FF')) return text;
        return new[] { SemanticProperties.GetDescription(e), e.AutomationId, e.StyleId }.FirstOrDefault(n => !string.IsNullOrEmpty(n))
            ?? string.Concat(text.Select(ch => ch is >= '\uE000' and <= '\uF8FF' ? $"\\u{(int)ch:X4}" : ch.ToString()));
    }

    static string Source(ImageSource source) => source switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        FontImageSource g => Shown(new Label(), g.Glyph),
        null => "",
        _ => source.GetType().Name,
    };

    /// <summary>The first text a user reads inside an element (its own, or the first visible label, button or image's; an
    /// unnamed icon only when there is nothing else), and where it is.</summary>
    static (string Text, Element From) FirstText(Element e) => FirstText(e, false) is { From: not null } found ? found : FirstText(e, true);

    static (string Text, Element From) FirstText(Element e, bool icons)
    {
        if (e is VisualElement { IsVisible: false }) return ("", null);
        string own = e switch { Label l => Text(l), Button b => Shown(b, b.Text), Image i => Source(i.Source), InputView iv => iv.Text ?? iv.Placeholder, _ => null };
        if (!string.IsNullOrEmpty(own) && (icons || !own.Contains("\\u"))) return (own, e);
        foreach (var child in (e as IVisualTreeElement)?.GetVisualChildren().OfType<Element>() ?? [])
            if (FirstText(child, icons) is { From: not null } found) return found;
        return ("", null);
    }

    /// <summary>The label of a check box or switch: the first text among its siblings after it, else before it.</summary>
    static string Beside(View view)
    {
        var siblings = (view.Parent as IVisualTreeElement)?.GetVisualChildren().OfType<Element>().ToList() ?? [];
        int at = siblings.IndexOf(view);
        return siblings.Skip(at + 1).Concat(siblings.Take(at).Reverse()).Select(s => FirstText(s).Text).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";
    }
}
