using UnityEngine;

public class DebugPropertyFloat : DebugProperty<float> {
    /// <summary>
    /// A missing property reads as 0, the default float.
    /// </summary>
    protected override float propertyValue { get { return property == null ? DefaultValue : property.Value; } }
    public PropertyFloat property;
    [SerializeField]
    private Vector2 range;
    [Button("ResetRange")]
    public ButtonCallback resetRange;

    private bool setRange = false;
    protected override float Value
    {
        set
        {
            base.Value = value;
            // The first update sets the range to the current value; later updates only widen it.
            // For example, values 3, 1 and 5 give (3,3), then (1,3), then (1,5).
            if (setRange)
            {
                range[0] = System.Math.Min(range[0], value);
                range[1] = System.Math.Max(range[1], value);
            }
            else
            {
                ResetRange();
            }
        }
    }

    public void ResetRange()
    {
        // Collapses the range onto the latest value and turns on widening from then on.
        range[0] = value;
        range[1] = value;
        setRange = true;
    }
}
