namespace Suite.Client.Presentation.Update;

internal sealed partial class UpdateWallStorage
{
    /// <summary>
    /// The name under which the update wall data is kept in the data container.
    /// </summary>
    private const string StaticName = nameof(UpdateWallStorage);
}
