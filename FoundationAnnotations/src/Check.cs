using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Annotations
{
    /// <summary>
    /// Argument guards. Each returns the checked value, so a guard can stand in an assignment.
    /// </summary>
    public static class Check
    {
        public static T NotNull<T>([ValidatedNotNull] T value, string? parameterName = null)
        {
            // When T is a non-nullable value type, this test is never true, so only reference and
            // nullable types can throw.
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static string NotEmpty([ValidatedNotNull] string value, string? parameterName = null)
        {
            // The null guard runs first, so Length is never read on null.
            NotNull(value, parameterName);
            if (value.Length == 0)
            {
                throw new ArgumentException("Value must not be empty.", parameterName);
            }

            return value;
        }

        public static T NotEmpty<T>([ValidatedNotNull] T value, string? parameterName = null)
            where T : IEnumerable
        {
            NotNull(value, parameterName);
            // Only one MoveNext is done, so the check ends after the first item, even on an
            // endless sequence.
            if (!value.GetEnumerator().MoveNext())
            {
                throw new ArgumentException("Collection must not be empty.", parameterName);
            }

            return value;
        }

        public static TCollection NotEmpty<TCollection, TItem>([ValidatedNotNull] TCollection value, string? parameterName = null)
            where TCollection : IEnumerable<TItem>
        {
            NotNull(value, parameterName);
            // Any stops at the first item.
            if (!value.Any())
            {
                throw new ArgumentException("Collection must not be empty.", parameterName);
            }

            return value;
        }

        public static void Condition(Func<bool> condition, string? parameterName, string message)
        {
            // The delegate itself is guarded before it is called. A false result throws
            // ArgumentException with the given message.
            if (!NotNull(condition, nameof(condition))())
            {
                throw new ArgumentException(message, parameterName);
            }
        }

        public static void Condition(Func<bool> condition, string message)
        {
            Condition(condition, null, message);
        }

        /// <summary>
        /// Both bounds are inclusive: with 0 and 5, the value 5 passes and 6 throws. The value is
        /// never changed.
        /// </summary>
        public static T InRange<T>(ref T value, T minimum, T maximum, string? parameterName)
            where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, value, $"Value must lie between {minimum} and {maximum}.");
            }

            return value;
        }

        /// <summary>
        /// This is the same check, with the parameter name given before the bounds.
        /// </summary>
        public static T InRange<T>(ref T value, string? parameterName, T minimum, T maximum)
            where T : IComparable<T>
        {
            return InRange(ref value, minimum, maximum, parameterName);
        }

        /// <summary>
        /// The first item out of range throws, after the items before it were read. The same
        /// sequence is returned, so a lazy one is enumerated again by the caller.
        /// </summary>
        public static TValues InRange<TValues, T>(TValues values, T minimum, T maximum, string? parameterName)
            where TValues : IEnumerable<T>
            where T : IComparable<T>
        {
            foreach (var value in NotNull(values, parameterName))
            {
                // The loop variable cannot be passed by ref, so it is copied first.
                var item = value;
                InRange(ref item, minimum, maximum, parameterName);
            }

            return values;
        }

        public static TDerived OfType<TBase, TDerived>(TBase value, string? parameterName = null)
            where TDerived : TBase
        {
            if (value is TDerived derived)
            {
                return derived;
            }

            // A null value also fails the type test, so null gives ArgumentException, not
            // ArgumentNullException.
            throw new ArgumentException($"Value must be of type {typeof(TDerived).Name}.", parameterName);
        }
    }

    public static class CheckExtensions
    {
        public static T NotNull<T>([ValidatedNotNull] this T value, string? parameterName = null)
            => Check.NotNull(value, parameterName);

        /// <summary>
        /// This is the same guard as NotNull under a second name.
        /// </summary>
        public static T CheckNotNull<T>([ValidatedNotNull] this T value, string? parameterName = null)
            => Check.NotNull(value, parameterName);

        public static string NotEmpty([ValidatedNotNull] this string value, string? parameterName = null)
            => Check.NotEmpty(value, parameterName);
    }
}
