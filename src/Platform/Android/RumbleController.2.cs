namespace Platform.Android {
    /// <summary>
    /// Inherits the no-op native rumble unchanged.
    /// </summary>
    public class RumbleController : Native.RumbleController {}
}
