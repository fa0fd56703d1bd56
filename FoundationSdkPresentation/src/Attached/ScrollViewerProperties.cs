/*
 * Two inheritable Thickness attached properties, one for the vertical and one for the horizontal
 * scroll bar margin, both defaulting to zero on every side. They have no change callbacks, so
 * nothing here moves a scroll bar. The values only flow down the element tree and are read back
 * through the static accessors, which call NotNull on the element first.
 */
using System.Windows;
using System.Windows.Controls;

using Foundation.Annotations;



namespace Foundation.Sdk.Presentation.Attached
{
  public static class ScrollViewerProperties
  {
    /// <summary>
    /// Inherits, so a margin set on a container is returned for every descendant without a local
    /// value. A local value on a descendant overrides it for that element and its own subtree.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollBarMarginProperty = DependencyProperty.RegisterAttached(
      name: "VerticalScrollBarMargin",
      propertyType: typeof( Thickness ),
      ownerType: typeof( ScrollViewerProperties ),
      defaultMetadata: new FrameworkPropertyMetadata(
        defaultValue: new Thickness( 0,
                                     0,
                                     0,
                                     0 ),
        flags: FrameworkPropertyMetadataOptions.Inherits
      )
    );

    public static readonly DependencyProperty HorizontalScrollBarMarginProperty = DependencyProperty.RegisterAttached(
      name: "HorizontalScrollBarMargin",
      propertyType: typeof( Thickness ),
      ownerType: typeof( ScrollViewerProperties ),
      defaultMetadata: new FrameworkPropertyMetadata(
        defaultValue: new Thickness( 0,
                                     0,
                                     0,
                                     0 ),
        flags: FrameworkPropertyMetadataOptions.Inherits
      )
    );

    /// <summary>
    /// Returns the zero Thickness when neither the element nor any ancestor holds a value.
    /// </summary>
    public static Thickness GetVerticalScrollBarMargin( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (Thickness) element.GetValue( VerticalScrollBarMarginProperty );
    }


    public static void SetVerticalScrollBarMargin( DependencyObject element,
                                                   Thickness        value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( VerticalScrollBarMarginProperty,
                        value );
    }

    public static Thickness GetHorizontalScrollBarMargin( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (Thickness) element.GetValue( HorizontalScrollBarMarginProperty );
    }


    public static void SetHorizontalScrollBarMargin( DependencyObject element,
                                                     Thickness        value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( HorizontalScrollBarMarginProperty,
                        value );
    }
  }
}
