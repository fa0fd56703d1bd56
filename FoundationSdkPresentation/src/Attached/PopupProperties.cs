/*
 * Attached properties that give a Popup two placement modes and two placement rectangles, one pair
 * for each value of SystemParameters.MenuDropAlignment, plus an inheritable popup template. Each
 * placement callback reads MenuDropAlignment at the moment its own value changes. It copies the
 * new value into the Popup's real Placement or PlacementRectangle only if the alignment matches
 * that property's side, and the other side's value is kept but not applied. The static accessors
 * call NotNull on the element and then read or write the registered property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Foundation.Annotations;



namespace Foundation.Sdk.Presentation.Attached
{
  public static class PopupProperties
  {
    /// <summary>
    /// Applied only while MenuDropAlignment is true. For example, with Placement set to Bottom and
    /// InvertedPlacement set to Left on one Popup, a true alignment copies Left and a false one
    /// copies Bottom. The alignment is not checked again later, so the Popup keeps whatever was
    /// copied when a value last changed.
    /// </summary>
    public static readonly DependencyProperty InvertedPlacementProperty = DependencyProperty.RegisterAttached(
      name: "InvertedPlacement",
      propertyType: typeof( PlacementMode ),
      ownerType: typeof( PopupProperties ),
      defaultMetadata: new PropertyMetadata(
        defaultValue: PlacementMode.Relative,
        propertyChangedCallback: (b,
                                  e) =>
        {
          // On an element that is not a Popup the value is only stored. The callback runs only
          // when the value changes, so setting the default Relative on a fresh element copies
          // nothing.
          if( b is Popup popup )
            if( SystemParameters.MenuDropAlignment )
              popup.Placement = (PlacementMode) e.NewValue;
        }
      )
    );


    /// <summary>
    /// Counterpart of InvertedPlacement, applied only while MenuDropAlignment is false.
    /// </summary>
    public static readonly DependencyProperty PlacementProperty = DependencyProperty.RegisterAttached(
      name: "Placement",
      propertyType: typeof( PlacementMode ),
      ownerType: typeof( PopupProperties ),
      defaultMetadata: new PropertyMetadata(
        defaultValue: PlacementMode.Relative,
        propertyChangedCallback: (b,
                                  e) =>
        {
          if( b is Popup popup )
            if( !SystemParameters.MenuDropAlignment )
              popup.Placement = (PlacementMode) e.NewValue;
        }
      )
    );


    /// <summary>
    /// Copied to Popup.PlacementRectangle only while MenuDropAlignment is false, and only when this
    /// value changes.
    /// </summary>
    public static readonly DependencyProperty PlacementRectangleProperty = DependencyProperty.RegisterAttached(
      name: "PlacementRectangle",
      propertyType: typeof( Rect ),
      ownerType: typeof( PopupProperties ),
      defaultMetadata: new PropertyMetadata(
        defaultValue: default( Rect ),
        propertyChangedCallback: (b,
                                  e) =>
        {
          if( b is Popup popup )
            if( !SystemParameters.MenuDropAlignment )
              popup.PlacementRectangle = (Rect) e.NewValue;
        }
      )
    );


    /// <summary>
    /// Copied to Popup.PlacementRectangle only while MenuDropAlignment is true. The default is a
    /// zero-sized Rect at the origin, and setting that value on a fresh element raises no callback.
    /// </summary>
    public static readonly DependencyProperty InvertedPlacementRectangleProperty = DependencyProperty.RegisterAttached(
      name: "InvertedPlacementRectangle",
      propertyType: typeof( Rect ),
      ownerType: typeof( PopupProperties ),
      defaultMetadata: new PropertyMetadata(
        defaultValue: default( Rect ),
        propertyChangedCallback: (b,
                                  e) =>
        {
          if( b is Popup popup )
            if( SystemParameters.MenuDropAlignment )
              popup.PlacementRectangle = (Rect) e.NewValue;
        }
      )
    );
    /// <summary>
    /// Inherits down the element tree, so descendants without a local value return an ancestor's
    /// template. It has no change callback, so nothing in this class applies the template to a
    /// Popup.
    /// </summary>
    public static readonly DependencyProperty PopupTemplateProperty = DependencyProperty.RegisterAttached(
      name: "PopupTemplate",
      propertyType: typeof( ControlTemplate ),
      ownerType: typeof( PopupProperties ),
      defaultMetadata: new FrameworkPropertyMetadata(
        defaultValue: null,
        flags: FrameworkPropertyMetadataOptions.Inherits
      )
    );

    /// <summary>
    /// Returns the registered default, Relative, when no value has been set.
    /// </summary>
    public static PlacementMode GetInvertedPlacement( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (PlacementMode) element.GetValue( InvertedPlacementProperty );
    }


    /// <summary>
    /// A value equal to the current one raises no change callback. Calling this again after
    /// MenuDropAlignment flips therefore does not re-copy the placement to the Popup.
    /// </summary>
    public static void SetInvertedPlacement( DependencyObject element,
                                             PlacementMode    value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( InvertedPlacementProperty,
                        value );
    }

    public static PlacementMode GetPlacement( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (PlacementMode) element.GetValue( PlacementProperty );
    }


    public static void SetPlacement( DependencyObject element,
                                     PlacementMode    value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( PlacementProperty,
                        value );
    }

    public static Rect GetInvertedPlacementRectangle( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (Rect) element.GetValue( InvertedPlacementRectangleProperty );
    }


    public static void SetInvertedPlacementRectangle( DependencyObject element,
                                                      Rect             value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( InvertedPlacementRectangleProperty,
                        value );
    }

    public static Rect GetPlacementRectangle( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (Rect) element.GetValue( PlacementRectangleProperty );
    }


    public static void SetPlacementRectangle( DependencyObject element,
                                              Rect             value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( PlacementRectangleProperty,
                        value );
    }

    /// <summary>
    /// Returns null unless the element or an ancestor holds a value, since the default is null and
    /// the property inherits.
    /// </summary>
    public static ControlTemplate GetPopupTemplate( DependencyObject element )
    {
      element.NotNull( nameof(element) );

      return (ControlTemplate) element.GetValue( PopupTemplateProperty );
    }

    public static void SetPopupTemplate( DependencyObject element,
                                         ControlTemplate  value )
    {
      element.NotNull( nameof(element) );

      element.SetValue( PopupTemplateProperty,
                        value );
    }
  }
}
