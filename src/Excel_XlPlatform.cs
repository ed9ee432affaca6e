/*
 * Declares Excel's platform codes as enum values for COM calls, with Windows as 2.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlPlatform")]
	public enum XlPlatform
	{
		xlMacintosh = 1,
		xlMSDOS = 3,
		xlWindows = 2
	}
}
