/*
 * Makes the native keyboard checks the Platform-wide input, inheriting them unchanged.
 */
namespace Platform {
    public class PlatformInput : Platform.Native.PlatformInput {}
}
