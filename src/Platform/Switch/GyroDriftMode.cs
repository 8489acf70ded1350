namespace Platform.Switch {
    /// <summary>
    /// How strongly the gyro's drift is corrected.
    /// </summary>
    public enum GyroDriftMode {
        Standard
    }
}
