// Stand-in declaration of the Excel interop types (not the real interop assembly): the indexed
// properties Range and Resize, which C# takes only from a compiled interop assembly, in both spellings.
using System;

namespace Microsoft.Office.Interop.Excel
{
	public static class IndexedProperties
	{
		public static Range get_Range(this _Worksheet sheet, object Cell1, object Cell2)
		{
			return sheet[Cell1, Cell2];
		}

		extension(_Worksheet sheet)
		{
			public RangeIndexer Range
			{
				get { return new RangeIndexer(sheet.get_Range); }
			}
		}

		extension(Range range)
		{
			public RangeIndexer Resize
			{
				get { return new RangeIndexer(range.get_Resize); }
			}
		}
	}

	public struct RangeIndexer
	{
		private Func<object, object, Range> get;

		public RangeIndexer(Func<object, object, Range> get)
		{
			this.get = get;
		}

		public Range this[object index1, object index2]
		{
			get { return get(index1, index2); }
		}
	}
}
