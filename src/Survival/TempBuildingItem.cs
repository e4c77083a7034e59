using UnityEngine;

namespace Survival
{
	/// <summary>
	/// The placement preview; Building tints its renderers green or red.
	/// </summary>
	public class TempBuildingItem : MonoBehaviour
	{
		public Renderer[] renderers;						// Set in the prefab
	}
}
