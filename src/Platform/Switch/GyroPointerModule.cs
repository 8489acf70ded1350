/*
 * Declares a cursor input module with no cursor inputs that always reports itself unsupported.
 */
namespace Platform.Switch
{
	public class GyroPointerModule: CursorInputModule
	{
        /// <summary>
        /// Added to a controller id to form Joy-Con cursor ids; InputThresholdsSwitch treats
        /// pointer ids 20 to 29 as gyro pointers.
        /// </summary>
        public const int POINTER_ID_OFFSET = 20;


        public GyroPointerModule()
		{
		}

        protected override CursorInput[] GetInputModules() {
            return new CursorInput[] {
            };
        }


        public override bool IsModuleSupported() {
            return false;
        }
    }
}
