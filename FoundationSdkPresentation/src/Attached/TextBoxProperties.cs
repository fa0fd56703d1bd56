/*
 * Makes a TextBox select all of its text when it gets focus, including focus gained by a mouse
 * click. Turning the attached flag on subscribes two shared static handlers to the box's GotFocus
 * and PreviewMouseDown events, and turning it off removes them. The click handler focuses the box
 * and swallows the click, and the focus handler then selects the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Foundation.Annotations;



namespace Foundation.Sdk.Presentation.Attached
{
  public sealed class TextBoxProperties
  {
    public static readonly DependencyProperty SelectAllTextOnFocusProperty = DependencyProperty.RegisterAttached(
      name: "SelectAllTextOnFocus",
      propertyType: typeof( bool ),
      ownerType: typeof( TextBoxProperties ),
      defaultMetadata: new UIPropertyMetadata( defaultValue: false,
                                               propertyChangedCallback: (b,
                                                                         e) =>
                                               {
                                                 // Only a TextBox with a bool value is wired. The
                                                 // callback runs only when the value changes, so
                                                 // setting true twice subscribes once.
                                                 if( b is TextBox textBox &&
                                                     e.NewValue is bool v )
                                                   if( v )
                                                   {
                                                     textBox.GotFocus += OnGotFocus;
                                                     textBox.PreviewMouseDown += OnPreviewMouseDown;
                                                   }
                                                   else
                                                   {
                                                     textBox.GotFocus -= OnGotFocus;
                                                     textBox.PreviewMouseDown -= OnPreviewMouseDown;
                                                   }
                                               }
      )
    );


    public static bool GetSelectAllTextOnFocus( TextBox textBox )
    {
      textBox.NotNull( nameof(textBox) );

      return (bool) textBox.GetValue( SelectAllTextOnFocusProperty );
    }


    public static void SetSelectAllTextOnFocus( TextBox textBox,
                                                bool    value )
    {
      textBox.NotNull( nameof(textBox) );

      textBox.SetValue( SelectAllTextOnFocusProperty,
                        value );
    }


    static void OnGotFocus( object         b,
                            RoutedEventArgs e )
    {
      // OriginalSource must be a TextBox, so focus arriving on another element inside the box is
      // ignored.
      if( !(e.OriginalSource is TextBox textBox) )
        return;

      textBox.SelectAll();
    }

    static void OnPreviewMouseDown( object               b,
                                    MouseButtonEventArgs e )
    {
      if( !(b is TextBox textBox) )
        return;

      // Lets the click through when the box is editable and already holds keyboard focus, so a
      // later click places the caret normally. A first click on an unfocused box, or any click on
      // a read-only one, is instead marked handled, keeping the box's own mouse handling from
      // moving the caret. Focus then raises GotFocus if the box lacked focus.
      if( (textBox.IsReadOnly ||
           !textBox.IsKeyboardFocusWithin) == false )
        return;

      e.Handled = true;
      textBox.Focus();
    }
  }
}
