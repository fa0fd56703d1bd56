/*
 * Runs a six-box numeric code entry in which each CodeText box holds one digit. Non-digit input is
 * rejected, and a full box passes focus to the next one. Once every box holds one character, the
 * joined code goes to the view model's HandleVerificationCodeAsync. A complete six-digit code can
 * also arrive from the view model's OnCodeUpdated event, from Ctrl+V or from the paste handler,
 * and each fills the boxes one digit apiece.
 */
namespace Suite.Client.Presentation.Views;

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

[DataTemplate(typeof(IVerificationCodeViewModel))]
public partial class VerificationCodeView : UserControl
{
    public VerificationCodeView()
    {
        InitializeComponent();

        // Subscribes only if DataContext is already the view model at load time, so a DataContext
        // set later gets no subscription.
        Loaded += (d, e) =>
        {
            if (DataContext is IVerificationCodeViewModel viewModel)
            {
                viewModel.OnCodeUpdated += OnCodeUpdated;
            }
        };

        // Unsubscribes from whatever DataContext holds at unload, so the view model's event stops
        // referencing this control.
        Unloaded += (d, e) =>
        {
            if (DataContext is IVerificationCodeViewModel viewModel)
            {
                viewModel.OnCodeUpdated -= OnCodeUpdated;
            }
        };
    }

    private static void MoveFocus(TextBox textBox)
    {
        // The sixth box is last, so focus stays there instead of following the traversal out of
        // the code boxes.
        if (textBox.Name.Equals("CodeText6", StringComparison.Ordinal))
        {
            return;
        }

        var request = new TraversalRequest(FocusNavigationDirection.Next);
        request.Wrapped = true;

        textBox.MoveFocus(request);
    }

    private void OnCodeUpdated(object? sender, Foundation.Common.ValueEventArgs<string> e)
    {
        // The anchored pattern allows exactly six digits: "123456" puts "1" in CodeText1 through
        // "6" in CodeText6, while "12a456" changes nothing.
        if (e.Value.Length >= 6 && Regex.IsMatch(e.Value, @"^[0-9]{6}$"))
        {
            CodeText1.Text = e.Value[0].ToString();
            CodeText2.Text = e.Value[1].ToString();
            CodeText3.Text = e.Value[2].ToString();
            CodeText4.Text = e.Value[3].ToString();
            CodeText5.Text = e.Value[4].ToString();
            CodeText6.Text = e.Value[5].ToString();
        }
    }

    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Marking non-digit input handled keeps it out of the box.
        if (!Regex.IsMatch(e.Text, "^[0-9]+$"))
        {
            e.Handled = true;
        }
        else
        {
            if (sender is TextBox textBox)
            {
                // A full box is cleared if its text is selected, so the typed digit replaces it;
                // otherwise focus moves on.
                if (textBox.Text.Length == textBox.MaxLength)
                {
                    if (textBox.SelectedText.Length > 0)
                    {
                        textBox.Text = string.Empty;
                    }
                    else
                    {
                        MoveFocus(textBox);
                    }
                }
            }
        }
    }

    private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            // Selecting the existing digit on focus lets the next keystroke reach the clearing
            // branch in OnPreviewTextInput.
            if (textBox.Text.Length > 0)
            {
                textBox.SelectAll();
            }
        }
    }

    private void CodeTextChanged(object sender, TextChangedEventArgs e)
    {
        // For example, boxes holding 4,0,9,1,7,3 submit "409173"; DataContext must be the view
        // model or null, because a null skips the call.
        if (HasCompletedText())
        {
            var code = CodeText1.Text + CodeText2.Text + CodeText3.Text + CodeText4.Text + CodeText5.Text + CodeText6.Text;

            ((IVerificationCodeViewModel)DataContext)?.HandleVerificationCodeAsync(code);
        }
    }

    private bool HasCompletedText()
    {
        return
            CodeText1.Text.Length == 1 &&
            CodeText2.Text.Length == 1 &&
            CodeText3.Text.Length == 1 &&
            CodeText4.Text.Length == 1 &&
            CodeText5.Text.Length == 1 &&
            CodeText6.Text.Length == 1;
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Any modifier combination that includes Ctrl matches, and marking the event handled stops
        // the box's own paste.
        if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            PerformPaste();
            e.Handled = true;
        }
    }

    private void PerformPaste()
    {
        // Clearing first means a clipboard value that isn't six digits leaves all boxes empty.
        ClearTokens();

        // Trimming lets a code copied with surrounding whitespace, such as " 123456\n", still
        // match.
        string clipboardData = Clipboard.GetText().Trim();

        if (clipboardData.Length >= 6 && Regex.IsMatch(clipboardData, @"^[0-9]{6}$"))
        {
            CodeText1.Text = clipboardData[0].ToString();
            CodeText2.Text = clipboardData[1].ToString();
            CodeText3.Text = clipboardData[2].ToString();
            CodeText4.Text = clipboardData[3].ToString();
            CodeText5.Text = clipboardData[4].ToString();
            CodeText6.Text = clipboardData[5].ToString();
        }
    }

    private void ClearTokens()
    {
        CodeText1.Text = string.Empty;
        CodeText2.Text = string.Empty;
        CodeText3.Text = string.Empty;
        CodeText4.Text = string.Empty;
        CodeText5.Text = string.Empty;
        CodeText6.Text = string.Empty;
    }
    private void OnPaste(object sender, RoutedEventArgs e)
    {
        // Uses the same clear-and-fill logic as Ctrl+V.
        PerformPaste();
    }
}
