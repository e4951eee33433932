// Stand-in for Xamarin.Forms.Platform.Android's page rendering: shows the Forms pages as text on the device and drives them by its commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using AndroidHost;
using Xamarin.CommunityToolkit.UI.Views;

namespace Xamarin.Forms.Platform.Android
{
    // Screen: the visible page (top modal page, else the flyout detail's current page), its toolbar items as "-- menu",
    // then the flyout when open, popups and alerts. Targets are found by x:Name (StyleId), AutomationId, then visible text.
    // Typing puts the text into the field; a trailing newline presses the keyboard's action key (Completed, search).
    sealed class FormsScreen : IScreenContent
    {
        readonly Application _app;
        InputView _focused;
        string _prefix, _flag;
        public FormsScreen(Application app) { _app = app; }

        static void Error(string message) => AndroidHost.Device.Current?.Error(message);

        #region What is on the screen
        Page Top => _app._modals.LastOrDefault() ?? _app.MainPage;
        List<Page> Chain => Application.Chain(Top).Where(p => !(p.Parent is FlyoutPage f && f.Flyout == p)).ToList();
        Page Leaf => Chain.LastOrDefault();
        FlyoutPage Flyout => _app._modals.Count == 0 && _app.MainPage is FlyoutPage f && f.IsPresented && f.Flyout != null ? f : null;

        // Where targets are looked for, topmost first.
        IEnumerable<Element> Layers()
        {
            foreach (var p in _app._popups.AsEnumerable().Reverse()) yield return p;
            if (Flyout != null) yield return Flyout.Flyout;
            if (Leaf != null)
            {
                yield return Leaf;
                if (NavigationPage.GetTitleView(Leaf) is View tv) yield return tv;
            }
        }

        static IEnumerable<Element> Children(Element e)
        {
            switch (e)
            {
                case ContentPage cp: return One(cp.Content);
                case Expander x: return x.IsExpanded ? new Element[] { x.Header, x.Content } : One(x.Header);
                case ContentView cv: return One(cv.Content);
                case ScrollView sv: return One(sv.Content);
                case Grid g: return g.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
                case Layout<View> l: return l.Children;
                case Sharpnado.Tabs.TabHostView th: return th.Tabs;
                case ViewCell vc: return One(vc.View);
                case ItemsView iv: return iv.Rows().Select(r => r.View);
                default: return Enumerable.Empty<Element>();
            }
        }

        static IEnumerable<Element> One(Element e) => e == null ? Enumerable.Empty<Element>() : new[] { e };

        static IEnumerable<Element> Visible(Element e)
        {
            if (e is VisualElement ve && !ve.IsVisible) yield break;
            Renderers.Attach(e);
            yield return e;
            foreach (var c in Children(e).ToList()) foreach (var d in Visible(c)) yield return d;
            if (e is ItemsView iv)
                foreach (var extra in new[] { (iv as StructuredItemsView)?.Header, (iv as StructuredItemsView)?.Footer, (iv as ListView)?.Header, (iv as ListView)?.Footer, iv.Rows().Count == 0 ? iv.EmptyView : null }.OfType<Element>())
                    foreach (var d in Visible(extra)) yield return d;
        }

        static string Id(Element e) => e.StyleId ?? e.AutomationId;

        static string Html(string s) => s == null ? null : WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(s, @"<(br|/p|/div|/li)[^>]*>", " "), "<[^>]+>", "")).Trim();

        // Icon-font characters (private use areas) show as their code points.
        static string Glyphs(string s) => s == null ? null : Regex.Replace(s, "[\uE000-\uF8FF]|[\uDB80-\uDBFF][\uDC00-\uDFFF]", m => "U+" + char.ConvertToUtf32(m.Value, 0).ToString("X4"));

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l: return Glyphs(l.FormattedText != null ? l.FormattedText.ToString() : l.TextType == TextType.Html ? Html(l.Text) : l.Text);
                case Button b: return b.Text ?? b.ImageSource?.Describe();
                case Entry en when en.IsPassword: return string.IsNullOrEmpty(en.Text) ? en.Text : new string('•', en.Text.Length);
                case InputView iv: return iv.Text;
                case ImageButton ib: return ib.Source?.Describe();
                case Image i: return i.Source?.Describe();
                case FFImageLoading.Forms.CachedImage ci: return ci.Source?.Describe();
                case SkiaSharp.Extended.UI.Controls.SKLottieView lv: return lv.Source?.ToString();
                case Picker p: return p.SelectedIndex >= 0 && p.SelectedIndex < p.Choices.Count ? p.Choices[p.SelectedIndex]?.ToString() : p.Title;
                case DatePicker d: return d.Date.ToString(d.Format ?? "d", CultureInfo.CurrentCulture);
                case WebView w: return w.CurrentUrl;
                case ProgressBar pb: return pb.Progress.ToString("0.00", CultureInfo.InvariantCulture);
                case Sharpnado.Tabs.TabItem t: return t.Caption;
                default: return null;
            }
        }

        static bool Shows(Element e)
            => !(e is Cell) && (Id(e) != null || TextOf(e) != null || e.GetType().Assembly != typeof(Element).Assembly || e is ItemsView || e is InputView || e is Switch
               || e is CheckBox || e is IButtonElement || e is Picker || e is DatePicker || e is WebView || e is Sharpnado.Tabs.TabHostView || e is Expander || e is GoogleMaps.Map
               || (e is ActivityIndicator a && a.IsRunning) || (e is View v && v.HasGestures));

        static List<string> Flags(Element e)
        {
            var f = new List<string>();
            if (e is Switch s) f.Add(s.IsToggled ? "checked" : "unchecked");
            if (e is CheckBox c) f.Add(c.IsChecked ? "checked" : "unchecked");
            if (e is Sharpnado.Tabs.TabItem t && t.IsSelected) f.Add("selected");
            if (e is ActivityIndicator) f.Add("running");
            if (e is GoogleMaps.Map m && m.MapType != GoogleMaps.MapType.Street) f.Add(m.MapType.ToString().ToLowerInvariant());
            if (e is InputView iv && string.IsNullOrEmpty(iv.Text) && !string.IsNullOrEmpty(iv.Placeholder)) f.Add("hint: " + iv.Placeholder);
            if (e is VisualElement ve && (!ve.IsEnabled || (e is IButtonElement b && b.Command?.CanExecute(b.CommandParameter) == false))) f.Add("disabled");
            return f;
        }
        #endregion

        #region Render
        public void Render(ScreenWriter w)
        {
            var leaf = Leaf;
            if (leaf == null) { w.Raw("== (no page)"); return; }
            w.Raw("== " + leaf.GetType().Name + " \"" + ScreenWriter.OneLine(leaf.Title) + "\"");
            var tools = Chain.SelectMany(p => p.ToolbarItems).Select(MenuText).ToList();
            if (tools.Count > 0) w.Raw("-- menu: " + string.Join(" | ", tools));
            foreach (var tp in Chain.OfType<TabbedPage>())
            {
                w.Line(0, "Tabs", Id(tp), null);
                for (int i = 0; i < tp.Children.Count; i++) { w.RowPrefix = "[" + i + "]"; w.Line(1, "Tab", Id(tp.Children[i]), tp.Children[i].Title, tp.CurrentPage == tp.Children[i] ? "selected" : null); }
            }
            if (NavigationPage.GetTitleView(leaf) is View title) Draw(w, title, 0);
            Draw(w, leaf, 0);
            if (Flyout != null) { w.Raw("-- flyout " + Flyout.Flyout.GetType().Name + " \"" + ScreenWriter.OneLine(Flyout.Flyout.Title) + "\""); Draw(w, Flyout.Flyout, 1); }
            foreach (var p in _app._popups) { w.Raw("-- popup " + p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + ScreenWriter.OneLine(p.Title) + "\"")); Draw(w, p, 1); }
            foreach (var d in Dialogs)
                w.Raw("-- dialog \"" + ScreenWriter.OneLine(d.Title ?? "") + "\"" + (d.Message != null ? ": \"" + ScreenWriter.OneLine(d.Message) + "\"" : "") + string.Concat(d.Buttons.Select(b => " [" + b + "]")));
        }

        static string MenuText(ToolbarItem t) => t.Text ?? Id(t) ?? t.IconImageSource?.Describe();

        void Line(ScreenWriter w, int depth, string type, string id, string text, List<string> flags)
        {
            if (_prefix != null) { w.RowPrefix = _prefix; if (_flag != null) flags.Add(_flag); _prefix = _flag = null; }
            w.Line(depth, type, id, text, flags.ToArray());
        }

        internal void Draw(ScreenWriter w, Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            Renderers.Attach(e);
            if (!(e is Page) && Shows(e)) { Line(w, depth, Regex.Replace(e.GetType().Name, "`.*", ""), Id(e), TextOf(e), Flags(e)); depth++; }
            if (e is ItemsView iv) { DrawItems(w, iv, depth); return; }
            if (e is GoogleMaps.Map m)
                for (int i = 0; i < m.Pins.Count; i++)
                {
                    _prefix = "[" + i + "]";
                    Line(w, depth, "Pin", null, m.Pins[i].Label + (string.IsNullOrEmpty(m.Pins[i].Address) ? "" : " - " + m.Pins[i].Address), m.SelectedPin == m.Pins[i] ? new List<string> { "selected" } : new List<string>());
                }
            foreach (var c in Children(e).ToList()) Draw(w, c, depth);
        }

        void DrawItems(ScreenWriter w, ItemsView iv, int depth)
        {
            void Extra(object o) { if (o is Element el) Draw(w, el, depth); else if (!string.IsNullOrEmpty(o?.ToString())) Line(w, depth, "Label", null, o.ToString(), new List<string>()); }
            Extra((iv as StructuredItemsView)?.Header ?? (iv as ListView)?.Header);
            var rows = iv.Rows();
            if (rows.Count == 0) Extra(iv.EmptyView);
            for (int i = 0; i < rows.Count; i++)
            {
                _prefix = "[" + i + "]";
                var sel = iv is SelectableItemsView s ? s.SelectedItem : iv is ListView l ? l.SelectedItem : iv is CarouselView c ? c.CurrentItem : null;
                _flag = sel != null && Equals(sel, rows[i].Item) ? "selected" : null;
                Draw(w, rows[i].View, depth);
                if (_prefix != null) Line(w, depth, "Row", null, null, new List<string>());
            }
            Extra((iv as StructuredItemsView)?.Footer ?? (iv as ListView)?.Footer);
        }
        #endregion

        #region Commands
        static List<Dialog> Dialogs { get { lock (Dialog.Open) return Dialog.Open.ToList(); } }

        Element Find(string target)
        {
            foreach (var layer in Layers().ToList())
            {
                var all = Visible(layer).ToList();
                var e = all.FirstOrDefault(x => x.StyleId == target || x.AutomationId == target)
                    ?? all.FirstOrDefault(x => TextOf(x) == target)
                    ?? all.FirstOrDefault(x => string.Equals(TextOf(x), target, StringComparison.OrdinalIgnoreCase) || (x is InputView iv && string.IsNullOrEmpty(iv.Text) && iv.Placeholder == target))
                    ?? all.FirstOrDefault(x => TextOf(x)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
                    ?? AndroidHost.Device.OnlyOfType(all, target);
                if (e != null) return e;
            }
            return null;
        }

        public bool Tap(string target)
        {
            var d = Dialogs.LastOrDefault();
            var button = d?.Buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase));
            if (button != null) { d.Answer(button); return true; }
            foreach (var tp in Chain.OfType<TabbedPage>())
            {
                var tab = tp.Children.FirstOrDefault(p => p.Title == target || Id(p) == target);
                if (tab != null) { tp.CurrentPage = tab; return true; }
            }
            var pin = Layers().SelectMany(Visible).OfType<GoogleMaps.Map>().SelectMany(m => m.Pins.Select(p => (m, p))).FirstOrDefault(x => x.p.Label == target);
            if (pin.p != null) { pin.m.SelectedPin = pin.p; return true; }
            var e = Find(target);
            return e != null && TapElement(e, target);
        }

        static bool Toggle(Element e)
        {
            if (e is Switch s) s.IsToggled = !s.IsToggled;
            else if (e is CheckBox c) c.IsChecked = !c.IsChecked;
            else return false;
            return true;
        }

        // An index the command names, or an error when there is no such item.
        static bool Has(int index, int count, string missing)
        {
            if (index >= 0 && index < count) return true;
            Error(missing);
            return false;
        }

        bool TapElement(Element e, string target)
        {
            if (_focused != e) _focused = null;
            for (Element x = e, below = null; x != null && !(x is Page); below = x, x = x.Parent)
            {
                // A disabled label takes no tap: as on Android, it reaches the view that holds the label.
                if (x is VisualElement v && !v.IsEnabled && !(x is Label label && !label.HasGestures)) { Error("disabled: " + target); return true; }
                switch (x)
                {
                    case Button b:
                        if (b.Command?.CanExecute(b.CommandParameter) == false) { Error("disabled: " + target); return true; }
                        b.SendClicked(); return true;
                    case ImageButton ib: ib.SendClicked(); return true;
                    case Switch _:
                    case CheckBox _: Toggle(x); return true;
                    case InputView iv: iv.Focus(); _focused = iv; return true;
                    case Expander ex when below == null || below == ex.Header: ex.SendTapped(); return true;
                    case Sharpnado.Tabs.TabHostView th when below is Sharpnado.Tabs.TabItem ti: th.SelectedIndex = th.Tabs.IndexOf(ti); return true;
                    case LabelHtml.Forms.Plugin.Abstractions.HtmlLabel h when h.GestureRecognizers.Count == 0 && Regex.IsMatch(h.Text ?? "", "<a [^>]*href"):
                        // A link in an HTML label opens in the browser (the one whose text matches, else the first).
                        var links = Regex.Matches(h.Text, "<a [^>]*href=[\"']([^\"']+)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Cast<Match>().ToList();
                        var link = links.FirstOrDefault(m => Html(m.Groups[2].Value).IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0) ?? links.FirstOrDefault();
                        if (link == null) break;
                        Xamarin.Essentials.Browser.OpenAsync(link.Groups[1].Value, h.BrowserLaunchOptions ?? new Xamarin.Essentials.BrowserLaunchOptions());
                        return true;
                    case Label l when l.FormattedText?.Spans.Any(sp => sp.GestureRecognizers.Count > 0) == true:
                        var span = l.FormattedText.Spans.Where(sp => sp.GestureRecognizers.Count > 0).OrderByDescending(sp => sp.Text?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0).First();
                        foreach (var g in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(span);
                        return true;
                }
                var taps = (x as View)?.HasGestures == true ? ((View)x).GestureRecognizers.OfType<TapGestureRecognizer>().ToList() : null;
                if (taps?.Count > 0) { foreach (var g in taps) g.SendTapped(x); return true; }
                if (x.Parent is ItemsView items)
                {
                    int i = items.Rows().FindIndex(r => r.View == x);
                    if (i >= 0) { items.PickRow(i); return true; }
                }
            }
            Error("not clickable: " + target);
            return true;
        }

        public bool LongTap(string target) => false;

        public bool Type(string target, string text)
        {
            bool enter = text.EndsWith("\n") || text.EndsWith("\\n");
            if (enter) text = text.EndsWith("\\n") ? text.Substring(0, text.Length - 2) : text.TrimEnd('\n');
            switch (Find(target))
            {
                case InputView iv:
                    if (!iv.IsEnabled) { Error("disabled: " + target); return true; }
                    if (_focused != iv) { iv.Focus(); _focused = iv; }
                    if (!(enter && text.Length == 0)) iv.Text = text.Length > iv.MaxLength ? text.Substring(0, iv.MaxLength) : text;
                    if (enter) iv.SendCompletedCore();
                    return true;
                case DatePicker dp when DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date): dp.Date = date; return true;
                case WebView wv: wv.Source = text; return true;
                default: return false;
            }
        }

        public bool Pick(string target, int index)
        {
            var d = Dialogs.LastOrDefault();
            if (d != null && target == "dialog") { if (Has(index, d.Buttons.Count, "no item " + index)) d.Answer(d.Buttons[index]); return true; }
            foreach (var tp in Chain.OfType<TabbedPage>())
                if (target == "tabs" || Id(tp) == target || tp.Title == target)
                {
                    if (Has(index, tp.Children.Count, "no tab " + index)) tp.CurrentPage = tp.Children[index];
                    return true;
                }
            for (var x = Find(target); x != null; x = x.Parent)
                switch (x)
                {
                    case ItemsView iv:
                        var rows = iv.Rows();
                        if (!Has(index, rows.Count, "no item " + index + " in " + target + " (" + rows.Count + " items)")) return true;
                        // A list without selection takes the pick as a tap on the row.
                        var tappable = iv is SelectableItemsView s && s.SelectionMode == SelectionMode.None
                            ? Visible(rows[index].View).FirstOrDefault(v => v is IButtonElement || (v as View)?.HasGestures == true) : null;
                        if (tappable != null) TapElement(tappable, target); else iv.PickRow(index);
                        return true;
                    case Picker p:
                        if (Has(index, p.Choices.Count, "no item " + index + " in " + target)) p.SelectedIndex = index;
                        return true;
                    case Sharpnado.Tabs.TabHostView th:
                        if (Has(index, th.Tabs.Count, "no tab " + index)) th.SelectedIndex = index;
                        return true;
                    case GoogleMaps.Map m:
                        if (Has(index, m.Pins.Count, "no pin " + index)) m.SelectedPin = m.Pins[index];
                        return true;
                    case Layout<View> l when BindableLayout.GetItemsSource(l) != null:
                        var kids = l.Children.Where(c => c.IsVisible).ToList();
                        if (Has(index, kids.Count, "no item " + index + " in " + target)) TapElement(kids[index], target);
                        return true;
                }
            return false;
        }

        // A switch or check box, or the one beside the target (same grid row, else the only one in the nearest container).
        public bool Check(string target)
        {
            for (Element x = Find(target), toggle = x; x != null && !(x is Page); x = x.Parent, toggle = null)
            {
                toggle = toggle is Switch || toggle is CheckBox ? toggle
                    : (x.Parent is Grid g ? g.Children.Where(c => Grid.GetRow(c) == Grid.GetRow(x)) : One(x.Parent)).SelectMany(Visible).Where(v => v is Switch || v is CheckBox).Take(2).ToList() is var l && l.Count == 1 ? l[0] : null;
                if (Toggle(toggle)) return true;
            }
            return false;
        }

        // Alerts and popups close here; pages go back through the activity (FormsAppCompatActivity.OnBackPressed).
        public bool Back()
        {
            var d = Dialogs.LastOrDefault();
            if (d != null) { d.Answer(d.Buttons.LastOrDefault()); return true; }
            return Rg.Plugins.Popup.Popup.SendBackPressed();
        }

        public bool Menu(string title)
        {
            var item = Chain.SelectMany(p => p.ToolbarItems).FirstOrDefault(t => string.Equals(MenuText(t), title, StringComparison.OrdinalIgnoreCase) || Id(t) == title);
            if (item != null)
            {
                if (!item.IsEnabled) Error("disabled: " + title); else item.Activate();
                return true;
            }
            if (title == "home" || title == "up")
            {
                var nav = Chain.OfType<NavigationPage>().LastOrDefault();
                if (nav != null && nav._stack.Count > 1) { nav.PopCore(); return true; }
                return Drawer();
            }
            if (_app.MainPage is FlyoutPage f && f.Flyout != null && _app._modals.Count == 0)
            {
                var all = Visible(f.Flyout).ToList();
                var e = all.FirstOrDefault(x => TextOf(x) == title || Id(x) == title) ?? all.FirstOrDefault(x => string.Equals(TextOf(x), title, StringComparison.OrdinalIgnoreCase));
                if (e != null) return TapElement(e, title);
            }
            return false;
        }

        public bool Drawer()
        {
            if (!(_app.MainPage is FlyoutPage f) || f.Flyout == null || _app._modals.Count > 0) return false;
            f.IsPresented = !f.IsPresented;
            return true;
        }
        #endregion
    }
}
