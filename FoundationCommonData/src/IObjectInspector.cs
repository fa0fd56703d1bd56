namespace Foundation.Common.Data;

/// <summary>
///     Provides a robustly described interface for data visitor patterns for objects.
/// </summary>
public interface IObjectInspector
{
	/// <summary>
	///     Sets the key/name of the current object member.
	/// </summary>
	/// <param name="name">Name of the member</param>
	void PropertyKey( string name );

	/// <summary>
	///     Passes the next primitive value to the inspector
	/// </summary>
	/// <param name="item">The value</param>
	void Value( object item );

	/// <summary>
	///     Starts processing the current object scope for the visitor.
	/// </summary>
	void StartObject( );

	/// <summary>
	///     Completes processing the current object scope for the visitor.
	/// </summary>
	void EndObject( );

	/// <summary>
	///     Starts processing the current object array scope for the visitor.
	/// </summary>
	void StartArray( );

	/// <summary>
	///     Ends processing of an object array scope for the visitor.
	/// </summary>
	void EndArray( );
}
