namespace Platform.Switch {
    /// <summary>
    /// How many attached Joy-Cons it takes to use the handheld controls.
    /// </summary>
    public enum HandheldMode {
    }
}
