namespace Foundation.Common.Data;

/// <summary>
///     This is an object such as a variable, property or class that will receive a value passed from a
///     <see cref="IValueProvider{T}" />
/// </summary>
public interface IValueStorageProvider<in T>
{
	/// <summary>
	///     Sets the value to this object.
	/// </summary>
	T Value { set; }
}
