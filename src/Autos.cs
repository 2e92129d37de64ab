/// <summary>
/// Indices into ItemManager's car arrays (and the "ActiveCar" pref) of the cars the code names.
/// The catalogue is scene data; Garbage is the car PlayForEverGear unlocks, so the scene's
/// catalogue must make car 1 Mysterious (locked until then). Car 0 is the starter car.
/// </summary>
public enum Autos
{
    Garbage = 1
}
