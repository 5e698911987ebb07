/*
 * Holds one adjustable game setting, a friendly damage multiplier float.
 */
namespace BrasaNia
{
	public class Options
	{
		public float FriendlyDamageMultiplier;
	}
}
