/*
 * Extends the general input thresholds with separate values for three pointer groups: touch, gyro
 * and stick. Initialize fills a table from pointer id to group, and Apply copies the three groups'
 * values and precomputes each group's squared drag threshold. Lookups by pointer id read both
 * tables, so both steps must have run first. The tables are static, so every instance shares them
 * and the last one to run wins.
 */
using UnityEngine;
using System;

namespace Platform.Switch {
[Serializable]
public class InputThresholdsSwitch : InputThresholds {

    /// <summary>
    /// Forty slots cover pointer ids 0 to 39; a larger or negative id throws on lookup.
    /// </summary>
    private static int[] pointerDevideMap = new int[40];
    private static Values[] devideValueMap = new Values[3];
    private static float[] dragThresholdSqr = new float[3];

    [Serializable]
    public struct GyroToScreenAngles {
        [SerializeField]
        private float tv;
        [SerializeField]
        private float tabletop;
        [SerializeField]
        private float sensitivityFactor;

        /// <summary>
        /// A width of 1280 is below 1500 and uses the tabletop angle, while 1920 uses the tv one;
        /// either is then scaled by sensitivityFactor.
        /// </summary>
        public float GetForWidth(int width) {
            return (width < 1500 ? tabletop : tv) * sensitivityFactor;
        }
    }

    public GyroToScreenAngles gyroToScreenAngles;

    [SerializeField]
    private Values gyro = Values.def;

    [SerializeField]
    private Values stick = Values.def;

    internal override void Initialize() {
        base.Initialize();

        // Ids 0 to 19 map to group 0 (touch), 20 to 29 to group 1 (gyro) and 30 to 39 to group 2
        // (stick); id 23, for example, gives 1.
        for (int i = 0; i < pointerDevideMap.Length; i++) {
            if (i >= GyroPointerModule.POINTER_ID_OFFSET + 10) {
                pointerDevideMap[i] = 2;
            }
            else if (i >= GyroPointerModule.POINTER_ID_OFFSET) {
                pointerDevideMap[i] = 1;
            }
            else {
                pointerDevideMap[i] = 0;
            }
        }
    }

    public override void Apply() {
        base.Apply();

        // The slot order must match the group numbers written by Initialize, or pointers would
        // read another group's values.
        devideValueMap[0] = touch;
        devideValueMap[1] = gyro;
        devideValueMap[2] = stick;

        for (int i = 0; i < devideValueMap.Length; i++) {
            // The factor scales a distance, so it is applied twice to the squared threshold: a
            // factor of 2 makes it four times larger.
            dragThresholdSqr[i] = pixelDragThresholdSqr * devideValueMap[i].dragFactor * devideValueMap[i].dragFactor;
        }
    }

    public override float GetDragThresholdSqr(int pointerId) {
        return dragThresholdSqr[pointerDevideMap[pointerId]];
    }

    public override Values this[int pointerId] {
        get {
            return devideValueMap[pointerDevideMap[pointerId]];
        }
    }
}
}
