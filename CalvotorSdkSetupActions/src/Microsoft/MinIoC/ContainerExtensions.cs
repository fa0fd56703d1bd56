/*
 * Generic shorthands for the container's Type-based Register, plus a typed Resolve for scopes.
 * Each method forwards to the non-generic member.
 */
using System;

namespace Microsoft.MinIoC;

internal static class ContainerExtensions
{
    public static Container.IRegisteredType Register<T>(
        this Container container,
        Type type)
        => container.Register(typeof(T), type);

    public static Container.IRegisteredType Register<TInterface, TImplementation>(
        this Container container)
        where TImplementation : TInterface
        => container.Register(typeof(TInterface), typeof(TImplementation));

    /// <summary>
    /// The factory is wrapped so that it returns object. The ! only silences nullable warnings, so
    /// a factory that returns null still passes null on.
    /// </summary>
    public static Container.IRegisteredType Register<T>(
        this Container container,
        Func<T> factory)
        => container.Register(typeof(T), () => factory()!);

    public static Container.IRegisteredType Register<T>(
        this Container container)
        => container.Register(typeof(T), typeof(T));

    /// <summary>
    /// The cast throws InvalidCastException if the service is of an unrelated type. For a value
    /// type T, a null result throws NullReferenceException when unboxed.
    /// </summary>
    public static T Resolve<T>(
        this Container.IScope scope)
        => (T)scope.GetService(typeof(T))!;
}
