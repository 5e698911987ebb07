/*
 * Holds one on/off flag per control action: turning, speed, braking and firing.
 */
namespace BrasaNia
{
	public class CommandState
	{
		public bool RotateLeft, RotateRight, IncreaseSpeed, DecreaseSpeed, Brake, FireGun;
	}
}
