using System;
using Microsoft.Win32;

namespace Foundation.Common.Data.Persistence.Registry;

/// <summary>
///		Provides a disposable, interface based model for registry keys
/// </summary>
public interface IRegistryKey : IDisposable
{
	/// <summary>
	/// 	Provides the full path of this registry key
	/// </summary>
	string Name { get; }

	/// <summary>
	/// 		Provides the view of the registry hive this key has been opened in
	/// </summary>
	RegistryView View { get; }

	/// <summary>
	/// 	Deletes a subkey and any child subkeys recursively.
	/// </summary>
	/// <param name="subkey">
	///		The subkey to delete. This string is not case-sensitive.
	/// </param>
	/// <param name="throwOnMissingSubKey">
	///		Indicates whether an exception should be raised if the specified
	///     subkey cannot be found. If this argument is true and the specified
	///     subkey does not exist, an exception is raised. If this argument is
	///     false and the specified subkey does not exist, no action is taken.
	/// </param>
	void DeleteSubKeyTree( string subkey, bool throwOnMissingSubKey );

	/// <summary>
	/// 	Retrieves the specified value from the key.
	/// </summary>
	/// <param name="name">
	///		The name of the value to retrieve. This string is not case-sensitive.
	/// </param>
	/// <param name="defaultValue">
	///		The value to return if <param name="name"/> does not exist.
	/// </param>
	/// <param name="options">
	///		One of the enumeration values that specifies optional processing of the retrieved value.
	/// </param>
	/// <returns>
	/// 	<para>
	/// 		The value associated with <param name="name"/>, with any embedded environment variables expanded if
	/// 		that value is of kind <see cref="RegistryValueKind.ExpandString"/>. If <param name="name"/> does not
	/// 		exist or if it has a null value, this method returns <param name="defaultValue"/>.
	/// 	</para>
	/// </returns>
	object? GetValue( string name, object? defaultValue, RegistryValueOptions options );

	/// <summary>
	/// 	Retrieves an array of strings containing all the subkey names.
	/// </summary>
	/// <returns>
	/// 	<para>
	/// 		An array of strings that contains the names of the subkeys for the current key.
	///  	</para>
	/// </returns>
	string[] GetSubKeyNames();

	/// <summary>
	/// 	Retrieves an array of strings containing all the value names.
	/// </summary>
	/// <returns>
	/// 	<para>
	/// 		An array of strings that contains the value names for
	///     	the current key.
	///  	</para>
	/// </returns>
	string[] GetValueNames( );

	/// <summary>
	/// 	Removes the specified value from the key.
	/// </summary>
	/// <param name="name">
	///		Name of the value to delete.
	/// </param>
	/// <param name="throwOnMissingValue">
	///		Indicates whether an exception should be raised if the specified
	///		value cannot be found. If this argument is true and the specified
	///		value does not exist, an exception is raised. If this argument is
	///		false and the specified value does not exist, no action is taken.
	/// </param>
	void DeleteValue( string name, bool throwOnMissingValue = true );

	/// <summary>
	/// 	Sets the specified value.
	/// </summary>
	/// <param name="name">The name of the value to store.</param>
	/// <param name="value">The data to be stored.</param>
	/// <param name="valueKind">
	///     The registry data type to use when storing the data. Also specifies how F:Microsoft.Win32.RegistryKey.SetValue(System.String,System.Object,Microsoft.Win32.RegistryValueKind)
	///     serializes value when the registry data type is F:Microsoft.Win32.RegistryValueKind.Binary or
	///     F:Microsoft.Win32.RegistryValueKind.DWord. The values stored in the registry remain the same if the
	///     registry data type is not considered when the value is interpreted.
	/// </param>
	void SetValue( string name, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown );

	/// <summary>
	/// 		Creates a subkey if it doesn't exist
	/// </summary>
	/// <param name="subkey">The name or path of the subkey to create.</param>
	/// <param name="permissionCheck">
	/// 		A <see cref="RegistryKeyPermissionCheck"/> value that specifies whether the subkey is to be
	///		opened with write access.
	/// </param>
	/// <returns>
	/// 		The newly created subkey, or <see langword="null"/> if the operation failed
	/// </returns>
	IRegistryKey? CreateSubKey( string subkey, RegistryKeyPermissionCheck permissionCheck );

	/// <summary>
	///		Retrieves a subkey with specific name
	/// </summary>
	/// <param name="name">Name of the subkey to open</param>
	/// <returns>
	/// 		The subkey requested, or <see langword="null"/> if the operation failed
	/// </returns>
	IRegistryKey? OpenSubKey( string name, RegistryKeyPermissionCheck permissionCheck, System.Security.AccessControl.RegistryRights rights );
}
