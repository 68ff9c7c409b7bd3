// The phone stand-in's text screen: what a reader would see, with a number on everything a
// finger can use, and the commands that use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using SilentiumApps.Xamarin.Base.Controls;
using SilentiumApps.Xamarin.Base.Popup;
using Xamarin.Forms;

namespace PhoneHost
{
    public class Screen
    {
        /// <summary>
        /// One thing a finger can use, as shown on the last drawn screen.
        /// </summary>
        public class Element
        {
            public string Kind;
            public string Text;
            public object Target;
            public Action Tap;
        }

        private readonly StringBuilder text = new StringBuilder();

        public List<Element> Elements { get; } = new List<Element>();

        public string Draw()
        {
            text.Clear();
            Elements.Clear();
            var page = Application.Current?.MainPage;
            if (page is MasterDetailPage md)
            {
                var header = (md.Detail as NavigationPage)?.CurrentPage?.BindingContext as BrilaTra.ViewModels.LayoutPageDetailViewModel;
                if (header != null)
                    Line(0, "== " + header.Title + " ==");
            }
            if (page != null)
                DrawPage(page, 0);
            if (Phone.Alert != null)
            {
                var alert = Phone.Alert;
                Line(0, "** alert: " + alert.Title + " — " + alert.Message);
                if (alert.Accept != null)
                    Add(1, "button", alert.Accept, alert, () => Answer(true));
                if (alert.Cancel != null)
                    Add(1, "button", alert.Cancel, alert, () => Answer(false));
            }
            if (Phone.Sheet != null)
            {
                var sheet = Phone.Sheet;
                Line(0, "** choose: " + sheet.Title);
                foreach (var button in sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))
                    Add(1, "button", button, sheet, () => { Phone.Sheet = null; sheet.SetResult(button); });
            }
            return text.ToString();
        }

        static void Answer(bool accept)
        {
            var alert = Phone.Alert;
            Phone.Alert = null;
            alert.SetResult(accept);
        }

        void Line(int depth, string line)
        {
            text.Append(new string(' ', depth * 2)).AppendLine(line);
        }

        void Add(int depth, string kind, string label, object target, Action tap)
        {
            Elements.Add(new Element { Kind = kind, Text = label ?? "", Target = target, Tap = tap });
            Line(depth, $"[{Elements.Count}] {kind}: {label}");
        }

        void DrawPage(Page page, int depth)
        {
            switch (page)
            {
                case MasterDetailPage md:
                    if (md.IsPresented)
                    {
                        Line(depth, "-- menu --");
                        DrawPage(md.Master, depth + 1);
                        Line(depth, "-- end of menu --");
                    }
                    DrawPage(md.Detail, depth);
                    break;
                case NavigationPage nav:
                    DrawPage(nav.CurrentPage, depth);
                    break;
                case ContentPage content:
                    Draw(content.Content, depth);
                    break;
            }
        }

        void Draw(View view, int depth)
        {
            if (view == null || !view.IsVisible)
                return;

            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null && !(view is Label) && !(view is IconButtonControl))
            {
                var label = string.Join(" ", Texts(view));
                var image = Images(view).FirstOrDefault();
                Add(depth, "tap", label.Length > 0 ? label : image, view, () => tap.SendTapped(view));
                depth++;
                if (label.Length > 0 || image != null)
                {
                    DrawInputsOnly(view, depth);
                    return;
                }
            }

            switch (view)
            {
                case PopupLayer layer:
                    for (var i = 0; i < layer.Children.Count; i++)
                    {
                        if (i > 0)
                            Line(depth, "-- pop-up --");
                        Draw(layer.Children[i], depth);
                    }
                    break;
                case CarouselViewControl carousel:
                    var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    Line(depth, $"<carousel {carousel.Position + 1} of {count}>");
                    Elements.Add(new Element { Kind = "carousel", Text = "", Target = carousel });
                    Draw(carousel.Content, depth + 1);
                    break;
                case IconButtonControl icon:
                    Add(depth, "icon", icon.Icon, icon, () => icon.Command?.Execute(null));
                    break;
                case LoadingControl loading:
                    if (loading.IsLoading)
                        Line(depth, "(loading…)");
                    break;
                case ListView list:
                    DrawList(list, depth);
                    break;
                case ScrollView scroll:
                    Draw(scroll.Content, depth);
                    break;
                case ContentView contentView:
                    Draw(contentView.Content, depth);
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children)
                        Draw(child, depth);
                    break;
                case Label label:
                    DrawLabel(label, depth);
                    break;
                case Button button:
                    if (button.IsEnabled)
                        Add(depth, "button", button.Text, button, () => ((IButtonController)button).SendClicked());
                    else
                        Line(depth, "(disabled) " + button.Text);
                    break;
                case Entry entry:
                    Add(depth, "entry", $"\"{entry.Text}\" ({entry.Placeholder})", entry, null);
                    break;
                case Editor editor:
                    Add(depth, "editor", $"\"{editor.Text}\" ({editor.Placeholder})", editor, null);
                    break;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(i => i?.ToString()) ?? picker.Items;
                    Add(depth, "picker", $"{picker.SelectedItem ?? picker.Title} of [{string.Join(", ", items)}]", picker, null);
                    break;
                case Switch toggle:
                    Add(depth, "switch", toggle.IsToggled ? "on" : "off", toggle, () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case WebView web:
                    Line(depth, "web view: " + ((web.Source as UrlWebViewSource)?.Url ?? "(page)"));
                    Elements.Add(new Element { Kind = "web", Text = "", Target = web });
                    break;
                case Image image:
                    var name = (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString();
                    if (name != null && image.Source is UriImageSource)
                        Line(depth, "image: " + name);
                    break;
            }
        }

        void DrawInputsOnly(View view, int depth)
        {
            foreach (var child in Children(view))
            {
                if (!child.IsVisible)
                    continue;
                if (child is Entry || child is Editor || child is Picker || child is Switch || child is Button || child is ListView || child is IconButtonControl || child.GestureRecognizers.Count > 0)
                    Draw(child, depth);
                else
                    DrawInputsOnly(child, depth);
            }
        }

        static IEnumerable<View> Children(View view)
        {
            switch (view)
            {
                case ContentView c:
                    return c.Content != null ? new[] { c.Content } : new View[0];
                case ScrollView s:
                    return s.Content != null ? new[] { s.Content } : new View[0];
                case Layout<View> l:
                    return l.Children;
                default:
                    return new View[0];
            }
        }

        static IEnumerable<string> Texts(View view)
        {
            if (!view.IsVisible)
                yield break;
            if (view is Label label)
            {
                var t = LabelText(label);
                if (!string.IsNullOrWhiteSpace(t))
                    yield return t;
            }
            if (view is Button button && !string.IsNullOrWhiteSpace(button.Text))
                yield return button.Text;
            foreach (var child in Children(view))
                foreach (var t in Texts(child))
                    yield return t;
        }

        static IEnumerable<string> Images(View view)
        {
            if (view is Image image && image.Source is FileImageSource file)
                yield return file.File;
            if (view is IconButtonControl icon)
                yield return icon.Icon;
            foreach (var child in Children(view))
                foreach (var i in Images(child))
                    yield return i;
        }

        static string LabelText(Label label)
        {
            return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
        }

        void DrawLabel(Label label, int depth)
        {
            var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                Add(depth, "tap", LabelText(label), label, () => tap.SendTapped(label));
                return;
            }
            if (label.FormattedText != null)
            {
                foreach (var span in label.FormattedText.Spans)
                {
                    var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (spanTap != null)
                        Add(depth, "tap", span.Text, span, () => spanTap.SendTapped(label));
                    else if (!string.IsNullOrWhiteSpace(span.Text))
                        Line(depth, span.Text);
                }
                return;
            }
            if (!string.IsNullOrWhiteSpace(label.Text))
                Line(depth, label.Text);
        }

        void DrawList(ListView list, int depth)
        {
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            Elements.Add(new Element { Kind = "list", Text = "", Target = list });
            Line(depth, $"<list of {items.Count}>");
            if (list.Header is View header)
                Draw(header, depth + 1);
            // Every row is drawn and gets a freshly made cell, while a real list builds cells only
            // for rows on screen, so a long list shows in full here.
            for (var i = 0; i < items.Count; i++)
            {
                var cell = Cell(list, items[i]);
                var row = i;
                Add(depth + 1, "row", string.Join(" · ", Texts((cell as ViewCell)?.View ?? new ContentView())), list, () => list.NotifyRowTapped(row, cell));
                if (cell is ViewCell viewCell)
                {
                    DrawInputsOnly(viewCell.View, depth + 2);
                    foreach (var action in viewCell.ContextActions)
                        Add(depth + 2, "action", action.Text, action, () => ((IMenuItemController)action).Activate());
                }
            }
            if (list.Footer is View footer)
                Draw(footer, depth + 1);
        }

        static Cell Cell(ListView list, object item)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
            cell.BindingContext = item;
            cell.Parent = list;
            return cell;
        }

        #region Commands

        public Element Find(string which)
        {
            if (int.TryParse(which, out var number))
                return number >= 1 && number <= Elements.Count ? Elements[number - 1] : null;
            return Elements.FirstOrDefault(e => e.Tap != null && e.Text.Equals(which, StringComparison.OrdinalIgnoreCase))
                ?? Elements.FirstOrDefault(e => e.Tap != null && e.Text.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? Elements.FirstOrDefault(e => e.Text.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Runs a reader's command; returns what went wrong, or null.
        /// </summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (verb)
            {
                case "tap":
                case "answer":
                {
                    var element = Find(rest);
                    if (element?.Tap == null)
                        return "nothing to tap: " + rest;
                    element.Tap();
                    return null;
                }
                case "type":
                {
                    var args = rest.Split(' ', 2);
                    var element = Find(args[0]);
                    var value = args.Length > 1 ? args[1] : "";
                    // The whole value is set in one step, so TextChanged fires once, while typing
                    // on a real keyboard fires it for each key.
                    if (element?.Target is Entry entry)
                        entry.Text = value;
                    else if (element?.Target is Editor editor)
                        editor.Text = value;
                    else
                        return "no entry " + args[0];
                    return null;
                }
                case "enter":
                {
                    if (Find(rest)?.Target is Entry entry)
                    {
                        entry.SendCompleted();
                        return null;
                    }
                    return "no entry " + rest;
                }
                case "pick":
                {
                    var args = rest.Split(' ', 2);
                    if (Find(args[0])?.Target is Picker picker && args.Length > 1)
                    {
                        var items = picker.ItemsSource?.Cast<object>().ToList() ?? picker.Items.Cast<object>().ToList();
                        var item = items.FirstOrDefault(i => string.Equals(i?.ToString(), args[1], StringComparison.OrdinalIgnoreCase));
                        if (item == null)
                            return "no item " + args[1];
                        picker.SelectedItem = item;
                        return null;
                    }
                    return "no picker " + args[0];
                }
                case "toggle":
                {
                    if (Find(rest)?.Target is Switch toggle)
                    {
                        toggle.IsToggled = !toggle.IsToggled;
                        return null;
                    }
                    return "no switch " + rest;
                }
                case "select":
                {
                    var element = Find(rest);
                    if (element?.Kind != "row")
                        return "no row " + rest;
                    element.Tap();
                    return null;
                }
                case "scroll":
                {
                    var lists = Elements.Where(e => e.Kind == "list").Select(e => (ListView)e.Target).ToList();
                    var list = int.TryParse(rest, out var n) && n >= 1 && n <= lists.Count ? lists[n - 1] : lists.LastOrDefault();
                    var items = list?.ItemsSource?.Cast<object>().ToList();
                    if (items == null || items.Count == 0)
                        return "no list to scroll";
                    // The platform tells the list each row that comes into view; at the end, the last.
                    list.SendCellAppearing(Cell(list, items[items.Count - 1]));
                    return null;
                }
                case "swipe":
                {
                    var carousel = Elements.Where(e => e.Kind == "carousel").Select(e => (CarouselViewControl)e.Target).LastOrDefault();
                    if (carousel == null)
                        return "no carousel";
                    var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    var next = carousel.Position + (rest == "right" ? -1 : 1);
                    if (next < 0 || next >= count)
                        return "no more pages that way";
                    carousel.Position = next;
                    return null;
                }
                case "back":
                {
                    var page = Application.Current.MainPage;
                    if (!page.SendBackButtonPressed())
                        Phone.Quit();
                    return null;
                }
                case "web":
                {
                    var web = Elements.Where(e => e.Kind == "web").Select(e => (WebView)e.Target).LastOrDefault();
                    if (web == null)
                        return "no web view";
                    WebPage.Navigate(web, rest);
                    return null;
                }
                default:
                    return "unknown command: " + verb + " (help lists them)";
            }
        }

        public const string Help = @"commands:
  tap N|TEXT        tap a button, a tappable label or span, an icon (by its image name), a row action
  type N TEXT       type into entry or editor N
  enter N           the keyboard's return key on entry N
  pick N ITEM       pick ITEM in picker N
  toggle N          flip switch N
  select N|TEXT     select a list row
  scroll [N]        scroll list N (the last one) to its end
  swipe [left|right] swipe the carousel (left: next)
  answer TEXT       answer the alert or action sheet
  back              the hardware back button
  web URL           the open web view goes to URL as its page would
  help, quit";

        #endregion
    }
}
