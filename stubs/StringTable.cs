// Stand-in for the program's hidden string table: the real one decodes strings kept hidden
// in the build, which this source does not hold. Nothing is decoded here: every id gets a
// distinct placeholder made from the id alone, except the few whose use the callers' own
// comments fix (number formats and the directory separator).
using System.IO;

namespace Common
{
	internal static class StringTable
	{
		internal static string KX0HrYNeb(int id)
		{
			switch (id)
			{
				case 61468: return "D3";
				case 61476: return "D4";
				case 61484: return "D2";
				case 292: return Path.DirectorySeparatorChar.ToString();
				default: return "S" + id;
			}
		}
	}
}
