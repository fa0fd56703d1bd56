/*
 * Carries a property name and the value it was set to as event data. The name is checked as
 * non-empty when constructed, and neither value can change afterwards.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels
{
	public sealed class PropertySetEventArgs : EventArgs
	{
		private readonly string _propertyName;
		private readonly object _value;

		public PropertySetEventArgs(string propertyName, object value)
		{
            Check.NotEmpty(propertyName, "propertyName");
			_propertyName = propertyName;
			_value = value;
		}

		public string PropertyName
		{
			get { return _propertyName; }
		}

		public object Value
		{
			get { return _value; }
		}
	}
}
