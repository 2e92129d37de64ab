// Stand-in for the UnbiasedTime plugin (cheat-proof device time): here the device clock plus an
// offset that a test or the host may set to move the game's clock.
using System;

public class UnbiasedTime
{
    static UnbiasedTime instance;

    /// <summary>Added to the device clock by Now(); a setting (default zero).</summary>
    public static TimeSpan Offset { get; set; } = TimeSpan.Zero;

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null) instance = new UnbiasedTime();
            return instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now + Offset;
    }
}
