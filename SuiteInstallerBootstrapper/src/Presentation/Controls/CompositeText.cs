/*
 * Renders a string as a run of TextBlocks and link Buttons inside the template part PART_Panel.
 * PreprocessText turns spaces into <SPACE> markers and fences each [...] section with <SKIP>
 * markers, and the result is split on spaces. Bracketed tokens become styled link buttons that
 * start a process and carry tracking metadata. <SPACE> becomes a one-space TextBlock, and other
 * tokens become TextBlocks in TextStyle. The parts are rebuilt on OnApplyTemplate and whenever
 * Text changes after that, and this class's Visibility property is copied onto them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Foundation.Installer.UI.Tracking;


namespace Suite.Installer.Bootstrapper.Presentation.Controls
{
    public class CompositeText : ContentControl
    {
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty TextStyleProperty;
        public static readonly DependencyProperty LinkStyleProperty;
        /// <summary>
        /// Registered on this class under the name Visibility. The CLR property below uses it, and
        /// its change handler pushes the value to the generated parts.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty;

        private const string PanelPartName = "PART_Panel";
        private const string SpaceSymbol = "<SPACE>";
        private const string SkipSymbol = "<SKIP>";

        /// <summary>
        /// Elements this control has added to the panel; they are removed from it on the next
        /// rebuild and receive visibility updates.
        /// </summary>
        private readonly List<UIElement> _textPartElements = new List<UIElement>();

        static CompositeText()
        {
            TextProperty = DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(CompositeText),
                new PropertyMetadata(null, OnTextChanged));

            TextStyleProperty = DependencyProperty.Register(
                "TextStyle",
                typeof(Style),
                typeof(CompositeText),
                new PropertyMetadata(null));

            LinkStyleProperty = DependencyProperty.Register(
                "LinkStyle",
                typeof(Style),
                typeof(CompositeText),
                new PropertyMetadata(null));

            VisibilityProperty = DependencyProperty.Register(
                "Visibility",
                typeof(Visibility),
                typeof(CompositeText),
                new PropertyMetadata(Visibility.Visible, OnVisibilityChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompositeText),
                new FrameworkPropertyMetadata(typeof(CompositeText)));
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Style TextStyle
        {
            get => (Style)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        public Style LinkStyle
        {
            get => (Style)GetValue(LinkStyleProperty);
            set => SetValue(LinkStyleProperty, value);
        }

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        private static string PreprocessText(string text)
        {
            if (text == null)
                return string.Empty;

            // Every space becomes its own token, so "Get the app" splits into Get, <SPACE>, the,
            // <SPACE>, app, plus empty strings from the doubled spaces. A space inside [...] would
            // split the link token, so link names use '_', which CreateLinkElement turns back into
            // spaces.
            var result = text.Replace(" ", $" {SpaceSymbol} ");
            var index = 0;

            do
            {
                index = result.IndexOf('[', index);

                if (index != -1)
                {
                    // Inserting before '[' and advancing index past the first inserted character
                    // lets the ']' search begin inside the fence. For example, "a[x]b" becomes "a
                    // <SKIP> [x] <SKIP> b", so [x] splits out as one token.
                    result = result.Insert(index++, $" {SkipSymbol} ");
                    index = result.IndexOf(']', index);
                    // A '[' without a matching ']' makes IndexOf return -1 and ends the search.
                    if (index == -1)
                        break;
                    result = result.Insert(++index, $" {SkipSymbol} ");
                }
            }
            while (index != -1);

            return result;
        }

        private static void OnTextChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((CompositeText)dependencyObject).OnTextValueChanged();
        }

        private static void OnVisibilityChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((CompositeText)dependencyObject).UpdateTextPartsVisibility();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PopulateParentWithTextParts();
        }

        public void UpdateTextPartsVisibility()
        {
            foreach (var element in _textPartElements)
                element.Visibility = Visibility;
        }

        private void OnTextValueChanged()
        {
            // Before the template is applied there is no panel yet, so changes are ignored here
            // and OnApplyTemplate builds the parts later.
            if (GetTemplateChild(PanelPartName) != null)
                PopulateParentWithTextParts();
        }

        private void PopulateParentWithTextParts()
        {
            // A PART_Panel that isn't a Panel fails this cast, and a missing one leads to the
            // NotSupportedException below.
            var panel = (Panel)GetTemplateChild(PanelPartName);

            if (panel == null)
                throw new NotSupportedException("Non panel parents are not supported");

            // Takes the earlier parts out of the panel so a text change doesn't stack them; other
            // children of the panel stay.
            _textPartElements.ForEach(element => panel.Children.Remove(element));

            // Null Text becomes an empty string, which splits into one empty token and so one
            // empty TextBlock.
            var textParts = PreprocessText(Text).Split(' ');

            foreach (var textPart in textParts)
            {
                UIElement element;

                // Any token starting with '[' is a link. <SKIP> fences are dropped, and empty
                // tokens fall through to the last branch as empty TextBlocks.
                if (textPart.StartsWith("[", StringComparison.OrdinalIgnoreCase))
                {
                    element = CreateLinkElement(textPart);
                }
                else if (textPart.Equals(SkipSymbol, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                else if (textPart.Equals(SpaceSymbol, StringComparison.OrdinalIgnoreCase))
                {
                    element = CreateTextElement(" ");
                }
                else
                {
                    element = CreateTextElement(textPart);
                }

                panel.Children.Add(element);
                _textPartElements.Add(element);
            }

            // The new parts take the current Visibility right away.
            UpdateTextPartsVisibility();
        }

        private UIElement CreateTextElement(string text)
        {
            return new TextBlock { Text = text, Style = TextStyle };
        }

        private UIElement CreateLinkElement(string text)
        {
            var linkElement = new Button();

            var parameters = new Dictionary<string, string>();
            // Drops the first and last characters (the brackets) and reads key=value pairs split
            // on '&'. For example, [name=Get_Started&link=L&id=start] gives name, link and id. A
            // pair without '=' throws IndexOutOfRangeException, and any text after a second '=' in
            // a pair is lost.
            var parts = text.Substring(1, text.Length - 2).Split('&');

            foreach (var part in parts)
            {
                var lexes = part.Split('=');
                parameters[lexes[0]] = lexes[1];
            }

            // name must be present or this throws KeyNotFoundException, while link is looked up
            // only when the button is clicked.
            linkElement.Content = parameters["name"].Replace('_', ' ');
            linkElement.Style = LinkStyle;
            // The link value and the fixed query string go to Process.Start as the file name and
            // the arguments.
            linkElement.Click += (sender, args) =>
                Process.Start(parameters["link"], "?utm_source=win_installer&utm_medium=FREE&utm_campaign=welcome");

            string key;
            // The tracking key is id when given, otherwise name with spaces removed. Because name
            // still has its underscores here, Get_Started yields the key Get_Started.
            if (parameters.ContainsKey("id"))
            {
                key = parameters["id"];
            }
            else
            {
                key = parameters["name"].Replace(" ", string.Empty);
            }

            TrackingMetadata.SetKey(linkElement, key);
            TrackingMetadata.SetTrack(linkElement, true);

            return linkElement;
        }
    }
}
