/*
 * Mirrors of DirectShow tuner enums and Win32/COM structs for interop; sequential layout keeps
 * field order as in native memory, so values can be marshalled to and from native calls unchanged.
 */
namespace DShowNET
{ 
	using System; 
	using System.Runtime.InteropServices; 

	[ComVisible(false)]
		public enum AMTunerEventType
	{
		Changed = 0x0001,
	};

	[ComVisible(false),
		Flags()] 
		public enum AMTunerModeType 
	{ 
		/// <summary>
		/// Zero sets no bit, so HasFlag(Default) is true for every value.
		/// </summary>
		Default	= 0x0000, 
		TV		= 0x0001, 
		FMRadio	= 0x0002, 
		AMRadio	= 0x0004, 
		Dss		= 0x0008, 
	} ;

	[ComVisible(false)]
		public enum AMTunerSignalStrength
	{
		NA       = -1,
		NoSignal = 0,
		SignalPresent = 1,
	}

	[ComVisible(false)]
		public enum AMTunerSubChannel
	{
		NoTune	= -2,
		Default	= -1,
	} ;


	[ComVisible(false), 
		StructLayout(LayoutKind.Sequential, Pack=2)] 
	public struct  DsBITMAPINFOHEADER
	{
		public int 		Size;		
		public int 		Width;		
		public int 		Height;		
		public short 	Planes;		
		public short 	BitCount;		
		public int 		Compression;	
		public int 		ImageSize;	
		public int 		XPelsPerMeter;	
		public int 		YPelsPerMeter;	
		public int 		ClrUsed;		
		public int 		ClrImportant;	
	} ; 

	[ComVisible(false), 
		StructLayout(LayoutKind.Sequential)] 
	public struct DsCAUUID
	{
		public int cElems;
		/// <summary>
		/// Points to cElems GUIDs in unmanaged memory.
		/// </summary>
		public System.IntPtr pElems;
	} ; 

	[ComVisible(false), 
		StructLayout(LayoutKind.Sequential)] 
	public struct DsPOINT
	{
		public int		X;			
		public int		Y;		
	} ; 

	[ComVisible(false), 
		StructLayout(LayoutKind.Sequential)] 
	public struct DsRECT
	{
		public int Left;			
		public int Top;		
		public int Right;		
		public int Bottom;	
	} ; 

	[Flags()] 
		internal enum CLSCTX
	{
		/// <summary>
		/// Values combine bit flags: 3 is 1|2, and All (23) is Server (21) plus 2.
		/// </summary>
		Inproc       = 3,
		Server       = 21,
		All          = 23
	};


} // namespace DShowNET
