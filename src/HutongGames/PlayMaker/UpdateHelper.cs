/*
 * Provides SetDirty, which takes an Fsm and does nothing.
 */
namespace HutongGames.PlayMaker
{
	public class UpdateHelper
	{
		public static void SetDirty(Fsm fsm)
		{
		}
	}
}
