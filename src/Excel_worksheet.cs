/*
 * Declares the part of Excel's worksheet COM interface used to reach cell ranges: one by address,
 * the used area, and the whole grid. Each returns a Range proxy through COM.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[Guid("000208d8-0000-0000-c000-000000000046")]
	[TypeIdentifier]
	[ComImport]
	public interface _Worksheet
	{
		/// <summary>
		/// Cell1 alone selects one address such as "A1"; with Cell2 the range spans both corners,
		/// so "A1" and "C3" cover nine cells.
		/// </summary>
		[IndexerName("Range")]
		[DispId(197)]
		Range this[[In][MarshalAs(UnmanagedType.Struct)] object Cell1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Cell2]
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(197)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		/// <summary>
		/// Covers only the rectangle Excel counts as holding data or formatting, not the full
		/// sheet.
		/// </summary>
		[DispId(412)]
		Range UsedRange
		{
			[LCIDConversion(0)]
			[DispId(412)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(238)]
		Range Cells
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(238)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}
}
