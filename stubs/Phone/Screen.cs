// Stand-in host (the phone's part) for running the app as text: the screen. Renders the page on
// top as numbered lines, one per visible control (list rows as the text of their cells), and keeps
// what each number stands for so a command can tap or type into it.
using System.Globalization;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace Phone;

/// <summary>One numbered line: the control, and for a list row its list, group and index.</summary>
internal sealed record ScreenItem(int Number, Element Element, ListView? List = null, int Group = -1, int Index = -1);

internal sealed class Screen
{
    private static readonly Dictionary<string, string> s_glyphs = typeof(JalneTix.FontAwesome)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .Where(f => f.IsLiteral && f.FieldType == typeof(string))
        .ToDictionary(f => (string)f.GetRawConstantValue()!, f => "<" + f.Name.Replace("FA", "") + ">");

    private readonly StringBuilder _text = new();
    public List<ScreenItem> Items { get; } = new();
    public string Text => _text.ToString();

    public Screen(Page? page)
    {
        if (page is null)
        {
            _text.AppendLine("== (no page) ==");
            return;
        }
        _text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
        foreach (var tool in page.ToolbarItems)
            Add(tool, $"[toolbar] {Glyphs(tool.Text ?? (tool.IconImageSource as FileImageSource)?.File)}");
        if (page is ContentPage content)
            foreach (var control in Controls(content.Content))
                Show(control, "");
    }

    /// <summary>The visible leaf controls under root, in visual-tree order.</summary>
    public static IEnumerable<Element> Controls(Element? root)
    {
        if (root is null || root is VisualElement { IsVisible: false })
            return Enumerable.Empty<Element>();
        return root switch
        {
            ScrollView s => Controls(s.Content),
            ContentView c => Controls(c.Content),
            Layout l => ((IElementController)l).LogicalChildren.SelectMany(Controls),
            _ => new[] { root },
        };
    }

    public static string Glyphs(string? text)
    {
        // Where a phone would draw an icon-font glyph, text made only of private-use characters
        // (U+F000 to U+F8FF) prints as the name of the matching FontAwesome constant without its
        // FA, or else as one <U+XXXX> per character.
        if (string.IsNullOrEmpty(text) || !text.All(c => c >= '\uf000' && c <= '\uf8ff'))
            return text ?? "";
        return s_glyphs.TryGetValue(text, out var name) ? name : string.Concat(text.Select(c => $"<U+{(int)c:X4}>"));
    }

    public static bool IsTappable(Label label) => label.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    private void Add(Element element, string text, string indent = "", ListView? list = null, int group = -1, int index = -1)
    {
        var item = new ScreenItem(Items.Count + 1, element, list, group, index);
        Items.Add(item);
        _text.AppendLine($"{indent}{item.Number}. {text}");
    }

    private void Show(Element control, string indent)
    {
        switch (control)
        {
            case Label l when IsTappable(l):
                Add(l, $"[tap] {Glyphs(LabelText(l))}", indent);
                break;
            case Label l when !string.IsNullOrEmpty(LabelText(l)):
                Add(l, Glyphs(LabelText(l)), indent);
                break;
            case SearchBar s:
                Add(s, $"[search] {Labelled(s.Placeholder, s.Text)}", indent);
                break;
            case InputView i when i is Entry or Editor:
                Add(i, $"[entry] {Labelled(i.Placeholder, i.Text)}", indent);
                break;
            case Picker p:
                Add(p, $"[picker] {Labelled(p.Title, p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}", indent);
                break;
            case DatePicker d:
                // Always prints dd/MM/yyyy, whatever the picker's Format, unlike a real
                // DatePicker, which shows the date in its Format.
                Add(d, $"[date] {d.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}", indent);
                break;
            case Switch s:
                Add(s, $"[switch {(s.IsToggled ? "on" : "off")}]", indent);
                break;
            case Button b:
                Add(b, $"[button] {Glyphs(b.Text)}{(b.IsEnabled ? "" : " (disabled)")}", indent);
                break;
            // An ImageButton with no Command gets no number, so one that reacts only through its
            // Clicked event cannot be tapped here, though a phone shows it.
            case ImageButton ib when ib.Command is not null:
                Add(ib, $"[button] {(ib.Source as FileImageSource)?.File ?? "image"}{(ib.IsEnabled ? "" : " (disabled)")}", indent);
                break;
            case ListView list:
                ShowList(list);
                break;
        }
    }

    private void ShowList(ListView list)
    {
        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        if (!list.IsGroupingEnabled)
        {
            for (var i = 0; i < items.Count; i++)
                ShowRow(list, items[i], -1, i);
            return;
        }
        for (var g = 0; g < items.Count; g++)
        {
            var group = items.GetGroup(g);
            var header = CellText(group.HeaderContent, out _);
            var source = group.BindingContext;
            if (string.IsNullOrEmpty(header) || header == source?.GetType().ToString())
                header = source?.GetType().GetProperty("Key")?.GetValue(source)?.ToString() ?? header;
            _text.AppendLine($"-- {header} --");
            for (var i = 0; i < group.Count; i++)
                ShowRow(list, group[i], g, i);
        }
    }

    private void ShowRow(ListView list, Cell cell, int group, int index)
    {
        Add(cell, $"[row] {CellText(cell, out var controls)}", "", list, group, index);
        foreach (var control in controls)
            Show(control, "    ");
    }

    /// <summary>A cell's text; controls that can be tapped or typed into come out separately.</summary>
    private static string CellText(Cell? cell, out List<Element> controls)
    {
        controls = new List<Element>();
        switch (cell)
        {
            case TextCell t:
                return string.IsNullOrEmpty(t.Detail) ? Glyphs(t.Text) : $"{Glyphs(t.Text)} | {Glyphs(t.Detail)}";
            case ViewCell v:
                var parts = new List<string>();
                foreach (var control in Controls(v.View))
                {
                    if (control is Label l && !IsTappable(l))
                    {
                        if (!string.IsNullOrEmpty(LabelText(l)))
                            parts.Add(Glyphs(LabelText(l)));
                    }
                    else
                        controls.Add(control);
                }
                return string.Join(" | ", parts);
            default:
                return cell?.BindingContext?.ToString() ?? "";
        }
    }

    private static string Labelled(string? name, string? value) => string.IsNullOrEmpty(name) ? value ?? "" : $"{name}: {value}";

    private static string LabelText(Label l) => l.Text ?? l.FormattedText?.ToString() ?? "";
}
