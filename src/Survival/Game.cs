/*
 * Holds the game's mode, Game or Building, and the building OK and Cancel buttons; Awake publishes
 * the instance through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survival
{
	public class Game : MonoBehaviour
	{
		public enum GameState {Game, Building};

		public static Game Instance;
		public GameState state;
		public Button buildingOKButton;						// Set in the scene
		public Button buildingCancelButton;

		void Awake()
		{
			Instance = this;
		}

		public void OnStopBuildingButton()
		{
			state = GameState.Game;
		}
	}
}
