namespace Platform.Switch {
    /// <summary>
    /// The controller slots: the console's own handheld controls, then player one. Kept small, as
    /// JoyConMouse adds the value to GyroPointerModule.POINTER_ID_OFFSET for its pointer id.
    /// </summary>
    public enum ControllerId {
        Handheld,
        No1
    }
}
