/*
 * Parses a DNS response packet into the question names and the IPv4/IPv6 answer addresses it
 * carries. ParseResponse walks the header, question section and answer section in order, using
 * ReaderOffset, an immutable cursor over the span whose every read returns a new cursor past the
 * bytes consumed. Names are read label by label, following compression pointers back to earlier
 * bytes. A response with failing flags or an empty section yields DnsResponse.Empty, and any
 * exception during parsing is rethrown as InvalidDataException.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Foundation.Networking.DomainName.Internal;

internal sealed class DnsPacketParser : IDnsPacketParser
{
	private const int IPv4Size = 4;
	private const int IPv6Size = 16;

	private enum EQueryType
	{
		A = 1,
		PTR = 12,
		TXT = 16,
		AAAA = 28,
		SRV = 33
	}

	public DnsResponse ParseResponse(ReadOnlySpan<byte> data)
	{
		try
		{
			var offset = new ReaderOffset(data, 0);

			// The 12-byte header is read as ID (skipped), flags, question count, answer count,
			// then the two remaining counts (skipped).
			offset = offset
				.Skip(sizeof(ushort))
				.ReadUInt16BE(out var flags)
				.ReadUInt16BE(out var questionCount)
				.ReadUInt16BE(out var answerCount)

				// Skip the authority and additional record counts.
				.Skip(2 * sizeof(ushort));

			// Extract and validate flags.
			if (!IsSuccessfulResponseFlags(flags))
			{
				return DnsResponse.Empty;
			}

			if (questionCount == 0 || answerCount == 0)
			{
				return DnsResponse.Empty;
			}

			// Read the questions.
			var questions = new List<string>(questionCount);
			for (var i = 0; i < questionCount; i++)
			{
				offset = offset
					.ReadQueryString(out var qname)
					.ReadUInt16BE(out var qtype)
					.ReadUInt16BE(out var qclass);

				// Every question must still be read to move the cursor, but only IN-class A/AAAA
				// names are kept.
				if (IsAorAAAARecord(qtype) && IsINClass(qclass))
				{
					questions.Add(qname);
				}
			}

			var answers = new List<DnsAnswer>(answerCount);
			for (var i = 0; i < answerCount; i++)
			{
				offset = offset
					.ReadQueryString(out var name)
					.ReadUInt16BE(out var type)
					.ReadUInt16BE(out _ /* class */)

					// Skip a TTL value.
					.Skip(sizeof(int))

					.ReadUInt16BE(out var rdlength);

				byte[]? bytes = null;
				switch (type)
				{
					case (ushort)EQueryType.A:
						// The address is read, then the rest of the record data is skipped, so
						// rdlength 4 skips 0 bytes.
						offset = offset
							.ReadBytes(IPv4Size, out bytes)
							.Skip(rdlength - IPv4Size);
						break;

					case (ushort)EQueryType.AAAA:
						offset = offset
							.ReadBytes(IPv6Size, out bytes)
							.Skip(rdlength - IPv6Size);
						break;

					// Skip the PTR, TXT, and SRV RRs.
					case (ushort)EQueryType.PTR:
					case (ushort)EQueryType.TXT:
					case (ushort)EQueryType.SRV:
						// Skip the variable length data.
						offset = offset.Skip(rdlength);
						break;

					// We're only interested in A and AAAA records.
					default:
						// Any other record type, such as CNAME, is skipped by its length.
						offset = offset.Skip(rdlength);
						break;
				}

				// Only A and AAAA cases set bytes, so other record types add no answer.
				if (bytes != null)
				{
					var address = new IPAddress(bytes);
					answers.Add(new DnsAnswer(name, address));
				}
			}

			return new DnsResponse(questions, answers);
		}
		catch (Exception ex)
		{
			throw new InvalidDataException("Invalid DNS response data", ex);
		}
	}

	/// <summary>
	/// Rejects positions outside 0..Length, so a Skip past the end throws. Slices throw on overrun,
	/// and the catch in ParseResponse wraps both cases.
	/// </summary>
	private readonly ref struct ReaderOffset
	{
		private readonly ReadOnlySpan<byte> data;
		private readonly int offset;

		public ReaderOffset(ReadOnlySpan<byte> data, int offset)
		{
			if (offset < 0 || offset > data.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(offset), offset, null);
			}

			this.data = data;
			this.offset = offset;
		}

		public ReaderOffset Skip(int count)
		{
			return new ReaderOffset(this.data, this.offset + count);
		}

		public ReaderOffset ReadQueryString(out string str)
		{
			return this.ReadQueryString(out str, this.offset);
		}

		/// <summary>
		/// pointerLimit is the start of the name being read, and a pointer must target an earlier
		/// byte. Each jump lowers the limit to its target, so chains of pointers cannot loop.
		/// </summary>
		private ReaderOffset ReadQueryString(out string str, int pointerLimit)
		{
			var parts = new List<string>();
			var offset = this;

			while (true)
			{
				offset = offset.ReadPart(out var part, out var done, pointerLimit);
				parts.Add(part);

				if (done)
				{
					break;
				}
			}

			str = string.Join(".", parts.Where(x => x.Length > 0));

			return offset;
		}

		private ReaderOffset ReadPart(out string part, out bool done, int pointerLimit)
		{
			var offset = this.ReadByte(out var count);
			if (count == 0)
			{
				part = string.Empty;
				done = true;
				return offset;
			}

			// A length byte with both top bits set is a pointer. Its low 6 bits and the next byte
			// form a 14-bit offset, so C0 0C points to 12.
			if ((count & 0xc0) == 0xc0)
			{
				var offsetHigh = count & 0x3F;
				var offset2 = offset.ReadByte(out var offsetLow);
				var offset3 = (offsetHigh << 8) | offsetLow;

				// A compression pointer must refer to data before the name being read.
				if (offset3 >= pointerLimit)
				{
					throw new InvalidDataException("Invalid DNS name compression pointer");
				}

				var t = new ReaderOffset(this.data, offset3);

				t.ReadQueryString(out part, offset3);
				// A pointer ends the name, and reading resumes after the two pointer bytes, not at
				// the target.
				done = true;
				return offset2;
			}

			done = false;

			return offset.ReadAscii(count, out part);
		}

		public ReaderOffset ReadUInt16BE(out ushort value)
		{
			var span = this.data.Slice(this.offset, sizeof(ushort));
			value = BinaryPrimitives.ReadUInt16BigEndian(span);
			return this.Skip(sizeof(ushort));
		}

		public ReaderOffset ReadByte(out byte value)
		{
			value = this.data[this.offset];
			return this.Skip(sizeof(byte));
		}

		public ReaderOffset ReadBytes(int count, out byte[] value)
		{
			var span = this.data.Slice(this.offset, count);
			value = span.ToArray();
			return this.Skip(count);
		}

		public ReaderOffset ReadAscii(int count, out string value)
		{
			var span = this.data.Slice(this.offset, count);
			value = span.ToAscii();

			return this.Skip(count);
		}
	}

	private static bool IsSuccessfulResponseFlags(ushort flags)
	{
		// Shifting by 11 leaves the QR bit and opcode. Only QR=1 with opcode 0 gives 0b10000, so
		// 0x8180 >> 11 = 16 passes.
		var qr = flags >> 11;

		return (qr) switch
		{
			(0b10000) => true,
			_ => false
		};
	}

	private static bool IsAorAAAARecord(ushort type)
	{
		// 0x01 is A and 0x1C (28) is AAAA.
		return type is 0x01 or 0x1C;
	}

	private static bool IsINClass(ushort clsCode)
	{
		return clsCode is 0x01;
	}
}
