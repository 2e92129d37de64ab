// Stand-in for the ArabicSupport asset (ArabicFixer, which reshapes Arabic text for Unity's
// left-to-right text rendering). The game only imports the namespace (AlignFix.cs) and calls
// nothing in it. Plain: Fix returns the text as it is given, unshaped.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix (string str)
		{
			return str;
		}
	}
}
