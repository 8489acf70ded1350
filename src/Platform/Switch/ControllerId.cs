namespace Platform.Switch {
    /// <summary>
    /// The controller slots: the console's own handheld controls, then one slot per player. Kept
    /// small, as JoyConMouse adds the value to GyroPointerModule.POINTER_ID_OFFSET for its pointer id.
    /// </summary>
    public enum ControllerId {
        Handheld,
        No1,
        No2,
        No3,
        No4,
        No5,
        No6,
        No7,
        No8
    }
}
