/*
 * Declares Excel's Workbooks collection as an embedded COM interface that creates new workbooks or
 * opens existing files. The results are Workbook objects whose Sheets and ActiveSheet lead on to
 * worksheet data. Optional object parameters are marshalled as VARIANTs, so a caller can leave
 * them out and Excel then uses its own default for each one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier]
	[DefaultMember("_Default")]
	[ComImport]
	[Guid("000208db-0000-0000-c000-000000000046")]
	public interface Workbooks : IEnumerable
	{
		/// <summary>
		/// Template is an optional VARIANT. LCIDConversion(1) inserts the locale ID as the second
		/// unmanaged argument, right after Template.
		/// </summary>
		[LCIDConversion(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(181)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		Workbook Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Template);

		/// <summary>
		/// Only Filename is required, and it is marshalled as a BSTR. The other fourteen arguments
		/// are optional VARIANTs. LCIDConversion(15) places the locale ID after all fifteen
		/// declared arguments. A path that cannot be opened surfaces as a COMException from the
		/// call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1923)]
		[LCIDConversion(15)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Workbook Open([In][MarshalAs(UnmanagedType.BStr)] string Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object UpdateLinks, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ReadOnly, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Format, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Password, [In][Optional][MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In][Optional][MarshalAs(UnmanagedType.Struct)] object IgnoreReadOnlyRecommended, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Origin, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Delimiter, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Editable, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Notify, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Converter, [In][Optional][MarshalAs(UnmanagedType.Struct)] object AddToMru, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Local, [In][Optional][MarshalAs(UnmanagedType.Struct)] object CorruptLoad);
	}
}
