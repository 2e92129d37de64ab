namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Which wheels CarController drives: the front pair (0, 1), the rear pair (2, 3) or all four.
    /// </summary>
    public enum CarDriveType
    {
        FrontWheelDrive,
        RearWheelDrive,
        FourWheelDrive
    }
}
