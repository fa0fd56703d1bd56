/*
 * Declares the COM interop types for a tunnel component: a creatable coclass wrapper, the
 * ITunnelManager interface it implements, the ITunnelController callback interface, and the
 * records and enums that cross the COM boundary. Every method body is supplied by the runtime's
 * COM marshaling, so the MarshalAs attributes on parameters, returns and fields fix the native
 * format: BSTR strings, VARIANT objects, and SAFEARRAYs of bytes, strings or records. The
 * manager's DispIds fall into ranges: setters 0–5, device setup and Start 10–14, queries 20–25,
 * switches 30–34, protected sockets 41–42, Quit 100, version 200–201 and a debug dump at 1000.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ModuleSupport;

namespace Foundation.ExtProc.Hydra.ComTypes
{
	/// <summary>
	/// Returned by both InitNetworkDevice methods; the Guid names this record type, and every
	/// record here carries one so it can travel inside VT_RECORD safe arrays.
	/// </summary>
	[Guid("B483930A-57C6-4DF7-B0E7-D258DFF26557")]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct NETWORK_DEVICE_INFO
	{
		public NetDeviceType NetDeviceType;

		public uint PrimaryAdapterIndex;

		public uint VirtualAdapterIndex;
	}
	/// <summary>
	/// Both arrays are marshaled from VT_RECORD safe arrays of IP_ADDR_LIST, so their lengths come
	/// from the native array bounds.
	/// </summary>
	[Guid("D493C022-1467-4281-BFE2-5C3248C05545")]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct CONNECTION_INFO
	{
		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
		public IP_ADDR_LIST[] Connected;

		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
		public IP_ADDR_LIST[] Failed;
	}
	/// <summary>
	/// Element type of the array that QueryOutstandingSockets returns; SockAddr is a raw byte safe
	/// array that the marshaler copies without interpreting it.
	/// </summary>
	[Guid("4A0C71F6-417F-4FA5-8E2A-70B9C84C80C9")]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SOCKET_INFO
	{
		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
		public byte[] SockAddr;

		public byte Protocol;
	}
	/// <summary>
	/// Returned by CreateProtectedSocket; Handle is a 32-bit unsigned value, the same type that
	/// ReleaseProtectedSocket takes.
	/// </summary>
	[Guid("C2E43B36-7A0E-494D-BF13-29DBF222CDCA")]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct PROTECTED_SOCKET_INFO
	{
		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
		public byte[] ProtocolInfo;

		public uint Handle;
	}
	/// <summary>
	/// Each counter is held as two 32-bit halves; read as a 64-bit count, the value is ((ulong)Hi
	/// &lt;&lt; 32) | Lo, so Hi 1 and Lo 5 give 4294967301.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[Guid("78B537C0-CF37-4158-9A76-69F6C86CE826")]
	public struct TRAFFIC_COUNTERS
	{
		public uint RxHi;

		public uint RxLo;

		public uint TxHi;

		public uint TxLo;
	}
	/// <summary>
	/// Pack 8 differs from the Pack 4 records, so field offsets must match the native definition;
	/// changing Pack or field order shifts State and ErrorDetail.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[Guid("62820C9B-12B0-4AE9-83A1-80F169B413C0")]
	public struct CONN_IP_INFO
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string Address;

		public ConnectionState State;

		public int ErrorDetail;
	}
	/// <summary>
	/// Values are implicit, 0 for ConnectionSuccessful through 5 for ConnectionDisconnected, so
	/// inserting a member renumbers every later one.
	/// </summary>
	[Guid("47421498-5365-4DAB-B00E-769B98E28F00")]
	public enum ConnectionState
	{
		ConnectionSuccessful,
		ConnectionSocketError,
		ConnectionUnexpectedClose,
		ConnectionTimeout,
		ConnectionErrorServerAuth,
		ConnectionDisconnected
	}
	/// <summary>
	/// The first six members take 0 through 5 implicitly.
	/// </summary>
	[Guid("1C9FA669-4DF8-45BC-A268-078043CACF90")]
	public enum DomainError
	{
		DomainSuccess,
		DomainTimeout,
		DomainAddrFamily,
		DomainMemory,
		DomainNoData,
		DomainCanceled,
		/// <summary>
		/// Explicitly 20, leaving 6–19 with no named member; casting such a value still yields a
		/// DomainError that matches no case.
		/// </summary>
		DomainFail = 20
	}
	/// <summary>
	/// One entry per host name, with DomainError for that name and one CONN_IP_INFO per address.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[Guid("B0538EDD-BCAD-42AD-BBE9-13550147D338")]
	public struct IP_ADDR_LIST
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string HostName;

		public DomainError DomainError;

		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
		public CONN_IP_INFO[] Addresses;
	}
	/// <summary>
	/// Because the class is ComImport and FCanCreate, `new MelraDorClass()` activates the COM class
	/// identified by its Guid. Casting it to ITunnelManager queries for that interface. Each extern
	/// member must keep the same DispId as its ITunnelManager counterpart.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	[DefaultMember("AssignController")]
	[Guid("D0F8A3AF-2EF2-4358-92A5-D91F1342D883")]
	public class MelraDorClass : ITunnelManager, MelraDor

	{
		/// <summary>
		/// DispId 0 is the default member, matching DefaultMember; the controller is marshaled as
		/// an interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x00000000)]
		public virtual extern void AssignController([In][MarshalAs(UnmanagedType.Interface)] ITunnelController pController);

		/// <summary>
		/// The object is marshaled as a VARIANT, so any type the VARIANT marshaler accepts can be
		/// passed.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void AssignConfiguration([In][MarshalAs(UnmanagedType.Struct)] object vtConfiguration);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void AssignPemCertificate([In][MarshalAs(UnmanagedType.Struct)] object vtCertificate);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern void AssignIsolatedStoragePath([In][MarshalAs(UnmanagedType.BStr)] string path);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void AssignInterfaceConfiguration([In][MarshalAs(UnmanagedType.BStr)] string localAddress, [In][MarshalAs(UnmanagedType.BStr)] string remoteAddress, [In][MarshalAs(UnmanagedType.BStr)] string mask);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern void AssignDnsAddress([In][MarshalAs(UnmanagedType.BStr)] string Address);

		/// <summary>
		/// vtHint goes over as a VARIANT alongside the requested device type; the result reports
		/// the device type and the primary and virtual adapter indexes.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		public virtual extern NETWORK_DEVICE_INFO InitNetworkDevice([In] NetDeviceType netDevice, [In][MarshalAs(UnmanagedType.Struct)] object vtHint);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern NetDeviceType GetNetworkDeviceType();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern void Start();

		/// <summary>
		/// Same result record as InitNetworkDevice, selected by adapter id instead of by device
		/// type.
		/// </summary>
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern NETWORK_DEVICE_INFO InitNetworkDeviceByAdapterId([In] uint adapterId);

		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetWinTunAdapterName([In][MarshalAs(UnmanagedType.BStr)] string adapterName);

		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern CONNECTION_INFO QueryConnectionInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		public virtual extern TRAFFIC_COUNTERS QueryTrafficCounters();

		/// <summary>
		/// The return comes back as a VT_RECORD safe array converted to a managed SOCKET_INFO
		/// array.
		/// </summary>
		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
		public virtual extern SOCKET_INFO[] QueryOutstandingSockets();

		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern Guid QuerySessionId();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string QueryConnectionLog();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(25)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string QueryConnectedServerInfo();

		[DispId(30)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void EnableAuditOutstandingSockets([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		public virtual extern void EnableIPLeakPrevention([In] bool enable);

		[DispId(32)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void EnableAuditTraffic([In] bool enable);

		[DispId(33)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void EnableDhcp([In] bool enable);

		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void EnableFireshieldDomainBlocked([In] bool enable);

		/// <summary>
		/// The process id is passed as a signed 32-bit int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		public virtual extern PROTECTED_SOCKET_INFO CreateProtectedSocket([In] int processId);

		/// <summary>
		/// Takes the same unsigned 32-bit type as PROTECTED_SOCKET_INFO.Handle.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		public virtual extern void ReleaseProtectedSocket([In] uint originalHandle);

		/// <summary>
		/// MarshalAs Error marks the int as an HRESULT-typed value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(100)]
		public virtual extern void Quit([In][MarshalAs(UnmanagedType.Error)] int exitCode);

		[DispId(200)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern VERSION_INFO GetVersionInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(201)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetVersionString();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(1000)]
		public virtual extern string DebugGetConfiguration();
	}
	/// <summary>
	/// Values 0 through 3 in declaration order; InitNetworkDevice takes one and
	/// GetNetworkDeviceType returns one.
	/// </summary>
	[Guid("BDC58885-0B3C-4C53-8B90-AF57DDDB910B")]
	public enum NetDeviceType
	{
		NetDeviceAuto,
		NetDeviceTrafMgr,
		NetDeviceTunTap,
		NetDeviceWinTun
	}
	/// <summary>
	/// The callback interface that AssignController accepts. Because it is FDual, the vtable slots
	/// follow declaration order, so reordering members breaks native callers even when the DispIds
	/// stay the same.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	[Guid("324E2731-295C-4659-B6A0-8A6875D9B358")]
	[DefaultMember("NotifyState")]
	public interface ITunnelController
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		void NotifyState([In] TunnelState State);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void NotifyError([In] TunnelError error);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void NotifyFin();

		/// <summary>
		/// The exit code is HRESULT-typed, like the argument of Quit.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void NotifyExit([In][MarshalAs(UnmanagedType.Error)] int exitCode);

		/// <summary>
		/// SockAddr and Protocol repeat the field types of SOCKET_INFO.
		/// </summary>
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AuditSocketCreate([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] SockAddr, byte Protocol);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		void AuditSocketClose([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] SockAddr, byte Protocol);

		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AuditTraffic([In] TRAFFIC_COUNTERS counters);

		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FireshieldDomainBlocked([In] uint domainsBlockedCount);

		/// <summary>
		/// The record arrives by value with its BSTR fields and string safe arrays already
		/// converted.
		/// </summary>
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FireshieldUnsafeResource([In] UNSAFE_BLOCKED_RESOURCE unsafeBlockedResource);
	}
	/// <summary>
	/// FDual interface: vtable order is the declaration order and must match the native interface
	/// exactly, and MelraDorClass repeats each member with the same DispId.
	/// </summary>
	[ComImport]
	[Guid("E48DD85C-ED88-4958-B1F7-812A8F4121E6")]
	[DefaultMember("AssignController")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface ITunnelManager
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		void AssignController([In][MarshalAs(UnmanagedType.Interface)] ITunnelController pController);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void AssignConfiguration([In][MarshalAs(UnmanagedType.Struct)] object vtConfiguration);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void AssignPemCertificate([In][MarshalAs(UnmanagedType.Struct)] object vtCertificate);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void AssignIsolatedStoragePath([In][MarshalAs(UnmanagedType.BStr)] string path);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void AssignInterfaceConfiguration([In][MarshalAs(UnmanagedType.BStr)] string localAddress, [In][MarshalAs(UnmanagedType.BStr)] string remoteAddress, [In][MarshalAs(UnmanagedType.BStr)] string mask);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		void AssignDnsAddress([In][MarshalAs(UnmanagedType.BStr)] string Address);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		NETWORK_DEVICE_INFO InitNetworkDevice([In] NetDeviceType netDevice, [In][MarshalAs(UnmanagedType.Struct)] object vtHint);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		NetDeviceType GetNetworkDeviceType();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		void Start();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		NETWORK_DEVICE_INFO InitNetworkDeviceByAdapterId([In] uint adapterId);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(14)]
		void SetWinTunAdapterName([In][MarshalAs(UnmanagedType.BStr)] string adapterName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		CONNECTION_INFO QueryConnectionInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		TRAFFIC_COUNTERS QueryTrafficCounters();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
		SOCKET_INFO[] QueryOutstandingSockets();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		Guid QuerySessionId();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string QueryConnectionLog();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(25)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string QueryConnectedServerInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(30)]
		void EnableAuditOutstandingSockets([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		void EnableIPLeakPrevention([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		void EnableAuditTraffic([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		void EnableDhcp([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(34)]
		void EnableFireshieldDomainBlocked([In] bool enable);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		PROTECTED_SOCKET_INFO CreateProtectedSocket([In] int processId);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		void ReleaseProtectedSocket([In] uint originalHandle);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(100)]
		void Quit([In][MarshalAs(UnmanagedType.Error)] int exitCode);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(200)]
		VERSION_INFO GetVersionInfo();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(201)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetVersionString();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1000)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string DebugGetConfiguration();
	}
	/// <summary>
	/// Values are explicit, 180–186 and 190–197; 187–189 have no named member.
	/// </summary>
	[Guid("C3363B3A-2928-43D6-8A04-9E2EA949FDBD")]
	public enum TunnelError
	{
		TunnelConfig = 180,
		TunnelBroken = 181,
		TunnelConnect = 182,
		TunnelInternal = 183,
		TunnelServerAuth = 184,
		TunnelCantSend = 185,
		TunnelTimeSkew = 186,
		TunnelDcnSrvSwitch = 190,
		TunnelDcnBlockedBw = 191,
		TunnelDcnBlockedAbuse = 192,
		TunnelDcnBlockedMalware = 193,
		TunnelDcnBlockedMisc = 194,
		TunnelDcnReqByCliapp = 195,
		TunnelDcnBlockedAuth = 196,
		TunnelDcnSrvFull = 197
	}
	/// <summary>
	/// Implicit values, 0 for TunnelIdle through 3 for TunnelDisconnected.
	/// </summary>
	[Guid("18335116-61DE-4BF9-A3B5-8FAE1FD75147")]
	public enum TunnelState
	{
		TunnelIdle,
		TunnelConnecting,
		TunnelConnected,
		TunnelDisconnected
	}
	/// <summary>
	/// Fields are laid out in native order with Pack 8; renaming is harmless, but reordering or
	/// retyping a field shifts all later offsets.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[Guid("B2F1EAF6-D29E-44B3-892F-D962B770A7CE")]
	public struct UNSAFE_BLOCKED_RESOURCE
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string resource;

		public int proto;

		public int port;

		public int type;

		[MarshalAs(UnmanagedType.BStr)]
		public string category_label;

		public int category_id;

		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		public string[] sources;

		/// <summary>
		/// A separate int from the sources array; the marshaler sizes that array from the safe
		/// array bounds, not from this field.
		/// </summary>
		public int n_sources;

		[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
		public string[] custom_labels;

		public int n_custom_labels;

		public int action;
	}
}
