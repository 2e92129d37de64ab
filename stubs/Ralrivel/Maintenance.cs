// Stand-in for the Ralrivel.Maintenance library (namespace Ralrivel.Maintenance). The game only
// imports the namespace (SpawnPoints.cs, Worm.cs) and calls nothing in it; this empty class is
// here so that the namespace exists.
namespace Ralrivel.Maintenance
{
	public static class MaintenanceInfo
	{
	}
}
