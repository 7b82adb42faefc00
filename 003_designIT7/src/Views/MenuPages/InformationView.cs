/*
 * Builds a view from up to three bold headings followed by blocks of text looked up by key. The
 * constructor fetches each key's text through GetStringForAll and skips empty results. It passes
 * the rest to DisplayTable when the text contains [TABLE], and to DisplayParagraph otherwise. Both
 * builders split the text on newlines and give each line its own auto-height row, so a block grows
 * with its line count.
 */
using designIT7.Views.PDFViews;

namespace designIT7.Views.MenuPages
{
    public class InformationView : ContentView
    {
        /// <summary>
        /// The texts named by keys (strings of the engine), each a paragraph or, marked [TABLE], a
        /// table, under up to three heading lines.
        /// </summary>
        public InformationView(List<string> keys, string heading1, string heading2, string heading3)
        {
            VerticalStackLayout stack = new VerticalStackLayout() { Spacing = 10, Padding = 10 };
            // Null or empty headings are skipped, so passing only heading1 yields a single heading
            // label.
            foreach (string heading in new[] { heading1, heading2, heading3 })
            {
                if (!string.IsNullOrEmpty(heading))
                {
                    stack.Children.Add(new Label() { Text = heading, FontAttributes = FontAttributes.Bold, TextColor = Colors.Black });
                }
            }
            foreach (string key in keys)
            {
                string text = solsaFen.CALSAVIKExternal.GetStringForAll(key);
                if (!string.IsNullOrEmpty(text))
                {
                    // The marker may appear anywhere in the text, and DisplayTable strips it
                    // before laying out rows.
                    stack.Children.Add(text.Contains("[TABLE]") ? DisplayTable(text) : DisplayParagraph(text));
                }
            }
            Content = stack;
        }

        private Grid DisplayParagraph(string Para)
        {
            var g = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The columns are 20, 20 and the remaining width, so text starts at 0, 20 or 40 units
            // depending on the line's leading marker.
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            string split;
            var r = 0;
            foreach (var l in Para.Split('\n'))
            {
                split = l;
                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                // A leading '*' puts a bold bullet in the first column and the rest of the line
                // across columns two and three; for example '*Keep dry' gives '•' then 'Keep dry'.
                if (split.StartsWith("*"))
                {
                    var lb = new Label()
                    {
                        Text = "•",
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Colors.Black,
                        FontSize = 20
                    };
                    g.Add(lb, 0, r);
                    split = split.Substring(1, split.Length - 1);
                    lb = new Label()
                    {
                        FormattedText = Globals.GetFormattedString(split),
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Colors.Black
                    };
                    g.Add(lb, 1, r);
                    Grid.SetColumnSpan(lb, 2);
                }
                else if (split.StartsWith("--"))
                {
                    // Every '--' in the line is removed, not only the leading one. The text then
                    // goes into the third column alone, indented 40 units.
                    split = split.Replace("--", "");
                    var lb = new Label()
                    {
                        FormattedText = Globals.GetFormattedString(split),
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Colors.Black
                    };
                    g.Add(lb, 2, r);
                }
                else
                {
                    var lb = new Label()
                    {
                        FormattedText = Globals.GetFormattedString(split),
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = Colors.Black
                    };
                    // Unmarked lines span all three columns, starting at the left edge.
                    g.Add(lb, 0, r);
                    Grid.SetColumnSpan(lb, 3);
                }
                r++;
            }
            return g;
        }

        private Grid DisplayTable(string Para)
        {
            Para = Para.Replace("[TABLE]", "");
            var g = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The key column gets one third of the width and the value column two thirds.
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            string split;
            var r = 0;
            foreach (var l in Para.Split('\n'))
            {
                split = l;
                // Appending '~' to a line without one keeps index 1 valid and gives an empty
                // value, so 'Note' becomes key 'Note' with value ''. With more than one '~', as in
                // 'a~b~c', only 'a' and 'b' are shown.
                if (!split.Contains("~")) { split += "~"; }
                var key = split.Split('~')[0];
                var value = split.Split('~')[1];
                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                var lb = new Label() { Text = key, FontAttributes = FontAttributes.Bold, TextColor = Colors.Black, };
                g.Add(lb, 0, r);
                lb = new Label() { Text = value, };
                g.Add(lb, 1, r);
                r++;
            }
            return g;
        }
    }
}
