/*
 * Inspects exceptions as one link in a chain of previewers and, for failures thrown from
 * MS.Win32.UnsafeNativeMethods.CheckForException, switches WPF rendering to software.
 * PreviewException stores the verdict in args.Cancel and hands args on to the next previewer. An
 * out-of-memory failure sets the process render mode to SoftwareOnly at once and saves it in
 * DataStorage, which Initialize reads back to apply that mode on a later start. A COM
 * render-thread failure only writes SoftwareOnly to a registry container.
 */
namespace Foundation.Sdk.Presentation.Diagnostics
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Windows.Interop;
  using System.Windows.Media;
  using Annotations;
  using Foundation.Composition;
  using Foundation.Common;
  using Foundation.Common.Data.Persistence;
  using Foundation.Common.Data.Persistence.Registry;
  using Foundation.Common.Diagnostics;
  using Foundation.Common.Interop;
  using NLog;


  /// <summary>
  ///   Предварительно проверяет исключения, переменные состояния, выполняет коррекцию независимо от типа исключения если требуется.
  /// </summary>
  [UsedImplicitly]
  internal sealed class DuceChannelSyncFlushExceptionPreviewer : IExceptionPreviewer, IInitializable, IDisposable
  {
    #region Константы

    private static readonly ILogger ms_Logger = LogManager.GetCurrentClassLogger();
    #endregion


    #region Конструктор

    public DuceChannelSyncFlushExceptionPreviewer(
      IRegistryDataContainerFactory registryDataContainerFactory,
      IDataContainer dataStorage,
      IExceptionPreviewer nextPreviewer)
    {
      this.NextPreviewer = Check.NotNull(nextPreviewer, nameof(nextPreviewer));
      this.DataStorage = Check.NotNull(dataStorage, nameof(dataStorage));

      IRegistryDataContainer userDataStorage;

      // If the container cannot be opened, UserDataStorage stays null and render-thread failures
      // are not recorded.
      if (registryDataContainerFactory.TryOpen("DuceChannelSyncFlushExceptionPreviewer", false, out userDataStorage)) {
        this.UserDataStorage = userDataStorage;
      }
    }
    #endregion


    #region Свойства

    private IExceptionPreviewer NextPreviewer { get; }

    private IDataContainer DataStorage { get; }

    private IDataContainer UserDataStorage { get; }
    #endregion


    #region Методы

    /// <summary>
    /// Only the registry container opened in the constructor is disposed; the injected DataStorage
    /// is left to its owner.
    /// </summary>
    public void Dispose()
    {
      Disposable.TryDispose(this.UserDataStorage);
    }


    public void PreviewException(PreviewExceptionEventArgs args)
    {
      Check.NotNull(args, nameof(args));

      // An event that is already cancelled returns at once, without reaching the next previewer.
      if (args.Cancel) {
        return;
      }

      args.Cancel = this.OnPreviewException(args.Info);

      this.NextPreviewer.PreviewException(args);
    }


    private bool OnPreviewException<TException>(TException exception) where TException : Exception
    {
      // This is called with TException = Exception, so the COMException arm binds to the
      // non-generic COMException overload. Any other exception type yields true.
      return
        exception switch
        {
          OutOfMemoryException _ => this.TryDisableHardwareAcceleration(),
          COMException comException => this.OnPreviewException(comException),
          _ => true
        };
    }


    private bool TryDisableHardwareAcceleration()
    {
      // If rendering is already software-only, there is nothing left to turn off, so this returns
      // true.
      if (RenderOptions.ProcessRenderMode == RenderMode.SoftwareOnly) {
        return true;
      }

      RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

      // The key "RenderOptions.ProcessRenderMode" is the same one Initialize reads. If the write
      // fails, the mode still changes for this run, but the method returns false.
      if (!this.DataStorage.TryWriteAny(nameof(RenderOptions) + "." + nameof(RenderOptions.ProcessRenderMode), RenderOptions.ProcessRenderMode)) {
        ms_Logger.Warn("Failed to update process render mode");

        return false;
      }
      return true;
    }


    private bool OnPreviewException(COMException exception)
    {
      if (!exception.Match(HRESULT.UCEERR_RENDERTHREADFAILURE)) {
        return false;
      }

      if ((this.UserDataStorage == null) || !this.UserDataStorage.TryWriteAny("ProcessRenderMode", (int)RenderMode.SoftwareOnly)) {
        ms_Logger.Warn("Failed to update process render mode");

        return false;
      }

      return true;
    }


    private bool OnPreviewException(ExceptionInfo info)
    {
      Exception exception = info.BaseException;

      // Reading TargetSite can throw FileNotFoundException. It is caught so that targetSite stays
      // null and the name checks below return false.
      MethodBase targetSite = null;
      try {
        targetSite = exception?.TargetSite;
      }
      catch (FileNotFoundException) { /* ignored */ }

      var declaringType = targetSite?.DeclaringType;

      if (!string.Equals(targetSite?.Name, "CheckForException", StringComparison.OrdinalIgnoreCase)) {
        return false;
      }

      if (!string.Equals(declaringType?.FullName, "MS.Win32.UnsafeNativeMethods", StringComparison.OrdinalIgnoreCase)) {
        return false;
      }

      return this.OnPreviewException(exception);
    }
    #endregion


    #region Реализация интерфейсов

    void IInitializable.Initialize()
    {
      //
      // Устанавливает глобальный режим рендера, если запретили использование аппаратного ускорения.
      //
      if (this.DataStorage.TryRead(nameof(RenderOptions) + "." + nameof(RenderOptions.ProcessRenderMode), out RenderMode value)) {
        RenderOptions.ProcessRenderMode = value;
      }
    }
    #endregion
  }
}
