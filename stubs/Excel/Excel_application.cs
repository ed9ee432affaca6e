// Stand-in declaration of the Excel interop types (not the real interop assembly): Application.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Declares three members; Excel's real Application has many more.
	/// </summary>
	[ComImport]
	[Guid("000208d5-0000-0000-c000-000000000046")]
	[TypeIdentifier]
	[CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		[DispId(572)]
		Workbooks Workbooks
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(572)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(308)]
		Workbook ActiveWorkbook
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(308)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(302)]
		void Quit();
	}

	// Excel's COM class; creating it starts Excel (fails where Excel is not installed)
	[ComImport]
	[Guid("00024500-0000-0000-c000-000000000046")]
	public class ApplicationClass
	{
	}
}
