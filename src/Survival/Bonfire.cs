using UnityEngine;

namespace Survival
{
	public class Bonfire : MonoBehaviour
	{
		public float lifeTime;								// Seconds a bonfire burns, set in the prefab
		[HideInInspector]
		public float timer;

		void Update()
		{
			timer -= Time.deltaTime;
			if (timer <= 0f)
			{
				Building.Instance.DestroyBuilding(gameObject);
			}
		}
	}
}
