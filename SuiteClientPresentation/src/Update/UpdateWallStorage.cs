using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Serialization;

namespace Suite.Client.Presentation.Update;

/// <summary>
/// Представляет класс, реализующий логику работы репозитория обоев обновления.
/// </summary>
internal sealed partial class UpdateWallStorage : IUpdateWallStorage
{
    /// <summary>
    /// Представлен защищенный контейнер для хранения данных о текущем состоянии обоев обновления.
    /// </summary>
    private readonly IDataContainer _dataContainer;

    /// <summary>
    /// Инициализирует статические данные класса <see cref="UpdateWallStorage"/>.
    /// </summary>
    static UpdateWallStorage()
    {
        // Registered once per type so that UpdateWallData can be serialized before any instance
        // reads or writes.
        BitCodec.RegisterCodec(DataContractCodec.Create<UpdateWallData>());
    }

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="UpdateWallStorage"/>.
    /// </summary>
    /// <param name="dataContainer">Защищенный контейнер для хранения данных о текущем состоянии обоев обновления.</param>
    public UpdateWallStorage(IDataContainer dataContainer)
    {
        Check.NotNull(dataContainer);
        _dataContainer = dataContainer;
    }

    /// <inheritdoc />
    public UpdateWallData Read()
    {
        // With nothing stored, UpdateWallData.Empty comes back, so callers never get null.
        return _dataContainer.ReadSecure(StaticName, UpdateWallData.Empty);
    }

    /// <inheritdoc />
    public void Write(UpdateWallData statistics)
    {
        // The write result is ignored; if it fails, the next Read returns the old data and the
        // interval is measured from that.
        _dataContainer.TryWriteSecure(StaticName, statistics);
    }
}
