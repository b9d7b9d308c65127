/*
 * Names a two-valued switch setting, with Off as 0 and On as 1.
 */
namespace App.Files
{
	public enum SwitchState {
		Off = 0,
		On = 1
	}
}
