namespace Foundation.Common.Data.Coding;

/// <summary>
/// Represents an implementation of any value interpolation into another type
/// </summary>
public interface ICodec<in TIn, out TOut>
{
	/// <summary>
	/// 	Encodes given value
	/// </summary>
	TOut Encode( TIn value );
}
