namespace Platform.Switch {
    /// <summary>
    /// The kinds of controller, as flags so a field can allow several.
    /// </summary>
    [System.Flags]
    public enum ControllerType {
        FullKey     = (1<<0),
        Handheld    = (1<<1),
        JoyLeft     = (1<<2),
        JoyRight    = (1<<3),
    }
}
