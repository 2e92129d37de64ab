namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Unit of CarController.m_Topspeed: miles or kilometres per hour.
    /// </summary>
    public enum Rebirth_SpeedType
    {
        MPH,
        KPH
    }
}
