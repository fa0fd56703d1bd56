/*
 * Text block that shortens its text to fit and shows the full text as a tooltip when it does not
 * fit. Its own Text property is copied into the inherited TextBlock text either unchanged, where
 * the constructor's CharacterEllipsis trimming shortens it, or as a file path shortened by
 * GetTrimmedPath. Size changes redo the path shortening and the tooltip, and IsTextTrimmed decides
 * both by measuring with the block's font.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Foundation.Sdk.Presentation.Controls
{
    public class TrimTextBlock: TextBlock
    {
        #region Static Fields

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(TrimTextBlock), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// Has no change callback; a new content type takes effect at the next Text or size change.
        /// </summary>
        public static readonly DependencyProperty ContentTypeProperty = DependencyProperty.Register("ContentType", typeof(TrimTextBlockContentType), typeof(TrimTextBlock), new PropertyMetadata(TrimTextBlockContentType.Text));

        #endregion

        #region Constructors

        public TrimTextBlock()
        {
            TextTrimming = TextTrimming.CharacterEllipsis;

            InitToolTip();
            SizeChanged += OnSizeChanged;
        }

        #endregion

        #region Properties

        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TrimTextBlockContentType ContentType
        {
            get { return (TrimTextBlockContentType)GetValue(ContentTypeProperty); }
            set { SetValue(ContentTypeProperty, value); }
        }

        #endregion

        #region Property Callbacks

        private static void OnContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var block = (TrimTextBlock)dependencyObject;

            switch (block.ContentType)
            {
                case TrimTextBlockContentType.Text:
                    block.SetValue(TextBlock.TextProperty, block.Text);
                    break;
                case TrimTextBlockContentType.Path:
                    block.SetValue(TextBlock.TextProperty, block.GetTrimmedPath());
                    break;
            }

            block.InitToolTip();
        }

        #endregion

        #region  Methods

        private Double GetAvailableWidth()
        {
            // Path mode keeps 5 units spare, and the clamp gives 0 rather than a negative width
            // for a narrow block.
            var availableWidth = ContentType == TrimTextBlockContentType.Path ? ActualWidth - 5 : ActualWidth;
            return Math.Max(0, availableWidth);
        }

        #endregion

        #region Event Handlers

        private void OnSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            if (ContentType == TrimTextBlockContentType.Path)
            {
                SetValue(TextBlock.TextProperty, GetTrimmedPath());
            }

            InitToolTip();
        }

        #endregion

        #region Tooltip

        private void InitToolTip()
        {
            ToolTip = IsTextTrimmed(Text) ? Text : DependencyProperty.UnsetValue;
        }

        private Boolean IsTextTrimmed(String text)
        {
            if (String.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            var availableWidth = GetAvailableWidth();

            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            var formatedText = new FormattedText(
                text,
                Thread.CurrentThread.CurrentCulture,
                FlowDirection,
                typeface,
                FontSize,
                Foreground);

            // Text narrower than the space never counts as trimmed. Wider text is wrapped at the
            // available width and counts as trimmed if the lines are taller than the block or its
            // widest unbreakable part still overflows.
            if (Math.Floor(formatedText.Width) > availableWidth)
            {
                formatedText.MaxTextWidth = availableWidth;

                return Math.Floor(formatedText.Height) > ActualHeight || Math.Floor(formatedText.MinWidth) > availableWidth;
            }

            return false;
        }

        #endregion

        #region Path Trimming

        private String GetTrimmedPath()
        {
            var path = Text;

            if (!String.IsNullOrEmpty(Text))
            {
                var fileName = Path.GetFileName(Text);
                // GetDirectoryName returns null for a root path, so the fallback keeps the string
                // work below valid.
                var folder = Path.GetDirectoryName(Text) ?? String.Empty;

                // Drops characters from the end of the folder, keeping at least three such as
                // "C:\"; "C:\Projects\Demo\readme.txt" first becomes
                // "C:\Projects\Dem\...\readme.txt".
                while (IsTextTrimmed(path) && !String.IsNullOrEmpty(folder) && folder.Length > 3)
                {
                    folder = folder.Substring(0, folder.Length - 1);

                    path = folder + "\\...\\" + fileName;
                }

                // Runs only while the path still overflows, so the folder is then three characters
                // or empty. Characters go from the file name's start, making "C:\...\eadme.txt",
                // and the name can end empty.
                while (IsTextTrimmed(path) && !String.IsNullOrEmpty(fileName))
                {
                    fileName = fileName.Substring(1, fileName.Length - 1);

                    path = folder + "...\\" + fileName;
                }
            }

            return path;
        }

        #endregion
    }
}
