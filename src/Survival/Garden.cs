/*
 * Marks a garden piece and the plant type it grows.
 */
using UnityEngine;

namespace Survival
{
	public class Garden : MonoBehaviour
	{
		public enum PlantType {Pumpkin};

		public PlantType Type { get; set; }
	}
}
