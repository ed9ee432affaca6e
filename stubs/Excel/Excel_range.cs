// Stand-in declaration of the Excel interop types (not the real interop assembly): Range.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Declares only the indexer, Columns, Rows, Count, Value2, the Value setter, get_Resize and
	/// set_Value of Excel's Range COM interface, which has many more members.
	/// </summary>
	[ComImport]
	[Guid("00020846-0000-0000-c000-000000000046")]
	[TypeIdentifier]
	public interface Range
	{
		[IndexerName("_Default")]
		[DispId(0)]
		dynamic this[[In][Optional][MarshalAs(UnmanagedType.Struct)] object RowIndex, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(241)]
		Range Columns
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(241)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(258)]
		Range Rows
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(258)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(118)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(118)]
			get;
		}

		[DispId(1388)]
		dynamic Value2
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(1388)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(6)]
		object Value
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(6)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(256)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Range get_Resize([In][Optional][MarshalAs(UnmanagedType.Struct)] object RowSize, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ColumnSize);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void set_Value([In][Optional][MarshalAs(UnmanagedType.Struct)] object RangeValueDataType, [In][MarshalAs(UnmanagedType.Struct)] object value);
	}
}
