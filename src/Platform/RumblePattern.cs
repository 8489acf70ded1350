namespace Platform {
    /// <summary>
    /// The haptic effects the game asks the RumbleControllers for; each platform maps them to what
    /// its device can do.
    /// </summary>
    public enum RumblePattern {
        Soft,
        Medium,
        Strong,
        Succeed,
        Warn,
        Fail,
        TruckHorn,
        CitroenHorn,
        Thunder,
        TargetMarker,
        Waterfall
    }
}
