/*
 * Declares Excel's Sheets collection as an embedded COM interface: enumerable, with a default
 * indexer that fetches one sheet.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier]
	[ComImport]
	[Guid("000208d7-0000-0000-c000-000000000046")]
	public interface Sheets : IEnumerable
	{
		/// <summary>
		/// DispId 0 makes this the collection's default member; it returns an untyped IDispatch
		/// object, so callers must cast it to a sheet interface.
		/// </summary>
		[IndexerName("_Default")]
		[DispId(0)]
		object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
