namespace Platform.Switch {
    /// <summary>
    /// How a single Joy-Con is held.
    /// </summary>
    public enum JoyHoldType {
    }
}
