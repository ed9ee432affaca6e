// Stand-in declaration of the Excel interop types (not the real interop assembly): XlRgbColor.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlRgbColor")]
	public enum XlRgbColor
	{
		rgbRed = 255,
		rgbWhite = 16777215
	}
}
