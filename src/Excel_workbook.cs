/*
 * Declares Excel's workbook COM interface with three members: closing the workbook and reading its
 * sheet collection and its active sheet. None has a managed body; the runtime forwards each call
 * through COM using the listed dispatch ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[Guid("000208da-0000-0000-c000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface _Workbook
	{
		/// <summary>
		/// LCIDConversion(3) makes the runtime append the locale ID as the fourth unmanaged
		/// argument, after the three optional variants.
		/// </summary>
		[DispId(277)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[LCIDConversion(3)]
		void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);

		[DispId(485)]
		Sheets Sheets
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(485)]
			get;
		}

		/// <summary>
		/// Returned as plain IDispatch, so it may be a worksheet or another sheet kind and must be
		/// cast before use.
		/// </summary>
		[DispId(307)]
		object ActiveSheet
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(307)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
