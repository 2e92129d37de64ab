// Stand-in for PreviewLabs' PlayerPrefs asset (namespace PreviewLabs). The game only imports the
// namespace (EnemyManager.cs, EnemyRandomSpawner.cs) and calls nothing in it; it uses
// UnityEngine.PlayerPrefs. This empty class is here so that the namespace exists (it must stay
// empty of members the game could pick up by mistake).
namespace PreviewLabs
{
	public static class PlayerPrefs
	{
	}
}
