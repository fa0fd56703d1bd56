using System;
using System.Globalization;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Serialization;
using Foundation.Annotations;
using NLog;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Suite.Service.Diagnostics
{
  /// <summary>
  /// Сервис, отвечающий за сохранение/восстановление отчета о сбоях, для определения времени его последней отправки.
  /// </summary>
  internal sealed class DiagnosticReportInfoStorage : IDiagnosticReportInfoStorage
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IDataContainer RootDataContainer;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="rootDataContainer">Корневой контейнер данных приложения.</param>
    /// <exception cref="ArgumentNullException">Параметр <paramref name="rootDataContainer"/> имеет значение <see langword="null" />.</exception>
    public DiagnosticReportInfoStorage(IDataContainer rootDataContainer)
    {
      Check.NotNull(rootDataContainer, "rootDataContainer");

      RootDataContainer = rootDataContainer;
    }
    /// <summary>
    /// Восстановление информации об отчете о сбоях.
    /// </summary>
    /// <param name="data"> Данные.</param>
    /// <returns>Результат восстановления.</returns>
    public bool TryRestore([MaybeNullWhen(false)] out DiagnosticReportInfo data)
    {
      // The same key is used in Store. If it changes on only one side, saved report info can no
      // longer be read back.
      if (RootDataContainer.TryReadSecure<string>("DIK5FEACBB81B63343DFBB889F44E0BD1F", out string formattedInfo))
      {
        try
        {
          // A JSON null yields a null object, which is treated the same as missing data.
          DiagnosticReportInfo info = ObjectFormatter.FromJson<DiagnosticReportInfo>(formattedInfo);
          if (info != null)
          {
            data = info;
            return true;
          }
        }
        catch (SerializationException e)
        {
          // A malformed stored value is logged and reported as "no data" instead of being thrown.
          // Exceptions of other types still reach the caller.
          Logger.Error(CultureInfo.InvariantCulture, e);
        }
      }

      data = null;
      return false;
    }

    /// <summary>
    /// Сохранение информации об отчете о сбоях.
    /// </summary>
    /// <param name="data">Данные.</param>
    public void Store(DiagnosticReportInfo data)
    {
      try
      {
        string formattedInfo = ObjectFormatter.FormatToJson(data);
        // Serialization and data-access errors are only logged, so the caller gets no signal that
        // nothing was saved.
        RootDataContainer.WriteSecure("DIK5FEACBB81B63343DFBB889F44E0BD1F", formattedInfo);
      }
      catch (SerializationException e)
      {
        Logger.Error(CultureInfo.InvariantCulture, e);
      }
      catch (DataAccessException e)
      {
        Logger.Error(CultureInfo.InvariantCulture, e);
      }
    }
  }
}
