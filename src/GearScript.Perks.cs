// The gear indices InGameScreen tests by name.
public partial class GearScript
{
    /// <summary>
    /// Indices into ItemManager's gear arrays (and the "ActiveGear" pref) of the gears with a
    /// special perk. The catalogue is scene data; these follow the starter gears 0 and 5 staying
    /// ordinary, so the scene's catalogue must place these gears at these indices.
    /// </summary>
    public enum Perks
    {
        PlayForEverGear = 1,
        SmokyGear = 2,
        NitroGear = 3,
        TimeFreezeGear = 4
    }
}
