using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Device facts the ad requests send.
/// </summary>
public static class SystemBridge
{
    /// <summary>
    /// The version number in the operating system's description: "iOS 12.4.1" gives "12.4.1",
    /// "Android OS 9 / API-28 (PPR1)" gives "9". Empty when the description has no number.
    /// </summary>
    public static string GetOSVersion()
    {
        var match = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)*");
        return match.Success ? match.Value : string.Empty;
    }
}
