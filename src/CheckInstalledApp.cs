using System.Runtime.InteropServices;

/// <summary>
/// A class with static methods to check if applications have been installed using the application's URL scheme.
/// </summary>
public static class CheckInstalledApp
{
    /// <summary>
    /// "__Internal" binds to native code linked into the app binary, as on iOS; other platforms
    /// provide no such symbol.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool CheckURLScheme(string url);

    /// <summary>
    /// check if an application has been installed on a device by applications url scheme.
    /// </summary>
    /// <param name="urlScheme">application's url scheme.</param>
    /// <returns>True if the application has been installed, else return false.</returns>
    public static bool Check(string urlScheme)
    {
        return CheckURLScheme(urlScheme);
    }
}
