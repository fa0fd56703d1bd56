namespace Foundation.Common.Serialization
{
    /// <summary>
    /// Turns stored bytes into a value.
    /// </summary>
    public interface IInputBitCodec<out T>
    {
        T Decode(byte[] bytes);
    }

    /// <summary>
    /// Turns a value into bytes to store; null when there is nothing to store.
    /// </summary>
    public interface IOutputBitCodec<in T>
    {
        byte[]? Encode(T value);
    }

    /// <summary>
    /// Turns values of one type into bytes and back.
    /// </summary>
    public interface IBitCodec<T> : IInputBitCodec<T>, IOutputBitCodec<T>
    {
    }
}
