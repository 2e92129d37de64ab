/*
 * On Start, applies this gear to the singleton player car: the speed and acceleration multipliers
 * replace the controller's values, while resistance and impact damage are added on top of the
 * current stats.
 */
using UnityEngine;

public class CarStatsModifierGear : Gear
{
    public int AdditiveResistance;
    public int AdditiveImpactDamage;
    public float MaxSpeedMultiplier = 1f;
    public float AccelMultiplier = 1f;

    protected void Start()
    {
        var car = CarScript.Instance;
        car.CarController.AccelMultiplier = AccelMultiplier;
        car.CarController.MaxSpeedMultiplier = MaxSpeedMultiplier;

        car.carResistance += AdditiveResistance;
        car.carBaseDamage += AdditiveImpactDamage;
    }
}
