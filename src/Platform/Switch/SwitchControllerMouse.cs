/*
 * Declares a stick-driven cursor for full-key or handheld controllers, with a controller slot and
 * click buttons, but its overrides are inert: no controller is reported, the stick is left as
 * passed and no button is ever down.
 */
using UnityEngine;

namespace Platform.Switch {
	public class SwitchControllerMouse : StickMouse {

        /// The controller Id to listen to.
        public ControllerId controllerSlot = ControllerId.Handheld;


        const ControllerType ALLOWED_TYPE = ControllerType.FullKey | ControllerType.Handheld;

        /// Allowed buttons for use as mouse down
        [FlagField]
        public Button clickButton = Button.A | Button.B | Button.X | Button.Y;
        public Sprite playerSymbol;
        const Button DPAD_BUTTONS = Button.Left | Button.Up | Button.Right | Button.Down;

        protected override void Start() {
        }

        public override bool HasController() {
            return false;
        }


        /// <summary>
        /// Leaving the vector untouched means the caller keeps whatever value it passed in.
        /// </summary>
        protected override void GetStick(ref Vector2 stick) {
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
