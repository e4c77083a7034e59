/*
 * Lists item kinds in the same order as Buildings.BuildingType's pieces.
 */
namespace Survival
{
	public static class Items
	{
		public enum ItemType {Bonfire, Floor, Wall, Window, Door, Roof, PumpkinGarden};
	}
}
