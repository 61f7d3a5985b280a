/*
 * Declares P/Invoke entry points into the Windows IP Helper library (iphlpapi) and sequential
 * structs that mirror the records those calls write into caller buffers. The buffer-filling calls
 * take an IntPtr and a length by reference. The native code reports the byte count it needs
 * through len, so a caller allocates that much unmanaged memory, calls again, and can then read
 * the result into the matching struct. The structs only line up with native memory if field order,
 * types and SizeConst values stay exactly as declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net.NetworkInformation;

namespace BrariRen.Licensing
{
	/// <summary>
	/// IpHelperNative provides the fundamental imports for querying information about the network adapters in the system.
	/// </summary>
	internal class IpHelperNative
	{
		/// <summary>
		/// These are name and description limits. Several structs add 4 to them in SizeConst to
		/// match the padded fixed arrays of the native records, so changing one shifts every field
		/// after it.
		/// </summary>
		internal const int MaxHostNameLength = 128;
		internal const int MaxAdapterNameLength = 256;
		/// <summary>
		/// This is room for a hardware address in bytes. An Ethernet address uses 6 of the 8, and
		/// the real count is kept in AddressLength or PhysAddrLength.
		/// </summary>
		internal const int MaxAddressLength = 8;
		internal const int MaxDescriptionLength = 32;
		internal const int MaxAdapterDescriptionLength = 128;
		internal const int MaxDomainNameLength = 128;
		internal const int MaxScopeIdLength = 256;

		/// <summary>
		/// These are distinct powers of two, so they can be combined with bitwise OR and tested
		/// with AND; for example, Single | Quad gives 5.
		/// </summary>
		internal const int AdapterFlagSingle = 1;
		internal const int AdapterFlagDouble = 2;
		internal const int AdapterFlagQuad = 4;
		internal const int AdapterFlagOctet = 8;

		internal const int OperStatusNone = 0;
		internal const int OperStatusUp = 1;
		internal const int OperStatusDown = 2;
		internal const int OperStatusTesting = 3;
		internal const int OperStatusUnknown = 4;
		internal const int OperStatusDormant = 5;
		internal const int OperStatusNotPresent = 6;

		internal const int MaxNameLengthExtended = 256;
		internal const int MaxNameLengthAlternate = 256;
		internal const int MaxAddressLengthAlternate = 8;

		/// <summary>
		/// Imports that return uint give 0 on success and a Win32 error code otherwise.
		/// </summary>
		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )] 
		internal static extern uint GetAdaptersInfo( IntPtr handle, ref int len );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )] 
		internal static extern uint GetBestInterface( uint dest, ref uint bestIndex );
		
		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetIfEntry( ref InterfaceRow row );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetInterfaceInfo( IntPtr handle, ref int len );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetIpAddrTable( IntPtr handle, ref int len, bool sort );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetNetworkParams( IntPtr handle, ref int len );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetNumberOfInterfaces( ref int num );

		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint GetPerAdapterInfo( uint ifIndex, IntPtr handle, ref int len );

		/// <summary>
		/// Unlike the other imports, this one reports success as a bool, and hops and rtt only hold
		/// results when it returns true.
		/// </summary>
		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern bool GetRTTAndHopCount( uint destIP, ref uint hops, uint maxHops, ref uint rtt );
		
		/// <summary>
		/// In this asynchronous form, the returned handle and the overlapped structure let the
		/// caller wait for an address-table change without blocking inside the call.
		/// </summary>
		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		internal static extern uint NotifyAddrChange( out uint handle, ref NativeOverlapped ol );

		/// <summary>
		/// This is the same entry point with both arguments as plain integers; passing zero for
		/// both makes the call block until an address changes.
		/// </summary>
		[DllImport( "iphlpapi", CharSet=System.Runtime.InteropServices.CharSet.Auto )] 
		internal static extern uint NotifyAddrChange( uint handle, uint ol );

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct IpAddressString
		{
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst=16 )] 
			internal string AddressString;
		} /* IpAddressString */

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct IpMaskString
		{
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst=16 )] 
			internal string MaskString;
		} /* IpMaskString */

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct IpAddrString
		{
			/// <summary>
			/// This is one node of a native linked list of address and mask strings; NextPointer
			/// links to the following node and is zero at the end of the list.
			/// </summary>
			internal int NextPointer;
			internal IpAddressString IpAddress;
			internal IpMaskString IpMask;
			internal uint Context;
		} /* IpAddrString */

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct AdapterInfo
		{
			/// <summary>
			/// Adapter records also form a list: Next links to the following record in the same
			/// buffer, so the list is walked until Next is zero.
			/// </summary>
			internal int Next;
			internal uint ComboIndex;
			/// <summary>
			/// With no CharSet on this struct, ByValTStr marshals one byte per character, so
			/// AdapterName takes 260 bytes and Description takes 132.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxAdapterNameLength + 4 )] 
			internal string AdapterName;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxAdapterDescriptionLength + 4 )]
			internal string Description;
			internal uint AddressLength;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = MaxAddressLength )]
			internal byte[] Address;
			internal uint Index;
			internal uint Type;
			internal uint DhcpEnabled;
			internal uint CurrentIpAddress;
			/// <summary>
			/// These fields embed the first node of each list; any later entries are reached
			/// through each node's NextPointer.
			/// </summary>
			internal IpAddrString IpAddressList;
			internal IpAddrString GatewayList;
			internal IpAddrString DhcpServer;
			[MarshalAs( UnmanagedType.Bool )]
			internal bool HaveWins;
			internal IpAddrString PrimaryWinsServer;
			internal IpAddrString SecondaryWinsServer;
			internal uint LeaseObtained;
			internal uint LeaseExpires;
		} /* AdapterInfo */

		[StructLayout( LayoutKind.Sequential )]
		[ComVisible(false)]
		internal struct PerAdapterInfo
		{
			internal uint AutoconfigEnabled;
			internal uint AutoconfigActive;
			internal uint CurrentDnsServer;
			internal IpAddrString DnsServerList;
		} /* PerAdapterInfo */

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct FixedNetworkInfo
		{
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxHostNameLength + 4 )]
			internal string HostName;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxDomainNameLength + 4 )]
			internal string DomainName;
			internal uint CurrentDnsServerPointer;
			internal IpAddrString DnsServerList;
			internal uint NodeType;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxScopeIdLength + 4 )]
			internal string ScopeId;
			internal uint EnableRouting;
			internal uint EnableProxy;
			internal uint EnableDns;
		} /* FixedNetworkInfo */

		/// <summary>
		/// The Unicode CharSet makes Name 256 UTF-16 units, which is 512 bytes, so each map
		/// occupies 516 bytes.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode ), ComVisible(false)]
		internal struct AdapterIndexMap
		{
			internal uint Index;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxAdapterNameLength )]
			internal string Name;
		} /* AdapterIndexMap */

		[StructLayout( LayoutKind.Sequential ), ComVisible(false)]
		internal struct InterfaceInfo
		{
			/// <summary>
			/// Only the first map is declared here, and the remaining NumAdapters - 1 entries
			/// follow it contiguously in the buffer that GetInterfaceInfo fills.
			/// </summary>
			internal int NumAdapters;
			internal AdapterIndexMap Adapter;
		} /* InterfaceInfo */

		/// <summary>
		/// GetIfEntry selects the interface by the Index set before the call and writes the other
		/// fields.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode ), ComVisible(false)]
		internal struct InterfaceRow
		{
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxAdapterNameLength )]
			internal string Name;
			internal uint Index;
			internal uint InterfaceType;
			internal uint Mtu;
			internal uint Speed;
			internal uint PhysAddrLength;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = MaxAddressLength ) ]
			internal byte[] PhysAddr;
			internal uint AdminStatus;
			internal uint OperStatus;
			internal uint LastChange;
			internal uint InOctets;
			internal uint InUcastPkts;
			internal uint InNUcastPkts;
			internal uint InDiscards;
			internal uint InErrors;
			internal uint InUnknownProtos;
			internal uint OutOctets;
			internal uint OutUcastPkts;
			internal uint OutNUcastPkts;
			internal uint OutDiscards;
			internal uint OutErrors;
			internal uint OutQueueLength;
			/// <summary>
			/// Description is a byte buffer, not a string, and only its first DescriptionLength
			/// bytes are text.
			/// </summary>
			internal uint DescriptionLength;
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 256 )]
			internal byte[] Description;
		} /* InterfaceRow */

		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Auto ), ComVisible(false)]
		internal struct RouteMetrics
		{
			internal uint Address;
			internal uint Mask;
			internal uint Gateway;
			internal uint Flags;
			internal uint Metric;
			internal ushort Port;
			internal ushort Protocol;
		} /* RouteMetrics */

		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Auto ), ComVisible(false)]
		internal struct RouteMetricsTable
		{
			/// <summary>
			/// Count entries follow in the buffer, although only the first RouteMetrics is declared
			/// here.
			/// </summary>
			internal uint Count;
			internal RouteMetrics Entries;
		} /* RouteMetricsTable */
	} /* IpHelperNative */
} /* BrariRen.Licensing */
