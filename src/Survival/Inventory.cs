using System.Collections.Generic;

namespace Survival
{
	/// <summary>
	/// Counts of the stackable items; an item never set counts 0.
	/// </summary>
	public class Inventory
	{
		private Dictionary<Items.ItemType, int> pluralItems = new Dictionary<Items.ItemType, int>();

		public int GetPluralItemCount(Items.ItemType type)
		{
			int count;
			return pluralItems.TryGetValue(type, out count) ? count : 0;
		}

		public void SetPluralItemCount(Items.ItemType type, int count)
		{
			pluralItems[type] = count;
		}
	}
}
