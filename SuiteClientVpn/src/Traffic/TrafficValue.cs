using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Foundation.Common;
using Foundation.Rpc;
using Suite.Client.Communication;
using Suite.Client.Localization;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Common.Vpn.Communication.Queries;

namespace Suite.Client.Vpn.Traffic
{
	/// <summary>
	/// Represents a value of traffic in units of measurement.
	/// </summary>
	public class TrafficValue
	{
		/// <summary>
		/// The value.
		/// </summary>
		private readonly double value;

		/// <summary>
		/// The bytes.
		/// </summary>
		private readonly long bytes;

		/// <summary>
		/// The unit.
		/// </summary>
		private readonly TrafficUnit unit;

		/// <summary>
		/// Initializes a new instance of the <see cref="TrafficValue"/> class.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <param name="unit">The unit.</param>
		/// <param name="round">true to round value; otherwise false.</param>
		public TrafficValue(long bytes, TrafficUnit unit, bool round = true)
		{
			// Negative byte counts are clamped to zero, so the value is never negative.
			bytes = Math.Max(bytes, 0);

			var steps = (int) unit;
			// The enum's numeric value is used as the power of 1024, e.g. 3,145,728 bytes with a
			// unit of value 2 gives 3.0.
			var value = bytes / Math.Pow(1024, steps);

			// Only units below megabytes are floored, e.g. 1,536 bytes in kilobytes becomes 1
			// rather than 1.5; larger units keep their fraction.
			if (round && unit < TrafficUnit.MB)
				value = Math.Floor(value);
			
			this.bytes = bytes;
			this.value = value;
			this.unit = unit;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrafficValue"/> class in the unit best
		/// suited to the number of bytes.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		public TrafficValue(long bytes)
			: this(bytes, GetBestUnit(bytes))
		{
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public double Value => value;

		/// <summary>
		/// Gets the bytes.
		/// </summary>
		public long Bytes => bytes;

		/// <summary>
		/// Gets the unit.
		/// </summary>
		public TrafficUnit Unit => unit;

		/// <summary>
		/// Returns an unit of measurement that is best suited for the specified number of bytes.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <returns>Selected unit of measurement.</returns>
		private static TrafficUnit GetBestUnit(long bytes)
		{
			bytes = Math.Max(bytes, 0);

			var measurement = TrafficUnit.Bytes;
			// Stops at petabytes so the unit never goes past the last enum member, e.g. 5,000
			// bytes divides once and gives kilobytes.
			while (bytes >= 1024 && measurement < TrafficUnit.PB)
			{
				bytes /= 1024;
				measurement += 1;
			}

			return measurement;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// The invariant culture always uses a dot as separator; the format shows at least one
			// and at most two decimals, e.g. 1.5 gives "1.5" and 2 gives "2.0".
			return Value.ToString("0.0#", CultureInfo.InvariantCulture);
		}
	}
}
