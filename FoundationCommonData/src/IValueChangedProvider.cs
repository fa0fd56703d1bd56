using System;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Reports changes of a value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public interface IValueChangedProvider<T>
    {
        /// <summary>
        /// Occurs when the value has changed.
        /// </summary>
        event EventHandler<ValueEventArgs<T>> ValueChanged;
    }
}
