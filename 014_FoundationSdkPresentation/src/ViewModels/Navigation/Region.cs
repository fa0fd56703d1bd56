/*
 * Identifies a navigation region by name. Two Region instances are equal exactly when their names
 * match by ordinal, case-sensitive comparison. The hash code uses the same comparison, so equal
 * regions hash alike and the type can serve as a dictionary key.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public sealed class Region : IEquatable<Region>
    {
        private readonly string _regionName;

        public Region(string regionName)
        {
            Check.NotEmpty(regionName, nameof(regionName));

            _regionName = regionName;
        }

        /// <summary>
        /// The static object.Equals used here returns true for two nulls and false for one null;
        /// otherwise it calls the Equals override. For example, new Region("Main") == new
        /// Region("Main") is true, while "main" against "Main" is false.
        /// </summary>
        public static bool operator ==(Region? left, Region? right) => Equals(left, right);

        public static bool operator !=(Region? left, Region? right) => !Equals(left, right);

        /// <inheritdoc />
        public bool Equals(Region? other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(_regionName, other._regionName, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is Region other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _regionName.GetHashCode(StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return _regionName;
        }
    }
}
