/*
 * Holds a health pool that each hit subtracts from; the animal counts as dead once health reaches
 * 0 or less.
 */
using UnityEngine;

namespace Survival
{
	public class Animal : MonoBehaviour, HitableObject
	{
		public float health;								// Set in the prefab

		public bool IsDead
		{
			get { return health <= 0f; }
		}

		public void GetHit(float damage)
		{
			health -= damage;
		}
	}
}
