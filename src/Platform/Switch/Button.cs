namespace Platform.Switch {
    /// <summary>
    /// Controller buttons, as flags so a field can pick several; Any is all of them.
    /// </summary>
    [System.Flags]
    public enum Button {
        A       = (1<<0),
        B       = (1<<1),
        X       = (1<<2),
        Y       = (1<<3),
        Plus    = (1<<4),
        Minus   = (1<<5),
        Left    = (1<<6),
        Up      = (1<<7),
        Right   = (1<<8),
        Down    = (1<<9),
        Any     = A | B | X | Y | Plus | Minus | Left | Up | Right | Down,
    }
}
