// Stand-in for the device's screen: what the shown pages display, as plain text, and the commands that act on it as a finger would.
// Shown pages: Application.MainPage, or the top of its modal stack; inside it FlyoutPage shows its Detail (its Flyout while
// the menu is open), NavigationPage and TabbedPage their CurrentPage. When the shown pages change, the ones that went get
// SendDisappearing (innermost first) and the new ones SendAppearing (outermost first); a FlyoutPage's Flyout counts as shown.
// Text: the title, toolbar items, tabs (* = current), then the visible views in order (invisible, transparent and zero-sized
// views are skipped; a Grid row or a horizontal layout of a few lines is joined into one line), open dialogs, one-time lines
// (opened/toast/error/no such item), and a line "---".
// Matching TEXT: an exact text first, then a case-insensitive part of a line; dialogs first, inner items before outer ones.
// A field's, switch's or picker's label is its placeholder/title or the nearest sibling that shows text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XApplication = Xamarin.Forms.Application;

namespace Android.Headless
{
    static class Screen
    {
        sealed class Node
        {
            public string Line, Prefix, Field;
            public readonly List<string> Atoms = new List<string>();
            public readonly List<Node> Kids = new List<Node>();
            public Node Parent;
            public int Join;
            public bool Block;
            public Action Tap, Flip;
            public Action<string> Enter;
            public IList<string> Options;
            public Action<int> Choose;
        }

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static List<Page> _shown = new List<Page>();

        static Page Root()
        {
            var main = XApplication.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        internal static void Track()
        {
            var shown = new List<Page>();
            void Collect(Page p)
            {
                if (p == null)
                    return;
                shown.Add(p);
                if (p is FlyoutPage f)
                {
                    Collect(f.Flyout);
                    Collect(f.Detail);
                }
                else
                    Collect((p as IPageContainer<Page>)?.CurrentPage);
            }
            Collect(Root());
            var old = _shown;
            _shown = shown;
            foreach (var page in Enumerable.Reverse(old).Where(p => !shown.Contains(p)))
                MainLoop.Run(page.SendDisappearing);
            foreach (var page in shown.Where(p => !old.Contains(p)))
                MainLoop.Run(page.SendAppearing);
        }

        static List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var p = Root(); p != null; p = p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (p as IPageContainer<Page>)?.CurrentPage)
                chain.Add(p);
            return chain;
        }

        // The screen as nodes: the shown page, and the open dialogs.
        static (Node Content, Node Dialogs) Build()
        {
            var content = new Node();
            var chain = Chain();
            var nav = chain.FindLastIndex(p => p is NavigationPage);
            Add(content, Text(chain.Skip(nav + 1).Select(p => p.Title).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? string.Empty) ?? new Node { Line = string.Empty });
            var tools = new Node { Join = int.MaxValue };
            foreach (var item in chain.SelectMany(p => p.ToolbarItems).Distinct())
                Add(tools, Button(item.Text, () => ((IMenuItemController)item).Activate()));
            Add(content, tools);
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                var tabs = new Node { Join = int.MaxValue, Prefix = "tabs: " };
                foreach (var child in tabbed.Children)
                {
                    var tab = Button(child.Title, () => tabbed.CurrentPage = child);
                    tab.Line += child == tabbed.CurrentPage ? "*" : string.Empty;
                    Add(tabs, tab);
                }
                Add(content, tabs);
            }
            if (chain.LastOrDefault() is ContentPage page)
                Add(content, Build(page.Content));
            var dialogs = new Node();
            foreach (var d in Overlay.Dialogs)
            {
                var node = new Node { Line = "[dialog] " + d.Title };
                if (!string.IsNullOrEmpty(d.Title))
                    node.Atoms.Add(d.Title);
                Add(node, Text(d.Message));
                var buttons = new Node { Join = int.MaxValue };
                foreach (var text in d.Buttons)
                    Add(buttons, Button(text, () => { d.OnButton?.Invoke(text); Overlay.CloseDialog(d); }));
                Add(node, buttons);
                Add(dialogs, node);
            }
            return (content, dialogs);
        }

        static Node Build(Element e)
        {
            if (e == null || e is VisualElement v && (!v.IsVisible || v.Opacity <= 0 || v.HeightRequest == 0 || v.WidthRequest == 0))
                return null;
            if (IsA(e.GetType(), "AdMobView"))
                return new Node { Line = "[ad]" };
            var n = new Node();
            switch (e)
            {
                case Label l:
                    var t = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                    n = Text(l.TextType == TextType.Html && t != null ? Plain(t) : t) ?? n;
                    break;
                case Button b:
                    n = Button(b.Text, ((IButtonController)b).SendClicked);
                    break;
                case ImageButton ib:
                    n = Button(ImageName(ib, ib.Source), ((IButtonController)ib).SendClicked);
                    break;
                case SearchBar s:
                    Field(n, s.Placeholder, s.Text, t => { s.Text = t; ((ISearchBarController)s).OnSearchButtonPressed(); });
                    break;
                case Entry en:
                    // The whole value is set at once and Completed follows right after, so
                    // TextChanged fires once, where typing on a device changes the text key by key
                    // and raises Completed only on the return key.
                    Field(n, en.Placeholder, en.Text, t => { en.Text = t; ((IEntryController)en).SendCompleted(); });
                    break;
                case Editor ed:
                    Field(n, ed.Placeholder, ed.Text, t => { ed.Text = t; ((IEditorController)ed).SendCompleted(); });
                    break;
                case Switch sw:
                    n = Toggle(sw.IsToggled, null, () => sw.IsToggled = !sw.IsToggled);
                    break;
                case CheckBox cb:
                    n = Toggle(cb.IsChecked, null, () => cb.IsChecked = !cb.IsChecked);
                    break;
                case Picker p:
                    n.Line = $"{p.Title}: {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : string.Empty)}";
                    n.Field = p.Title;
                    n.Options = p.Items;
                    // Sets SelectedIndex directly, without the list dialog a device opens for a
                    // picker.
                    n.Choose = i => p.SelectedIndex = i;
                    break;
                case ProgressBar pb:
                    n.Line = $"progress: {pb.Progress:P0}";
                    break;
                case WebView w:
                    var html = (w.Source as HtmlWebViewSource)?.Html;
                    // Only the source's text or URL is shown and nothing is loaded, unlike a
                    // device's web view, which loads and renders the page.
                    var text = html != null ? Plain(html) : (w.Source as UrlWebViewSource)?.Url;
                    n.Line = "web: " + (text?.Length > 300 ? text.Substring(0, 300) + "…" : text);
                    break;
                case Image i:
                    // An image with no gesture recognizers yields no node and is left out of the
                    // text, though a device draws it.
                    if (i.GestureRecognizers.Count > 0)
                        n = Button(ImageName(i, i.Source), null);
                    break;
                case ListView lv:
                    ListRows(n, lv);
                    break;
                case ItemsView iv:
                    ItemRows(n, iv);
                    break;
                case TableView tv:
                    TableRows(n, tv);
                    break;
                case Grid g:
                    foreach (var row in g.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    {
                        var r = new Node { Join = 6 };
                        foreach (var child in row.OrderBy(Grid.GetColumn))
                            Add(r, Build(child));
                        Add(n, r);
                    }
                    break;
                case SwipeView sv:
                    Add(n, Build(sv.Content));
                    break;
                case Layout layout:
                    n.Join = layout is StackLayout sl && sl.Orientation == StackOrientation.Horizontal || layout is FlexLayout fl && (fl.Direction == FlexDirection.Row || fl.Direction == FlexDirection.RowReverse) ? 6 : 0;
                    foreach (var child in layout.Children)
                        Add(n, Build(child));
                    break;
                default:
                    if (IsA(e.GetType(), "SegmentedControl"))
                        Segments(n, (View)e);
                    break;
            }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
            {
                var own = n.Tap;
                n.Tap = () =>
                {
                    own?.Invoke();
                    foreach (var tap in taps)
                        tap.SendTapped(view);
                };
            }
            return n.Line != null || n.Kids.Count > 0 ? n : null;
        }

        static Node BuildCell(Cell cell)
        {
            switch (cell)
            {
                case ViewCell vc:
                    return Build(vc.View);
                case SwitchCell sc:
                    return Toggle(sc.On, sc.Text, () => sc.On = !sc.On);
                case EntryCell ec:
                    return Field(new Node(), ec.Label ?? ec.Placeholder, ec.Text, t => { ec.Text = t; ((IEntryCellController)ec).SendCompleted(); });
                case TextCell tc:
                    var n = Text(tc.Text) ?? new Node();
                    Add(n, Text(tc.Detail));
                    return n;
                default:
                    return null;
            }
        }

        static void ListRows(Node n, ListView lv)
        {
            // Every row, header and footer is built here, not only those scrolled into view as on
            // Android.
            var controller = (IListViewController)lv;
            Add(n, controller.HeaderElement is Cell hc ? BuildCell(hc) : Build(controller.HeaderElement));
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    var header = BuildCell(group.HeaderContent);
                    if (header != null)
                        header.Prefix = "# ";
                    Add(n, header);
                    for (var i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        Add(n, Row(BuildCell(group[i]), () => lv.NotifyRowTapped(gi, ii, group[ii])));
                    }
                }
            else
                for (var i = 0; i < items.Count; i++)
                {
                    var ii = i;
                    Add(n, Row(BuildCell(items[i]), () => lv.NotifyRowTapped(ii, items[ii])));
                }
            Add(n, controller.FooterElement is Cell fc ? BuildCell(fc) : Build(controller.FooterElement));
        }

        // Items of a CollectionView built from its item template with the item as binding context, kept for the next screens.
        static void ItemRows(Node n, ItemsView iv)
        {
            // All items are realized here, not only those in view, unlike Xamarin.Forms on
            // Android, whose CollectionView creates views just for the visible items and recycles
            // them.
            var items = iv.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
            if (items.Count == 0)
                Add(n, iv.EmptyView is View empty ? Build(empty) : Text(iv.EmptyView?.ToString()));
            var realized = Realized.GetOrCreateValue(iv);
            foreach (var item in items)
            {
                if (!realized.TryGetValue(item, out var view))
                {
                    var template = iv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, iv) : iv.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    iv.AddLogicalChild(view);
                    realized[item] = view;
                }
                Add(n, Row(Build(view), () =>
                {
                    if (iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None)
                        s.SelectedItem = item;
                }));
            }
        }

        static void TableRows(Node n, TableView tv)
        {
            var model = ((ITableViewController)tv).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                var title = Text(model.GetSectionTitle(s));
                if (title != null)
                    title.Prefix = "# ";
                Add(n, title);
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    int si = s, ri = r;
                    Add(n, Row(BuildCell(model.GetCell(s, r)), () => model.RowSelected(si, ri)));
                }
            }
        }

        static Node Row(Node row, Action tap)
        {
            if (row == null)
                return null;
            var own = row.Tap;
            row.Tap = () =>
            {
                tap();
                own?.Invoke();
            };
            row.Block = true;
            row.Prefix = "- ";
            return row;
        }

        static void Segments(Node n, View control)
        {
            var type = control.GetType();
            var selected = (int)type.GetProperty("SelectedSegment").GetValue(control);
            var options = ((System.Collections.IEnumerable)type.GetProperty("Children").GetValue(control)).Cast<object>().ToList();
            n.Join = int.MaxValue;
            for (var i = 0; i < options.Count; i++)
            {
                var index = i;
                var option = Button((string)options[i].GetType().GetProperty("Text").GetValue(options[i]), () => type.GetProperty("SelectedSegment").SetValue(control, index));
                option.Line += i == selected ? "*" : string.Empty;
                Add(n, option);
            }
        }

        static bool IsA(Type type, string name) => type != null && (type.Name == name || IsA(type.BaseType, name));

        static string ImageName(VisualElement e, ImageSource source) =>
            AutomationProperties.GetName(e) ?? System.IO.Path.GetFileNameWithoutExtension((source as FileImageSource)?.File ?? "image");

        static Node Text(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            var n = new Node { Line = text };
            n.Atoms.Add(text);
            return n;
        }

        static Node Button(string text, Action tap)
        {
            var n = new Node { Line = $"[{text}]", Tap = tap };
            n.Atoms.Add(text ?? string.Empty);
            return n;
        }

        static Node Field(Node n, string placeholder, string text, Action<string> enter)
        {
            n.Line = $"{placeholder}: {text}";
            n.Field = placeholder;
            n.Enter = enter;
            return n;
        }

        static Node Toggle(bool on, string text, Action flip)
        {
            var n = new Node { Line = (on ? "(x)" : "( )") + (text != null ? " " + text : string.Empty), Flip = flip };
            if (text != null)
                n.Atoms.Add(text);
            return n;
        }

        static void Add(Node parent, Node child)
        {
            if (child == null)
                return;
            child.Parent = parent;
            parent.Kids.Add(child);
        }

        static IEnumerable<Node> Tree(Node n) => n.Kids.SelectMany(Tree).Append(n);
        static IEnumerable<string> Atoms(Node n) => Tree(n).SelectMany(k => k.Atoms);

        static List<string> Lines(Node n)
        {
            var kids = n.Kids.Select(Lines).ToList();
            var joined = kids.Count(k => k.Count > 0) > 1 && kids.Sum(k => k.Count) <= n.Join && !n.Kids.SelectMany(Tree).Any(k => k.Block);
            var lines = (n.Line != null ? new[] { n.Line } : new string[0]).Concat(joined ? new[] { string.Join(" ", kids.SelectMany(k => k)) } : kids.SelectMany(k => k)).ToList();
            if (n.Prefix != null && lines.Count > 0)
                lines[0] = n.Prefix + lines[0];
            return lines;
        }

        // HTML as the device shows it: the text without tags.
        static string Plain(string html) =>
            WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ")).Trim();

        // The texts of a control: its own, its placeholder/title, and those of the nearest sibling (before, then after) showing text.
        static List<string> Labels(Node n)
        {
            var labels = n.Atoms.Concat(new[] { n.Field }).Where(a => !string.IsNullOrEmpty(a)).ToList();
            for (var at = n; at.Parent != null && !at.Block; at = at.Parent)
            {
                var siblings = at.Parent.Kids;
                var index = siblings.IndexOf(at);
                var near = siblings.Take(index).Reverse().Concat(siblings.Skip(index + 1)).FirstOrDefault(s => Atoms(s).Any());
                if (near != null)
                    return labels.Concat(Atoms(near)).ToList();
            }
            return labels;
        }

        static bool Matches(IEnumerable<string> texts, string wanted, bool exact) =>
            texts.Any(t => exact ? t == wanted : t.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);

        // The first node (dialogs first, inner before outer) that matches.
        static Node Find(Func<Node, bool> match)
        {
            var (content, dialogs) = Build();
            return Tree(dialogs).Concat(Tree(content)).FirstOrDefault(match);
        }

        // "FIELD REST" split at each space, the longest FIELD first; a quoted FIELD is taken as it is.
        static IEnumerable<(string Field, string Value)> Splits(string text)
        {
            if (text.StartsWith("\"") && text.IndexOf('"', 1) > 0)
                return new[] { (text.Substring(1, text.IndexOf('"', 1) - 1), text.Substring(text.IndexOf('"', 1) + 1).Trim()) };
            var words = text.Split(' ');
            return Enumerable.Range(1, Math.Max(0, words.Length - 1)).Reverse().Select(i => (string.Join(" ", words.Take(i)), string.Join(" ", words.Skip(i))));
        }

        internal static void Execute(string command)
        {
            var line = command.Trim();
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            switch (verb)
            {
                case "":
                case "show":
                    return;
                case "menu":
                    var flyout = Chain().OfType<FlyoutPage>().LastOrDefault();
                    if (flyout == null)
                        Overlay.Note("no menu");
                    else
                        flyout.IsPresented = true;
                    return;
                case "back":
                    Activity.Stack.LastOrDefault()?.OnBackPressed();
                    return;
                case "tap":
                case "toggle":
                    Func<Node, IEnumerable<string>> texts = n => verb == "tap" ? (n.Tap != null ? Atoms(n).Concat(Lines(n)) : new string[0]) : (n.Flip != null ? Labels(n) : new string[0]);
                    var found = Find(n => Matches(texts(n), rest, true)) ?? Find(n => Matches(texts(n), rest, false));
                    if (found != null)
                    {
                        (verb == "tap" ? found.Tap : found.Flip)();
                        return;
                    }
                    break;
                case "type":
                case "pick":
                    foreach (var exact in new[] { true, false })
                        foreach (var (field, value) in Splits(rest))
                        {
                            var target = Find(n => (verb == "type" ? n.Enter != null : n.Choose != null && Matches(n.Options, value, exact)) && Matches(Labels(n), field, exact));
                            if (target?.Enter != null)
                                target.Enter(value);
                            else if (target != null)
                                target.Choose(Enumerable.Range(0, target.Options.Count).OrderBy(i => target.Options[i] == value ? 0 : 1).First(i => Matches(new[] { target.Options[i] }, value, exact)));
                            if (target != null)
                                return;
                        }
                    break;
                default:
                    Overlay.Note("unknown command: " + verb + " (show, tap, type, toggle, pick, menu, back, quit)");
                    return;
            }
            Overlay.Note("no such item: " + rest);
        }

        internal static string Print()
        {
            var (content, dialogs) = Build();
            var text = new StringBuilder();
            foreach (var line in Lines(content).Concat(Lines(dialogs)).Concat(Overlay.TakeNotes()))
                text.Append(line).Append('\n');
            return text.Append("---\n").ToString();
        }
    }
}
