// Stand-in declaration of the Excel interop types (not the real interop assembly): Worksheet.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[Guid("000208d8-0000-0000-c000-000000000046")]
	[TypeIdentifier]
	public interface Worksheet : _Worksheet
	{
	}
}
