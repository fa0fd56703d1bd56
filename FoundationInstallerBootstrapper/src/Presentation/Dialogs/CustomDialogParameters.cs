/*
 * Immutable descriptions of a custom dialog and its buttons, which are built before the dialog
 * exists and then read by the dialog's view model. CustomDialogButtonParameters holds a button's
 * caption, its tracking key and a function that derives notes from a view model.
 * CustomDialogParameters bundles content, title, placement and both buttons, and it can be made
 * only through its two Create overloads, which decide whether a cancel button is shown.
 */
using System;
using System.Runtime.CompilerServices;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    public sealed record CustomDialogButtonParameters
    {
        /// <summary>
        /// Stands in for an absent cancel button: empty caption, TrackingKey.None, and notes that
        /// are null for any view model.
        /// </summary>
        public static readonly CustomDialogButtonParameters Empty = new CustomDialogButtonParameters(string.Empty, TrackingKey.None, _ => null);

        /// <summary>
        /// Callers with no notes get a function that ignores its view model and returns null.
        /// </summary>
        public CustomDialogButtonParameters(string caption, TrackingKey action) : this(caption, action, _ => null) { }

        public CustomDialogButtonParameters(string caption, TrackingKey action, Func<IViewModel, object> notesFunc)
        {
            Caption = caption;
            Action = action;
            NotesFunc = notesFunc;
        }

        public string Caption { get; }
        public TrackingKey Action { get; }
        /// <summary>
        /// Record equality includes this delegate, so two buttons with the same caption and action
        /// compare equal only when their delegates do too.
        /// </summary>
        public Func<IViewModel, object> NotesFunc { get; }
    }

    public record CustomDialogParameters
    {
        /// <summary>
        /// Private so that ShowCancel always agrees with the Create overload that was used.
        /// </summary>
        private CustomDialogParameters(IViewModel content, string title, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters, CustomDialogButtonParameters cancelCommandParameters,
            bool showCancel)
        {
            Check.NotNull(content, nameof(content));
            Check.NotNull(title, nameof(title));
            Check.NotNull(placement, nameof(placement));
            Check.NotNull(defaultCommandParameters, nameof(defaultCommandParameters));
            Check.NotNull(cancelCommandParameters, nameof(cancelCommandParameters));

            Content = content;
            Title = title;
            Placement = placement;
            DefaultCommandParameters = defaultCommandParameters;
            CancelCommandParameters = cancelCommandParameters;
            ShowCancel = showCancel;
        }

        /// <summary>
        /// Single-button form: the cancel slot is filled with Empty and ShowCancel is false, so
        /// readers never get a null cancel button.
        /// </summary>
        public static CustomDialogParameters Create(IViewModel content, string title, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters)
        {
            return new CustomDialogParameters(content, title, placement, defaultCommandParameters, CustomDialogButtonParameters.Empty, false);
        }

        public static CustomDialogParameters Create(IViewModel content, string title, TrackingKey placement, CustomDialogButtonParameters defaultCommandParameters,
            CustomDialogButtonParameters cancelCommandParameters)
        {
            return new CustomDialogParameters(content, title, placement, defaultCommandParameters, cancelCommandParameters, true);
        }

        public string Title { get; }
        public TrackingKey Placement { get; }
        public CustomDialogButtonParameters DefaultCommandParameters { get; }
        public CustomDialogButtonParameters CancelCommandParameters { get; }
        public bool ShowCancel { get; }
        public IViewModel Content { get; }
    }
}
