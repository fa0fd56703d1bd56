/*
 * Holds an immutable record of one uploaded file: its original name, quarantined path, hash and
 * size. Equals, GetHashCode, ToString and Deconstruct all read the same four fields, so two
 * instances with equal fields compare equal and produce the same hash. ToString wraps the output
 * of PrintMembers in fixed text and a closing brace.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Foundation.AuraPlatform.Antivirus
{
	public sealed record UploadFileInfo : IEquatable<UploadFileInfo>
	{
		private readonly string _originalName;

		private readonly string _quarantinedPath;

		private readonly string _hash;

		private readonly long _size;

		/// <summary>
		/// Compared in Equals and mixed into the hash, so every instance of this sealed type shares
		/// this value.
		/// </summary>
		private Type EqualityContract => typeof(UploadFileInfo);

		public string OriginalName
		{
			get
			{
				return _originalName;
			}
			init
			{
				_originalName = value;
			}
		}

		public string QuarantinedPath
		{
			get
			{
				return _quarantinedPath;
			}
			init
			{
				_quarantinedPath = value;
			}
		}

		public string Hash
		{
			get
			{
				return _hash;
			}
			init
			{
				_hash = value;
			}
		}

		public long Size
		{
			get
			{
				return _size;
			}
			init
			{
				_size = value;
			}
		}

		public UploadFileInfo(string OriginalName, string QuarantinedPath, string Hash, long Size)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_originalName = OriginalName;
			_quarantinedPath = QuarantinedPath;
			_hash = Hash;
			_size = Size;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1946519746 << 1 ^ 401928082));
			stringBuilder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(836524885 ^ 836524379));
			// PrintMembers always returns true, so a space always comes before the closing brace.
			if (PrintMembers(stringBuilder))
			{
				stringBuilder.Append(' ');
			}
			stringBuilder.Append('}');
			return stringBuilder.ToString();
		}

		private bool PrintMembers(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException when too little stack remains, instead of
			// letting printing overflow the stack.
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(0 - -2036852095 ^ 2036852583));
			// StringBuilder.Append with a null object appends nothing, so a null name leaves an
			// empty gap.
			builder.Append((object)OriginalName);
			builder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1512327523 ^ -1512328025));
			builder.Append((object)QuarantinedPath);
			builder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1062649365 ^ 1062648947));
			builder.Append((object)Hash);
			builder.Append(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1610295976 ^ -1610295516));
			// Formats the size with the current culture's number rules.
			builder.Append(Size.ToString());
			return true;
		}

		public override int GetHashCode()
		{
			// Seeds with the contract's hash, then for each field multiplies by -1521134295 and
			// adds that field's hash; overflow wraps, and null strings add 0.
			return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_originalName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_quarantinedPath)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_hash)) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(_size);
		}

		public bool Equals(UploadFileInfo other)
		{
			// Returns true at once when both references are the same object.
			if ((object)this != other)
			{
				// A null argument gives false; strings are compared by value and ordinally, and
				// the size is checked last.
				if ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_originalName, other._originalName) && EqualityComparer<string>.Default.Equals(_quarantinedPath, other._quarantinedPath) && EqualityComparer<string>.Default.Equals(_hash, other._hash))
				{
					return EqualityComparer<long>.Default.Equals(_size, other._size);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies all four fields from another instance, so the new record equals the original.
		/// </summary>
		private UploadFileInfo(UploadFileInfo original)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_originalName = original._originalName;
			_quarantinedPath = original._quarantinedPath;
			_hash = original._hash;
			_size = original._size;
		}

		/// <summary>
		/// Yields the values in constructor order, e.g. var (name, path, hash, size) = info;.
		/// </summary>
		public void Deconstruct(out string OriginalName, out string QuarantinedPath, out string Hash, out long Size)
		{
			OriginalName = this.OriginalName;
			QuarantinedPath = this.QuarantinedPath;
			Hash = this.Hash;
			Size = this.Size;
		}
	}
}
