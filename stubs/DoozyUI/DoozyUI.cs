// Stand-in for the DoozyUI asset (namespace DoozyUI). The game only imports the namespace
// (GameManager.cs: `using DoozyUI;`) and calls nothing in it; this empty UIManager is here so
// that the namespace exists.
namespace DoozyUI
{
	public static class UIManager
	{
	}
}
