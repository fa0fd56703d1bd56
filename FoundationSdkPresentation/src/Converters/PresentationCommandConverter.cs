/*
 * Adapts an IPresentationCommand to WPF's ICommand so it can be bound to command properties. Both
 * Convert methods create a new WrapperCommand that forwards its event, CanExecute and Execute to
 * the wrapped command.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(IPresentationCommand), typeof(ICommand))]
	public class PresentationCommandConverter : IValueConverter
	{
		public static ICommand Convert(IPresentationCommand presentationCommand)
		{
			return new WrapperCommand(presentationCommand);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Each call allocates a new wrapper, so two conversions of the same command give
			// distinct ICommand objects.
			if(value is IPresentationCommand presentationCommand)
			{
				return new WrapperCommand(presentationCommand);
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private sealed class WrapperCommand : ICommand
		{
			private readonly IPresentationCommand _PresentationCommand;

			public WrapperCommand([NotNull] IPresentationCommand presentationCommand)
			{
				Check.NotNull(presentationCommand, "none");

				this._PresentationCommand = presentationCommand;
			}

			/// <summary>
			/// Handlers go onto the wrapped command's own event, so the wrapper keeps no list and
			/// removing through another wrapper of the same command also works.
			/// </summary>
			public event EventHandler CanExecuteChanged
			{
				add { _PresentationCommand.CanExecuteChanged += value; }
				remove { _PresentationCommand.CanExecuteChanged -= value; }
			}

			public bool CanExecute(object parameter)
			{
				return _PresentationCommand.CanExecute(parameter);
			}

			public void Execute(object parameter)
			{
				_PresentationCommand.Execute(parameter);
			}
		}
	}
}
