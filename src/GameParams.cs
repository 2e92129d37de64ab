/// <summary>
/// Tuning values shared by the gameplay scripts. Some are changed at run time: BundleManager sets
/// coinsEarnedForBarrel and EnemyCar sets acidPoolDamage.
/// </summary>
public static class GameParams
{
    /// <summary>
    /// Score the player must pass to earn each star: playerStars n rises to n + 1 once the score
    /// is above starGrades[n]. GameManager stops at 15 stars, so entries 0 to 14 are read; the
    /// values must rise.
    /// </summary>
    public static int[] starGrades = { 100, 250, 450, 700, 1000, 1350, 1750, 2200, 2700, 3250, 3850, 4500, 5200, 6000, 7000, 8000 };

    /// <summary>
    /// Seconds the car may stay nearly still next to a busting enemy before the run ends busted.
    /// </summary>
    public static float timeToBusted = 3f;

    /// <summary>
    /// Cash (and oil counted for unlocks) given by one barrel: 1, or 3 while bundle 0 is owned.
    /// </summary>
    public static int coinsEarnedForBarrel = 1;

    /// <summary>
    /// Scales collision damage on enemy cars: relative speed times mass in tonnes times this.
    /// </summary>
    public static float impactMultiplier = 1f;

    /// <summary>
    /// Damage an exploding barrel deals to an enemy car.
    /// </summary>
    public static int barrelDamage = 50;

    /// <summary>
    /// Damage per second inside an acid pool: 5 for a plain pool; a deadly pool sets it to three
    /// times the resistance of the car that entered.
    /// </summary>
    public static int acidPoolDamage = 5;

    /// <summary>
    /// Daily missions: they are renewed once this many seconds (a day) have passed.
    /// </summary>
    public static int secondsForMissionsRefresh = 24 * 60 * 60;
}
