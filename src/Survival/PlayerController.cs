using UnityEngine;

namespace Survival
{
	public class PlayerController : MonoBehaviour
	{
		public static PlayerController Instance;
		public Inventory inventory = new Inventory();

		private bool treesChecked = false;
		private Vector2 treesChunk;							// Small-chunk index that TreesController.Check last returned

		void Awake()
		{
			Instance = this;
		}

		void Update()
		{
			// Trees are rebuilt around the player on the first frame and whenever the player
			// walks into another 256-unit chunk, reckoned as TreesController does.
			int x = Mathf.Clamp(Mathf.FloorToInt(-transform.position.x / 256f), 0, 13);
			int z = Mathf.Clamp(Mathf.FloorToInt(-transform.position.z / 256f), 0, 15);
			if (!treesChecked || x != treesChunk.x || z != treesChunk.y)
			{
				treesChunk = TreesController.Instance.Check(transform.position);
				treesChecked = true;
			}
		}
	}
}
