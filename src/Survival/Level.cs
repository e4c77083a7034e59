using UnityEngine;

namespace Survival
{
	public class Level : MonoBehaviour
	{
		public float dayLength;								// Seconds in a day, set in the scene
		[HideInInspector]
		public float dayTimer;

		void Update()
		{
			dayTimer += Time.deltaTime;
			if (dayTimer >= dayLength)
			{
				dayTimer = 0f;
			}
		}
	}
}
