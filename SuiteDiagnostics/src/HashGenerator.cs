/*
 * Builds a random string of the requested length, drawing each symbol from a 32-symbol alphabet
 * with a fresh 4-byte cryptographic random value.
 */
namespace Suite.Diagnostics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;

	internal class HashGenerator : IHashGenerator
	{
		/// <summary>
		/// Digits 2 to 9 (8 symbols) plus A to Z without O and I (24) give 32 symbols, built once
		/// on first use.
		/// </summary>
		static readonly Lazy<int[]> HashAlphabet = new Lazy<int[]>(() => Enumerable.Range('2', 8).Concat(Enumerable.Range('A', 26).Except(new List<int> { 'O', 'I' })).ToArray(), true);

		/// <inheritdoc />
		public string GenerateHash(int symbolsCount)
		{
			var hashBuilder = new StringBuilder(symbolsCount);

			using (var random = RandomNumberGenerator.Create())
			{
				var buffer = new byte[4];

				for (var i = 0; i < symbolsCount; i++)
				{
					random.GetBytes(buffer);
					// 32 divides 2^32, so every symbol is equally likely; a value of 37 gives
					// index 5, which is '7'.
					var index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)HashAlphabet.Value.Length);
					hashBuilder.Append((char)HashAlphabet.Value[index]);
				}
			}

			return hashBuilder.ToString();
		}
	}
}
