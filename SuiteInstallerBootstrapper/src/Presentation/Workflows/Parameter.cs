/*
 * Wraps a navigation payload in a typed record, with Create inferring its type.
 */
namespace Suite.Installer.Bootstrapper.Presentation.Workflows;

internal static class Parameter
{
	public static Parameter<TPayload> Create<TPayload>(TPayload payload) => new(payload);
}

internal record Parameter<TPayload>(TPayload Payload);
