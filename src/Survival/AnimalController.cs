/*
 * Keeps a changing number of animals of five kinds alive around fixed spawn points, following how
 * far the level's day has run. Start collects each kind's points, prefab and timing curve into an
 * AnimalData and starts one coroutine per kind. Each coroutine visits one point slot per frame in
 * a loop. It spawns, shows or hides the animal in that slot to move the live count toward the
 * curve's target, but only where the player is far away or facing the other way. Dead animals are
 * destroyed and their slots freed once the target is back at its lowest value so far.
 */
using UnityEngine; 
using System.Collections;

namespace Survival
{
    public class AnimalController : MonoBehaviour {
		public enum AnimalType {Goat, Boar, Bear, Wolf, Raptor};
		
		public Level levelScript;

		public GameObject goatPrefab;
		public GameObject boarPrefab;
		public GameObject bearPrefab;
		public GameObject wolfPrefab;
		public GameObject raptorPrefab;

		/// <summary>
		/// Each curve is read at the fraction of the day passed, and its value times the point
		/// count is the most animals of that kind allowed at once.
		/// </summary>
		public AnimationCurve goatsTiming;
		public AnimationCurve boarsTiming;
		public AnimationCurve bearsTiming;
		public AnimationCurve wolfsTiming;
		public AnimationCurve raptorsTiming;
		
		public Transform goatsPointsParent;
		public Transform boarsPointsParent;
		public Transform bearsPointsParent;
		public Transform wolfsPointsParent;	
		public Transform raptorsPointsParent;
		
		private Transform[] goatsPoints;
		private Transform[] boarsPoints;
		private Transform[] bearsPoints;
		private Transform[] wolfsPoints;
		private Transform[] raptorsPoints;
		
		private Animal[] goats;
		private Animal[] boars;
		private Animal[] bears;
		private Animal[] wolfs;		
		private Animal[] raptors;		
		
		private int goatsCount;
		private int boarsCount;
		private int bearsCount;
		private int wolfsCount;
		private int raptorsCount;
		
		private int minGoatsCount;
		private int minBoarsCount;
		private int minBearsCount;
		private int minWolfsCount;		
		private int minRaptorsCount;		
		
		private AnimalData goatsData;
		private AnimalData boarsData;
		private AnimalData bearsData;
		private AnimalData wolfsData;		
		private AnimalData raptorsData;
		
		private bool isEnd;					
		
		/// <summary>
		/// Changes happen only at slots farther than this from the player, or behind the player, so
		/// the player doesn't see them.
		/// </summary>
		public float minPlayerDistance = 60;

		void Start () {
			isEnd = false;
			
			goatsCount = 0;
			boarsCount = 0;
			bearsCount = 0;
			wolfsCount = 0;
			raptorsCount = 0;
			
			// GetComponentsInChildren also returns the parent's own Transform first, so the parent
			// is a spawn point too and each array holds at least one entry.
			goatsPoints = goatsPointsParent.GetComponentsInChildren<Transform>();
			boarsPoints = boarsPointsParent.GetComponentsInChildren<Transform>();
			bearsPoints = bearsPointsParent.GetComponentsInChildren<Transform>();
			wolfsPoints = wolfsPointsParent.GetComponentsInChildren<Transform>();
			raptorsPoints = raptorsPointsParent.GetComponentsInChildren<Transform>();
			
			// The minimum starts at the point count and only goes down, as the curve falls.
			minGoatsCount = goatsPoints.Length;
			minBoarsCount = boarsPoints.Length;
			minBearsCount = bearsPoints.Length;
			minWolfsCount = wolfsPoints.Length;
			minRaptorsCount = raptorsPoints.Length;
			
			// One instance slot per point, so an index names both a point and the animal made for
			// it.
			goats = new Animal[goatsPoints.Length];
			boars = new Animal[boarsPoints.Length];
			bears = new Animal[bearsPoints.Length];
			wolfs = new Animal[wolfsPoints.Length];
			raptors = new Animal[raptorsPoints.Length];

			// AnimalData is a class, so the coroutine's changes to its count and minimum stay
			// between frames; the counts are copied in as values.
			goatsData = new AnimalData();
			goatsData.type = AnimalType.Goat;
			goatsData.animalPrefab = goatPrefab;
			goatsData.animalTiming = goatsTiming;
			goatsData.animalPoints = goatsPoints;
			goatsData.animalInstances = goats;					
			goatsData.animalCount = goatsCount;
			goatsData.minAnimalCount = minGoatsCount;
			
			boarsData = new AnimalData();
			boarsData.type = AnimalType.Boar;
			boarsData.animalPrefab = boarPrefab;
			boarsData.animalTiming = boarsTiming;
			boarsData.animalPoints = boarsPoints;
			boarsData.animalInstances = boars;					
			boarsData.animalCount = boarsCount;
			boarsData.minAnimalCount = minBoarsCount;			
			
			bearsData = new AnimalData();
			bearsData.type = AnimalType.Bear;
			bearsData.animalPrefab = bearPrefab;
			bearsData.animalTiming = bearsTiming;
			bearsData.animalPoints = bearsPoints;
			bearsData.animalInstances = bears;			
			bearsData.animalCount = bearsCount;
			bearsData.minAnimalCount = minBearsCount;

			wolfsData = new AnimalData();
			wolfsData.type = AnimalType.Wolf;
			wolfsData.animalPrefab = wolfPrefab;
			wolfsData.animalTiming = wolfsTiming;
			wolfsData.animalPoints = wolfsPoints;
			wolfsData.animalInstances = wolfs;			
			wolfsData.animalCount = wolfsCount;
			wolfsData.minAnimalCount = minWolfsCount;

			raptorsData = new AnimalData();
			raptorsData.type = AnimalType.Raptor;
			raptorsData.animalPrefab = raptorPrefab;
			raptorsData.animalTiming = raptorsTiming;
			raptorsData.animalPoints = raptorsPoints;
			raptorsData.animalInstances = raptors;			
			raptorsData.animalCount = raptorsCount;
			raptorsData.minAnimalCount = minRaptorsCount;			
			
			StartCoroutine(RunAnimals(goatsData));
			StartCoroutine(RunAnimals(boarsData));
			StartCoroutine(RunAnimals(bearsData));
			StartCoroutine(RunAnimals(wolfsData));
			StartCoroutine(RunAnimals(raptorsData));
		}
		
		void Update () {
		}
		
		public IEnumerator RunAnimals(AnimalData data)
		{
			int index = 0;
			
			while (!isEnd)
			{
				if (Game.Instance.state == Game.GameState.Game)
				{
					// Fraction of the day, used as the curve's input.
					float time = levelScript.dayTimer / levelScript.dayLength;
					
					// Example: curve value 0.5 with 10 points gives 5. RoundToInt rounds halves to
					// even, so 0.25 × 10 = 2.5 gives 2.
					int currentMaxCount = Mathf.RoundToInt(data.animalTiming.Evaluate(time) * data.animalPoints.Length);
					
					if (currentMaxCount < data.minAnimalCount)
					{
						data.minAnimalCount = currentMaxCount;
					}
					
					// Distance is measured from the animal if the slot has one, else from its
					// spawn point.
					Vector3 pos = data.animalInstances[index] != null ? data.animalInstances[index].transform.position : data.animalPoints[index].position;
					float dist = Vector3.Distance(PlayerController.Instance.transform.position, pos);
					
					// The second test uses the spawn point: its offset from the player projected
					// on the player's unit forward is below -0.2, so the point is more than 0.2
					// units behind the player.
					if (dist > minPlayerDistance || Vector3.Dot(data.animalPoints[index].position - PlayerController.Instance.transform.position, PlayerController.Instance.transform.forward) < -0.2f)
					{
						if (data.animalCount < currentMaxCount)
						{
							if (data.animalInstances[index] == null)
							{
								data.animalInstances[index] = CreateAnAnimal(data, data.animalPoints[index].position);
								data.animalCount++;
							}
							else if (!data.animalInstances[index].gameObject.activeSelf && !data.animalInstances[index].IsDead)
							{
								data.animalInstances[index].gameObject.SetActive(true);
								data.animalCount++;
							}
						}
						else if (data.animalCount > currentMaxCount)
						{
							// Only a shown animal is hidden and counted off; one already hidden stays
							// out of the count.
							if (data.animalInstances[index] != null && data.animalInstances[index].gameObject.activeSelf && !data.animalInstances[index].IsDead)
							{
								data.animalInstances[index].gameObject.SetActive(false);
								data.animalCount--;
							}
						}
					}
					
					// Cleanup waits for the target to equal the lowest target seen so far.
					if (dist > minPlayerDistance && currentMaxCount == data.minAnimalCount)
					{
						if (data.animalInstances[index] != null && data.animalInstances[index].IsDead)
						{
							// A dead animal that is still shown is still in the count, so it is
							// removed from the count before being destroyed.
							if (data.animalInstances[index].gameObject.activeSelf)
							{
								data.animalCount--;
							}
							
							Destroy(data.animalInstances[index].gameObject);
							// Clearing the slot lets a later pass spawn a fresh animal there.
							data.animalInstances[index] = null;
						}
					}
				}
				
				// The slot index moves on every frame, even while the game isn't in play, and
				// wraps back to 0.
				index++;
				
				if (index >= data.animalInstances.Length)
				{
					index = 0;
				}				
				
				// Waits one frame, so each kind handles one slot per frame.
				yield return 0;
			}
		}
		
		public Animal CreateAnAnimal(AnimalData data, Vector3 pos)
		{
			// Spawns with no rotation at the given point and returns the prefab copy's Animal
			// component.
			GameObject goObject = Instantiate(data.animalPrefab, pos, Quaternion.identity);
			Animal goAnimal = goObject.GetComponent<Animal>();
			
			return goAnimal;
		}		
	}

	/// <summary>
	/// Per-kind settings and live state shared between Start and that kind's coroutine; the
	/// instance array is the same array as the controller's field.
	/// </summary>
	public class AnimalData
	{
		public AnimalController.AnimalType type;
		public GameObject animalPrefab;
		public AnimationCurve animalTiming;
		public Transform[] animalPoints;
		public Animal[] animalInstances;
		public int animalCount;
		public int minAnimalCount;
	}
}
