/*
 * Stores a value of T in a data container as protected bytes. Writing encodes the value with a
 * shared bit codec and protects the bytes before storing them. Reading fetches a byte array,
 * exposes it and decodes it, and a failed decode is logged and reported as no value.
 */
namespace Foundation.Common.Data.Persistence
{
	using System;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;

	using Foundation.Common.Reflection;
	using Foundation.Common.Security;
	using Foundation.Common.Serialization;

	using NLog;

	[DebuggerDisplay("(UNAVAILABLE)")]
	internal sealed class BitCodecSecureValuable<T> : DataContainerValuable<T>
	{
		private static IBitCodec<T>? s_codec;
		private readonly ILogger m_logger;

		/// <summary>
		/// The codec is looked up on first use and cached in a static field, so each closed type T
		/// has its own cached codec.
		/// </summary>
		private static IBitCodec<T> Codec => s_codec ?? (s_codec = BitCodec.GetCodec<T>());

		public BitCodecSecureValuable(IDataContainer container, String key, T defaultValue, ILogger logger)
			: base(container, key, defaultValue, System.Collections.Generic.EqualityComparer<T>.Default)
		{
			m_logger = logger;
		}

		protected override Boolean TryReadValue(IDataContainer container, String key, [MaybeNullWhen(false)] out T value)
		{
			if (container.TryRead(key, TypeCache.ByteArray, out var obj))
			{
				try
				{
					using (ObjectProtector.ExposeBytes((Byte[])obj, out var buffer))
					{
						// The value is decoded inside the using block, while the exposed buffer is
						// still in scope.
						value = ((IInputBitCodec<T>)BitCodecSecureValuable<T>.Codec).Decode(buffer);

						return true;
					}
				}
				catch (Exception e)
				{
					// Failures from exposing or decoding are logged and not rethrown, so the read
					// falls through and returns false.
					m_logger.Error(e, "Deserializing the {Type} failed and is being discarded", TypeTraits.GetPrettyTypeName<T>());
				}
			}

			value = default;
			return false;
		}

		protected override void WriteValue(IDataContainer container, String key, T value)
		{
			var bytes = ((IOutputBitCodec<T>)BitCodecSecureValuable<T>.Codec).Encode(value);

			// A null encoding is written as null rather than passed to ProtectBytes.
			container.Write(key, bytes is null ? null : ObjectProtector.ProtectBytes(bytes));
		}
	}
}
