/*
 * Declares a Joy-Con gyro cursor with its settings, calibration states and symbols, but every
 * input override is inert: it never reports a controller, never moves the cursor and never reports
 * a button. Its cursor id is the controller id plus the gyro pointer offset of 20.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Platform.Switch {
	public class JoyConMouse : CursorInput {

        public ControllerId controllerID;


        const ControllerType ALLOWED_TYPE = ControllerType.JoyLeft | ControllerType.JoyRight;
        const float STATIC_TOLERANCE = 5.0f;

		public PlatformThresholds thresholds;

        float angleScaleFactor;
        GyroCalibrationUI gyroCalibrationUI;

        [FlagField]
        public Button clickButton = Button.A;

        [FlagField]
        public Button resetButton = Button.Plus | Button.Minus;

        [FlagField]
        public Button activationButton = Button.Any;

        public Sprite playerSymbol;
        Sprite resetSymbol;

        public bool useControllerColor;

        /// <summary>
        /// If controllerID converts to 1, the id is 21, which InputThresholdsSwitch reads as a gyro
        /// pointer.
        /// </summary>
        public override int cursorId {
            get {
                return (int)controllerID + GyroPointerModule.POINTER_ID_OFFSET;
            }
        }


        //Debugging
        public Text debug;

        enum SensorState {
            None,
            WaitForButton,
            WaitForUI,
            WaitForCalibration,
            WaitForCenter,
            WaitForConfirm,
            Used
        }

        SensorState sensorState;

        protected override void Start() {
        }

        public override bool HasController() {
            return false;
        }

        protected override bool UpdateCursor() {
            return false;
        }

        public override bool GetMouseButtonDown(int id) {
            return false;
        }

        public override bool GetMouseButton(int id) {
            return false;
        }

        public override bool GetMouseButtonUp(int id) {
            return false;
        }
    }
}
