/*
 * Exposes the Android rumble implementation under the Platform namespace unchanged.
 */
namespace Platform {
    public class RumbleController : Platform.Android.RumbleController {}
}
