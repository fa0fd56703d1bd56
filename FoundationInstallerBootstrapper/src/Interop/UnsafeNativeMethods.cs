using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrawingSystemIcons = System.Drawing.SystemIcons;
using WindowsInt32Rect = System.Windows.Int32Rect;

namespace Foundation.Installer.Bootstrapper.Interop
{
  /// <summary>
  /// P/Invoke declarations for the shell, user and trust APIs used by the bootstrapper UI, plus the
  /// UAC shield icon helper.
  /// </summary>
  internal static class UnsafeNativeMethods
  {
    /// <summary>
    /// Passed as a long to match the SHChangeNotify declaration below, which takes wEventId as a
    /// long.
    /// </summary>
    internal const long SHCNE_ASSOCCHANGED = 0x08000000;
    internal const uint SHCNF_IDLIST = 0x0000;
    /// <summary>
    /// Sent with SendMessage to a button so it draws the UAC shield; the value is BCM_FIRST plus
    /// 0x000C.
    /// </summary>
    internal const int BCM_SETSHIELD = BCM_FIRST + 0x000C; // Elevates a button.
    private const int BCM_FIRST = 0x1600;  // Button control messages.
    private const string Shell32 = "shell32.dll";
    private const string User32 = "user32.dll";

    /// <summary>
    ///   The FindWindowEx function retrieves a handle to a window whose class name and window name match the specified
    ///   strings. The function searches child windows, beginning with the one following the specified child window.
    /// </summary>
    /// <param name="hwndParent">Handle to the parent window.</param>
    /// <param name="hwndChildAfter">Handle to a child window.</param>
    /// <param name="lpszClass">Pointer to a null-terminated string that specifies the class name.</param>
    /// <param name="lpszWindow">Pointer to a null-terminated string that specifies the window name.</param>
    /// <returns>If the function succeeds, the return value is a handle to the window that has the specified class and window names.</returns>
    [DllImport(User32, CharSet = CharSet.Unicode)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    public static extern IntPtr FindWindowEx(
      IntPtr hwndParent,
      IntPtr hwndChildAfter,
      string lpszClass,
      string lpszWindow);

    /// <summary>
    ///   The SHChangeNotify function notifies the system of an event that an application has performed. An application should
    ///   use this function if it performs an action that may affect the Shell.
    /// </summary>
    /// <param name="wEventId">
    ///   Describes the event that has occurred. Typically, only one event is specified at a time. If more than one event is
    ///   specified, the values contained in the <paramref name="dwItem1" />/<paramref name="dwItem2" /> parameters must be the
    ///   same, respectively, for all specified events. This parameter can be one or more of the SHCNE_XXX values. The most
    ///   active SHCNE_XXX value used by apps is SHCNE_ASSOCCHANGED (0x08000000L): A file type association has changed.
    ///   <paramref name="uFlags" />/<paramref name="dwItem1" /> must be SHCNF_IDLIST; and <paramref name="dwItem2" /> must be
    ///   NULL. This event should be sent whenever an extension is added to or removed from the system; that is, whenever
    ///   HKCR\.xxx is added or deleted.
    /// </param>
    /// <param name="uFlags">
    ///   Flags that indicate the meaning of the <paramref name="dwItem1" /> and <paramref name="dwItem2" /> parameters. The
    ///   uFlags parameter must be one of the following values.
    /// </param>
    /// <param name="dwItem1">
    ///   First event-dependent value. Applications must specify SHCNF_IDLIST for this parameter. Values for other applications
    ///   are reserved.
    /// </param>
    /// <param name="dwItem2">
    ///   Second event-dependent value. Applications must specify NULL for this parameter. Values for other applications are
    ///   reserved.
    /// </param>
    internal static void SHChangeNotify(long wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2)
    {
      SHChangeNotifyNative(unchecked((int)wEventId), uFlags, dwItem1, dwItem2);
    }

    [DllImport(Shell32, EntryPoint = "SHChangeNotify")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    private static extern void SHChangeNotifyNative(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    /// <summary>
    ///   Sends the specified message to a window or windows.
    /// </summary>
    /// <param name="hWnd">A handle to the window whose window procedure will receive the message.</param>
    /// <param name="msg">The message to be sent.</param>
    /// <param name="wParam">Additional message-specific information.</param>
    /// <param name="lParam">Additional message-specific information.</param>
    /// <returns>The return value specifies the result of the message processing, which depends on the message sent.</returns>
    [DllImport(User32)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    internal static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    ///   Verifies the trust of the specified object using the specified action.
    /// </summary>
    /// <param name="hwnd">Handle to a caller window.</param>
    /// <param name="pgActionID">Identifies the verification action.</param>
    /// <param name="pWVTData">Data used by the trust provider.</param>
    /// <returns>The result of the verification.</returns>
    [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    public static extern WinVerifyTrustResult WinVerifyTrust(
      [In] IntPtr hwnd,
      [In] [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID,
      [In] WinTrustData pWVTData);

    /// <summary>
    ///   Retrieves the stock icon and Shell icon index for the requested icon.
    /// </summary>
    /// <param name="siid">A member of the SHSTOCKICONID enumerated type that identifies the icon to be retrieved.</param>
    /// <param name="uFlags">
    ///   One or more of the SHGSI_XXX values that indicate which icon information is to be retrieved. The
    ///   simplest flag that can be used is SHGSI_ICON (0x100). For a list of possible values, see SHGSI_XXX.
    /// </param>
    /// <param name="sii">
    ///   A pointer to a SHSTOCKICONINFO structure that on successful return receives information about the
    ///   stock icon.
    /// </param>
    /// <returns>
    ///   If this function succeeds, it returns S_OK. Otherwise, it returns an HRESULT error code. Call Marshal.GetHRForLastWin32Error, or use Marshal.ThrowExceptionForHR to convert the return value to a .NET Framework exception.
    /// </returns>
    [DllImport(Shell32)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    private static extern Int32 SHGetStockIconInfo(SHSTOCKICONID siid, SHGSI uFlags, ref SHSTOCKICONINFO sii);

    /// <summary>
    ///   Destroys an icon and frees any memory the icon occupied.
    /// </summary>
    /// <param name="hIcon">A handle to the icon to be destroyed. The icon must not be in use.</param>
    /// <returns>If the function succeeds, the return value is nonzero.</returns>
    [DllImport(User32)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    private static extern Boolean DestroyIcon(IntPtr hIcon); // need to call this so no handle leaks.

    /// <summary>
    /// Only the shield entry is declared, because only the shield icon is requested.
    /// </summary>
    private enum SHSTOCKICONID : uint
    {
      SIID_SHIELD = 77
    }

    /// <summary>
    /// Sequential layout with Unicode strings, so szPath marshals as a fixed 260-character inline
    /// buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SHSTOCKICONINFO
    {
      /// <summary>
      /// Must be set to the marshalled size of this struct before the call.
      /// </summary>
      public UInt32 cbSize;
      /// <summary>
      /// Filled only when SHGSI_ICON is requested. The caller owns the handle and must release it
      /// with DestroyIcon.
      /// </summary>
      public IntPtr hIcon;
      public Int32 iSysIconIndex;
      public Int32 iIcon;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public String szPath;
    }

    /// <summary>
    /// Flags are combined with bitwise OR, so ICON | SMALLICON asks for the small version of the
    /// icon handle.
    /// </summary>
    [Flags]
    private enum SHGSI : uint
    {
      SHGSI_ICON = 0x000000100,
      SHGSI_SMALLICON = 0x000000001
    }

    /// <summary>
    ///   Simplifies the task of generating and displaying a UAC prompt. Used for the elevation button(s)
    /// </summary>
    /// <returns>A BitmapSource with the icon containing the UAC shield</returns>
    internal static ImageSource GetUacShield()
    {
      // The major version is 6 or higher from Windows Vista on, where SHGetStockIconInfo exists.
      // Older systems fall back to the System.Drawing stock shield.
      var bitmapSource = Environment.OSVersion.Version.Major >= 6
        ? GetUacShieldUsingSHGetStockIconInfo()
        : GetUacShieldUsingSystemIcons();

      return bitmapSource;
    }

    private static BitmapSource GetUacShieldUsingSystemIcons()
    {
      // The handle here belongs to the SystemIcons instance, so it is not destroyed.
      return Imaging.CreateBitmapSourceFromHIcon(
        DrawingSystemIcons.Shield.Handle,
        WindowsInt32Rect.Empty,
        BitmapSizeOptions.FromEmptyOptions());
    }

    private static BitmapSource GetUacShieldUsingSHGetStockIconInfo()
    {
      var sii = default(SHSTOCKICONINFO);
      // The size is taken from the struct itself, so it stays correct if fields change.
      sii.cbSize = (uint)Marshal.SizeOf(sii);

      // Throws on a failing HRESULT before hIcon is touched, so DestroyIcon is never reached with
      // an unset handle.
      Marshal.ThrowExceptionForHR(
        SHGetStockIconInfo(SHSTOCKICONID.SIID_SHIELD, SHGSI.SHGSI_ICON | SHGSI.SHGSI_SMALLICON, ref sii));

      BitmapSource bitmapSource;
      try
      {
        // WPF copies the icon pixels into the BitmapSource, so the native icon can be destroyed
        // right after.
        bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
          sii.hIcon,
          WindowsInt32Rect.Empty,
          BitmapSizeOptions.FromEmptyOptions());
      }
      finally
      {
        // Runs even if the conversion throws, so the icon handle returned by the shell never
        // leaks.
        DestroyIcon(sii.hIcon);
      }

      return bitmapSource;
    }
  }
}
