// Stands in for Windows Installer's side of a custom action call: the session msiexec keeps
// (properties, run modes, records, the log) and the call of a managed entry point through DTF's
// CustomActionProxy, whose Session calls come back here over DTF's remoting interface (a buffer
// of VARIANT-typed fields per call) instead of going to msi.dll.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Deployment.WindowsInstaller;

namespace MsiHost
{
    public sealed class InstallerSession
    {
        private const int SessionHandle = 1;
        private const int VtEmpty = 0;
        private const int VtNull = 1;
        private const int VtI4 = 3;
        private const int VtLpwstr = 31;
        private const int InstallMessageTypeMask = unchecked((int)0xFF000000);
        private const int ErrorSuccess = 0;
        private const int ErrorInvalidHandle = 6;
        private const int ErrorFunctionFailed = 1627;

        private static readonly int FieldSize = 2 * IntPtr.Size;
        private static readonly int FieldDataOffset = IntPtr.Size;

        private readonly Dictionary<int, string[]> _records = new();
        private readonly List<IntPtr> _responseStrings = new();
        private int _nextRecordHandle = SessionHandle + 1;
        private IntPtr _response;

        public Dictionary<string, string> Properties { get; } = new(StringComparer.Ordinal);

        public HashSet<InstallRunMode> Modes { get; } = new();

        public List<string> Log { get; } = new();

        /// <summary>
        /// Calls entryPoint ("Assembly!Namespace.Class.Method") as msiexec calls a managed custom
        /// action and returns the result it reports.
        /// </summary>
        public ActionResult RunCustomAction(string entryPoint)
        {
            var dtf = typeof(Session).Assembly;
            var proxy = dtf
                .GetType("Microsoft.Deployment.WindowsInstaller.CustomActionProxy", throwOnError: true)
                .GetMethod("InvokeCustomAction64", BindingFlags.Public | BindingFlags.Static);

            // The callback is made of DTF's own delegate type: Mono hands the proxy back the
            // delegate behind a function pointer, and the proxy casts it to that type.
            var remoteInvoke = Delegate.CreateDelegate(
                dtf.GetType("Microsoft.Deployment.WindowsInstaller.MsiRemoteInvoke", throwOnError: true),
                this,
                typeof(InstallerSession).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Instance));
            _response = Marshal.AllocHGlobal(FieldSize * 4);
            try
            {
                var result = (int)proxy.Invoke(
                    null,
                    new object[] { SessionHandle, entryPoint, Marshal.GetFunctionPointerForDelegate(remoteInvoke).ToInt64() });
                return (ActionResult)result;
            }
            finally
            {
                GC.KeepAlive(remoteInvoke);
                FreeResponseStrings();
                Marshal.FreeHGlobal(_response);
                _response = IntPtr.Zero;
            }
        }

        private void Invoke(int functionId, IntPtr request, out IntPtr response)
        {
            FreeResponseStrings();
            for (var field = 0; field < 4; field++)
            {
                Marshal.WriteInt32(_response, field * FieldSize, VtEmpty);
                Marshal.WriteIntPtr(_response, field * FieldSize + FieldDataOffset, IntPtr.Zero);
            }

            WriteInt(0, Call(functionId, request));
            response = _response;
        }

        /// <summary>
        /// Function ids are DTF's RemoteMsiFunctionId.
        /// </summary>
        private int Call(int functionId, IntPtr request)
        {
            switch (functionId)
            {
                case 0x01: // MsiCloseHandle
                    return _records.Remove(ReadInt(request, 0)) ? ErrorSuccess : ErrorInvalidHandle;

                case 0x02: // MsiCreateRecord
                    var handle = _nextRecordHandle++;
                    _records[handle] = new string[ReadInt(request, 0) + 1];
                    return handle;

                case 0x19: // MsiRecordGetFieldCount
                    return _records.TryGetValue(ReadInt(request, 0), out var fields) ? fields.Length - 1 : -1;

                case 0x11: // MsiGetMode
                    return CheckSession(request) && Modes.Contains((InstallRunMode)ReadInt(request, 1)) ? 1 : 0;

                case 0x12: // MsiGetProperty
                    if (!CheckSession(request))
                    {
                        return ErrorInvalidHandle;
                    }

                    Properties.TryGetValue(ReadString(request, 1), out var value);
                    WriteString(1, value ?? string.Empty);
                    return ErrorSuccess;

                case 0x27: // MsiSetProperty
                    if (!CheckSession(request))
                    {
                        return ErrorInvalidHandle;
                    }

                    Properties[ReadString(request, 1)] = ReadString(request, 2) ?? string.Empty;
                    return ErrorSuccess;

                case 0x20: // MsiRecordSetString
                    if (!_records.TryGetValue(ReadInt(request, 0), out var record) || ReadInt(request, 1) >= record.Length)
                    {
                        return ErrorInvalidHandle;
                    }

                    record[ReadInt(request, 1)] = ReadString(request, 2);
                    return ErrorSuccess;

                case 0x16: // MsiProcessMessage
                    if (!CheckSession(request) || !_records.TryGetValue(ReadInt(request, 2), out var message))
                    {
                        return -1;
                    }

                    // Field 0 is logged exactly as stored. Windows Installer instead treats it as
                    // a template and fills it in from the record's other fields.
                    var line = $"[{(InstallMessage)(ReadInt(request, 1) & InstallMessageTypeMask)}] {message[0]}";
                    Log.Add(line);
                    Console.WriteLine(line);
                    return 0;

                default:
                    // This host keeps no database, features or components.
                    Console.WriteLine($"[host] installer function {functionId} is not available in this host");
                    return ErrorFunctionFailed;
            }
        }

        private static bool CheckSession(IntPtr request) => ReadInt(request, 0) == SessionHandle;

        private static int ReadInt(IntPtr request, int field)
        {
            var type = Marshal.ReadInt32(request, field * FieldSize);
            return type == VtI4 ? Marshal.ReadInt32(request, field * FieldSize + FieldDataOffset) : 0;
        }

        private static string ReadString(IntPtr request, int field)
        {
            var type = Marshal.ReadInt32(request, field * FieldSize);
            return type == VtLpwstr ? Marshal.PtrToStringUni(Marshal.ReadIntPtr(request, field * FieldSize + FieldDataOffset)) : null;
        }

        private void WriteInt(int field, int value)
        {
            Marshal.WriteInt32(_response, field * FieldSize, VtI4);
            Marshal.WriteInt32(_response, field * FieldSize + FieldDataOffset, value);
        }

        private void WriteString(int field, string value)
        {
            if (value is null)
            {
                Marshal.WriteInt32(_response, field * FieldSize, VtNull);
                return;
            }

            var text = Marshal.StringToHGlobalUni(value);
            _responseStrings.Add(text);
            Marshal.WriteInt32(_response, field * FieldSize, VtLpwstr);
            Marshal.WriteIntPtr(_response, field * FieldSize + FieldDataOffset, text);
        }

        private void FreeResponseStrings()
        {
            foreach (var text in _responseStrings)
            {
                Marshal.FreeHGlobal(text);
            }

            _responseStrings.Clear();
        }
    }
}
