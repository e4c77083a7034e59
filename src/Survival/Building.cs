/*
 * Runs the build-placement mode: while the game is in the Building state, each frame casts a ray
 * from the first touch onto terrain or building colliders and moves a highlighted preview of the
 * chosen piece there. A per-type placement method snaps the preview to a neighbouring floor, wall,
 * roof or garden bed, or fits it to the ground, and returns whether the piece may stand there.
 * ResetButtonAndItem turns that result into a visible OK button and a green or red tint. OK spawns
 * the real piece at the preview's pose, records it in the matching list, takes one matching item
 * from the player's inventory and calls Game.Instance.OnStopBuildingButton; Cancel only drops the
 * preview. DestroyBuilding removes pieces by tag, and removing a floor also removes whatever
 * stands on it.
 */
using UnityEngine;
using System.Collections.Generic;

using Survival;



namespace Survival
{
	public class Building : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the last Building to wake is the one other code reaches through this
		/// field.
		/// </summary>
		public static Building Instance;
		public Buildings.BuildingType buildingType; 		// ID типа строения из списка
		public Camera cam;
		public int terrainLayer;							// ID слоя, который определяется, как грунт
		public int buildingsLayer;							// ID слоя, который определяется, как строение		
		/// <summary>
		/// Built in Start from the two layer IDs; the pointer ray and the ground-test rays use it
		/// so they only hit terrain or buildings.
		/// </summary>
		private int layerMask; 								// Маска для фильтра действий курсора
		
		[HideInInspector]
		public List<Transform> floors; 						// Перечень всех полов
		[HideInInspector]
		public List<Transform> walls; 						// Перечень всех стен
		[HideInInspector]
		public List<Transform> windows; 					// Перечень всех окон
		[HideInInspector]
		public List<Transform> doors; 						// Перечень всех дверей
		[HideInInspector]
		public List<Transform> roofs;
		[HideInInspector]
		public List<Transform> bonfires;
		[HideInInspector]
		public List<Garden> gardens;

		/// <summary>
		/// Created on the first valid pointer hit by a placement method and destroyed by Cancel or
		/// OK; null means no preview exists yet.
		/// </summary>
		private TempBuildingItem item; 						// Заготовка для строения (объек на сцене, который можно смести на любое место)
		/// <summary>
		/// Helper transform used only to work out the bonfire preview's rotation through LookAt.
		/// </summary>
		private Transform temp;								// Временный объект
		/// <summary>
		/// Result of the latest placement check; OK only spawns when it is true, and
		/// ResetButtonAndItem reads it for the tint.
		/// </summary>
		private bool isOK = false; 							// Признак, что на данной позиции, можно установить строение
		

		/// <summary>
		/// Creates the piece lists here so they exist before Start, Update or other components use
		/// them.
		/// </summary>
		void Awake ()
		{
			Instance = this;
			
			floors = new List<Transform>();
			walls = new List<Transform>();
			windows = new List<Transform>();
			doors = new List<Transform>();
			roofs = new List<Transform>();
			bonfires = new List<Transform>();		
		}
		
		
		void Start()
		{
			// Example: terrainLayer 8 and buildingsLayer 9 give (1 << 8) | (1 << 9) = 256 + 512 =
			// 768.
			layerMask = (1 << terrainLayer) | (1 << buildingsLayer);
			temp = new GameObject("___temp_building").transform;

			// Both handlers are registered once; OK does nothing while isOK is false.
			Game.Instance.buildingCancelButton.onClick.AddListener(Cancel);
			Game.Instance.buildingOKButton.onClick.AddListener(OK);
		}
		
		
		void Update()
		{
			// Outside the Building state nothing is updated, so the preview and button stay as
			// they were.
			if (Game.Instance.state == Game.GameState.Building)
			{	
				bool pointerHit = false;
				RaycastHit hit = new RaycastHit();

				// Only the first touch counts; with no touch, pointerHit stays false and the
				// preview keeps its last pose and tint.
				if (Input.touchCount > 0)
				{
					Touch touch = Input.GetTouch(0);
					bool ok = true;
					
					// Touches inside the top-right or bottom-right corner squares, each a quarter
					// of the screen height on a side, are ignored so pressing buttons there does
					// not move the preview. Example on 1920x1080: x > 1920 - 270 = 1650 with y >
					// 810, or with y < 270, is ignored.
					if (ok)
						ok = (touch.position.x > Screen.width - (Screen.height*0.25f) && touch.position.y > Screen.height * 0.75f) ? false : true; //left button
					if (ok)
						ok = (touch.position.x > Screen.width - (Screen.height*0.25f) && touch.position.y < Screen.height * 0.25f) ? false : true; //right button
					
					
					if (ok)
					{			
						Ray ray = Camera.main.ScreenPointToRay(touch.position);

						// The ray reaches at most 10 units and only layers in layerMask.
						pointerHit = Physics.Raycast(ray, out hit, 10f, layerMask);
					}
				}
				
				// Each case stores its result in isOK before calling ResetButtonAndItem, because
				// the tint reads the field rather than the parameter.
				if (pointerHit)
				{
					switch(buildingType)
					{
					case Buildings.BuildingType.Bonfire:
						isOK = BuildingBonfire(hit);
						ResetButtonAndItem(isOK);
						break;
					case Buildings.BuildingType.Floor:
						isOK = BuildingFloor(hit);
						ResetButtonAndItem(isOK);
						break;
					case Buildings.BuildingType.Wall:
						isOK = BuildingWall(hit);
						ResetButtonAndItem(isOK);
						break;
					// Windows and doors follow the wall rules; only the preview and the spawned
					// prefab differ.
					case Buildings.BuildingType.Window:
						isOK = BuildingWall(hit);
						ResetButtonAndItem(isOK);
						break;
					case Buildings.BuildingType.Door:
						isOK = BuildingWall(hit);
						ResetButtonAndItem(isOK);
						break;
					case Buildings.BuildingType.Roof:
						isOK = BuildingRoof(hit);
						ResetButtonAndItem(isOK);
						break;
					case Buildings.BuildingType.Pumpkin:
						isOK = BuildingGarden(hit);
						ResetButtonAndItem(isOK);
						break;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Needs item to be non-null; every placement method creates the preview before it can
		/// return. Red and green of the tint are swapped by isOK while blue and alpha are kept.
		/// </summary>
		private void ResetButtonAndItem(bool ok)
		{
			Game.Instance.buildingOKButton.gameObject.SetActive(ok);	
			
			foreach(Renderer renderer in item.renderers)
			{
				foreach (Material material in renderer.materials)
				{
					Color color = material.GetColor("_TintColor");
					color.r = isOK ? 0f : 1f;
					color.g = isOK ? 1f : 0f;
					material.SetColor("_TintColor", color);
				}	
			}
		}


		/// <summary>
		/// Loads the highlighted prefab for the type from Resources, with Pumpkin mapping to the
		/// Garden prefab. The prefab must carry a TempBuildingItem, whose component is returned.
		/// </summary>
		private TempBuildingItem CreateTempBuilding(Buildings.BuildingType type)
		{
			GameObject res = null;
			switch(type)
			{
			case Buildings.BuildingType.Bonfire:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Bonfire"));
				break;
			case Buildings.BuildingType.Floor:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Floor"));
				break;
			case Buildings.BuildingType.Wall:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Wall"));
				break;
			case Buildings.BuildingType.Window:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Window"));
				break;
			case Buildings.BuildingType.Door:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Door"));
				break;
			case Buildings.BuildingType.Roof:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Roof"));
				break;
			case Buildings.BuildingType.Pumpkin:
				res = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Garden"));
				break;
			}
			TempBuildingItem _item = res.GetComponent<TempBuildingItem>();
			res.name = _item.name;
			
			return _item;
		}
		
		
		/// <summary>
		/// Hiding the OK button means OK cannot be pressed while no preview exists.
		/// </summary>
		public void Cancel()
		{			
			if (item != null)
			{
				Destroy(item.gameObject);
				item = null;
			}
			Game.Instance.buildingOKButton.gameObject.SetActive(false);
		}
		
		
		/// <summary>
		/// Spawns the real prefab at the preview's position and rotation, so it relies on item
		/// still existing whenever isOK is true.
		/// </summary>
		public void OK()
		{
			if (isOK)
			{
				GameObject currentbuilding = null;
				// Bonfire is only an initial value; each case sets the item type to take from the
				// inventory.
				Items.ItemType itemtype = Items.ItemType.Bonfire;
				switch(buildingType)
				{
				case Buildings.BuildingType.Bonfire:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Bonfire"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Bonfire;
					Bonfire bonfire = currentbuilding.GetComponent<Bonfire>();
					// The timer starts at its full lifeTime.
					bonfire.timer = bonfire.lifeTime;
					bonfires.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Floor:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Floor"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Floor;
					floors.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Wall:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Wall"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Wall;
					walls.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Window:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Window"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Window;
					windows.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Door:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Door"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Door;
					doors.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Roof:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Roof"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.Roof;
					roofs.Add(currentbuilding.transform);
					break;
				case Buildings.BuildingType.Pumpkin:
					currentbuilding = Instantiate(Resources.Load<GameObject>("Buildings/Garden"), item.transform.position, item.transform.rotation);
					itemtype = Items.ItemType.PumpkinGarden;
					// The Garden component is added at runtime, then registered and set to
					// Pumpkin.
					Garden garden = currentbuilding.AddComponent<Garden>();
					gardens.Add(garden);
					garden.Type = Garden.PlantType.Pumpkin;
					break;
				}

				// The preview is destroyed and cleared, so the next build starts with a fresh one.
				Game.Instance.buildingOKButton.gameObject.SetActive(false);
				Destroy(item.gameObject);
				item = null;
				
				Game.Instance.OnStopBuildingButton();
				// Takes one of the matching item type out of the inventory by writing back its
				// count minus one.
				PlayerController.Instance.inventory.SetPluralItemCount(itemtype, PlayerController.Instance.inventory.GetPluralItemCount(itemtype) - 1);	
			}
		}
		
		
		/// <summary>
		/// Allowed when the surface is less than 45 degrees from level and the hit is either
		/// terrain with no building collider within 1 unit, or a Floor-tagged building. Example: a
		/// 30-degree slope of bare ground passes, and a 50-degree slope fails.
		/// </summary>
		private bool BuildingBonfire(RaycastHit hit)
		{
			bool res = false;
			float angle = Vector3.Angle(hit.normal, Vector3.up);
			Collider[] buildings = Physics.OverlapSphere(hit.point, 1.0f, 1 << buildingsLayer);
			res = 	(angle < 45f && 
			         	((hit.collider.gameObject.layer == terrainLayer && buildings.Length < 1) || 
			         	 (hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Floor")));

			if (item == null)
			{	
				item = CreateTempBuilding(buildingType);
			}
			// The preview follows the pointer even when placement fails, so a red preview shows
			// where the pointer is.
			item.transform.position = hit.point;	
			
			// Определим поворот для бонфаера, привяжем его с Y-осью нормали или горизонтлку
			temp.position = hit.point;
			// LookAt points the helper's forward axis along the surface normal. For a
			// near-vertical normal (angle under 45 or over 135) world right is used as the up
			// hint, since world up would lie along the forward axis.
			temp.LookAt(hit.point + hit.normal, (angle > 45f && angle < 135f) ? Vector3.up : Vector3.right);
			item.transform.rotation = temp.rotation;
			// Turning 90 degrees about local X brings the preview's up axis onto the surface
			// normal.
			item.transform.Rotate(new Vector3(90f,0f,0f));
			
			return res;
		}
		
		
		/// <summary>
		/// Snaps to a side of the floor that was hit, or of the nearest floor within 4 units.
		/// Without such a floor it fits the piece onto bare terrain by testing the heights under
		/// its corners.
		/// </summary>
		private bool BuildingFloor(RaycastHit hit)
		{
			bool res = true;			
			
			if (item == null)
			{	
				item = CreateTempBuilding(buildingType);
			}
			item.transform.position = hit.point;			
			// The player's facing sets the rotation kept for a floor placed freely on terrain.
			item.transform.rotation = PlayerController.Instance.transform.rotation;
			
			// Проверим, попали ли мы на грунт или на другой пол
			if (hit.collider.gameObject.layer != terrainLayer)
			{
				// Any hit that is neither terrain nor a Floor-tagged building rejects placement.
				if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Floor")
				{
					return false;
				}
			}
			
			// Если это пол, попытаемся определить на какую сторону мы указываем
			GameObject floor = null;
			if (hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Floor")
			{				
				floor = hit.collider.gameObject;
			}
			else
			{
				// Иначе попробуем найти что-то рядом, на что стоит ссылаться
				Collider[] buildings = Physics.OverlapSphere(item.transform.position, 4f, 1 << buildingsLayer);
				foreach (Collider building in buildings)
				{
					if (building.gameObject.tag == "Floor")
					{
						if (floor != null)
						{
							if (Vector3.Distance(hit.point, building.gameObject.transform.position) < Vector3.Distance(hit.point, floor.transform.position))
							{
								floor = building.gameObject;
							}
						}
						else
						{
							floor = building.gameObject;
						}
					}
				}	
			}
			
			// Если нашли, определим где именно оно может стоять
			if (floor != null)
			{
				Vector3 localPoint = floor.transform.InverseTransformPoint(hit.point);
				// The hit must lie between 0.8 below and 0.2 above the floor's origin in its local
				// space; a local y of -1.0 rejects.
				if (localPoint.y < -0.8f || localPoint.y > 0.2f)
				{
					return false;
				}
					
				int side = Buildings.FloorSideOfLocalPoint(localPoint);
				// Rejects when that side of the floor is already taken.
				if (Buildings.CheckOtherFloorOrBuildingsForFloor(side, floor.transform, 1 << buildingsLayer))
				{
					return false;
				}
				item.transform.position = Buildings.PointOfFloorSide(side, floor.transform);
				item.transform.rotation = floor.transform.rotation;

				Ray rayRTest = new Ray(item.transform.TransformPoint(1.4f, 1f, 1.4f), Vector3.down);
				RaycastHit testhit = new RaycastHit();
				// Five downward rays, from 1 unit above the centre and from the four corners at
				// plus or minus 1.4, must each hit terrain within 3 units; a miss or a building
				// hit rejects.
				for (int i=0; i<5; i++)
				{
				
					if (i == 0) rayRTest = new Ray(item.transform.TransformPoint(0f, 1f, 0f), Vector3.down);
					if (i == 1) rayRTest = new Ray(item.transform.TransformPoint(1.4f, 1f, 1.4f), Vector3.down);
					if (i == 2) rayRTest = new Ray(item.transform.TransformPoint(1.4f, 1f, -1.4f), Vector3.down);
					if (i == 3) rayRTest = new Ray(item.transform.TransformPoint(-1.4f, 1f, 1.4f), Vector3.down);
					if (i == 4) rayRTest = new Ray(item.transform.TransformPoint(-1.4f, 1f, -1.4f), Vector3.down);
					
					if (Physics.Raycast(rayRTest, out testhit, 3f, layerMask))
					{
						if (testhit.collider.gameObject.layer != terrainLayer)
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}

			}
			else
			{
				// Если ничего не нашли, попробуем определить, можно ли ставить на грунте
				Vector3[] points = new Vector3[4];
				Ray rayTest = new Ray(item.transform.TransformPoint(1.4f, 1f, 1.4f), Vector3.down);
				RaycastHit testhit = new RaycastHit();
				for (int i=0; i<4; i++)
				{					
					// Corner order by i: 0 is (1.4, 1.4), 1 is (-1.4, 1.4), 2 is (-1.4, -1.4) and
					// 3 is (1.4, -1.4), each cast from 1 unit above the preview.
					rayTest = new Ray(item.transform.TransformPoint((i < 1 || i > 2) ? 1.4f : -1.4f, 1f, (i > 1) ? -1.4f : 1.4f), Vector3.down);					
					
					if (Physics.Raycast(rayTest, out testhit, 6f, layerMask))
					{
						if (testhit.collider.gameObject.layer == terrainLayer)
						{
							points[i] = testhit.point;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				
				float minPointY = points[0].y;
				float maxPointY = points[0].y;
				foreach (Vector3 point in points)
				{
					if (maxPointY < point.y) maxPointY = point.y;
					if (minPointY > point.y) minPointY = point.y;
				}
				
				// The corner heights must differ by less than 1.4. Example: heights 2.0, 2.3, 2.9
				// and 3.1 give a spread of 1.1, so it passes and the floor is raised to 3.1 + 0.1
				// = 3.2.
				if ((maxPointY - minPointY) < 1.4f)
				{
					Vector3 newpos = item.transform.position;
					newpos.y = maxPointY + 0.1f;
					item.transform.position = newpos;
				}
				else
				{
					return false;
				}
			}
			
			return res;
		}
		
		
		/// <summary>
		/// Walls, windows and doors can only stand on a floor; the side of the floor under the
		/// pointer picks the edge.
		/// </summary>
		private bool BuildingWall(RaycastHit hit)
		{			
			if (item == null)
			{	
				item = CreateTempBuilding(buildingType);
			}
			item.transform.position = hit.point;			
			item.transform.rotation = PlayerController.Instance.transform.rotation;
			
			// Проверим, попали ли мы на пол
			if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Floor")
			{
				return false;
			}
			
			
			// Если это пол, попытаемся определить на какую сторону мы указываем
			GameObject floor = hit.collider.gameObject;
			Vector3 localPoint = floor.transform.InverseTransformPoint(hit.point);			
			int side = Buildings.FloorSideOfLocalPoint(localPoint);		
			
			// Если нашли, определим где именно оно может стоять
			item.transform.rotation = floor.transform.rotation;
			// Turns the piece from the floor's rotation to face the chosen edge.
			item.transform.Rotate(0f,Buildings.WallRotationAngleOfFloorSide(side, floor.transform),0f);
			
			// Any building collider within 0.15 of that edge's check point means the edge is
			// taken.
			Collider[] buildingsA = Physics.OverlapSphere(Buildings.CheckingWallPointOfFloorSide(side, floor.transform), 0.15f, 1 << buildingsLayer);
			if (buildingsA.Length > 0)
			{
				return false;
			}
			item.transform.position = Buildings.WallPointOfFloorSide(side, floor.transform);
			
			// Минимальный привязки для стен это пол
			return true;
		}
		
		
		/// <summary>
		/// A roof goes on top of a wall, window or door, or next to an existing roof. In the second
		/// case a floor must also be found where Buildings.FloorPointForRoof puts it.
		/// </summary>
		private bool BuildingRoof(RaycastHit hit)
		{			
			if (item == null)
			{	
				item = CreateTempBuilding(buildingType);
			}
			item.transform.position = hit.point;			
			item.transform.rotation = PlayerController.Instance.transform.rotation;
			
			// Проверим, попали ли мы на стену или крышу
			if (hit.collider.gameObject.layer != buildingsLayer || (hit.collider.gameObject.tag != "Wall" && 
			    							  						hit.collider.gameObject.tag != "Window" && 
			               			  		  						hit.collider.gameObject.tag != "Door" && 
			               			  		  						hit.collider.gameObject.tag != "Roof"))
			{
				return false;
			}
			
			// Проверим, куда именно мы указываем - на стену или на крышу
			if (hit.collider.gameObject.tag == "Wall" || 	
			    hit.collider.gameObject.tag == "Window" ||
			    hit.collider.gameObject.tag == "Door")
			{
				
				GameObject wall = hit.collider.gameObject;
		
				item.transform.rotation = wall.transform.rotation;
				// Any building collider within 0.15 of the roof point above the wall means a roof
				// is already there.
				Collider[] buildingsA = Physics.OverlapSphere(Buildings.RoofPointOfWall(wall.transform), 0.15f, 1 << buildingsLayer);
				if (buildingsA.Length > 0)
				{
					return false;
				}
				item.transform.position = Buildings.RoofPointOfWall(wall.transform);
			}
			else if (hit.collider.gameObject.tag == "Roof")	
			{
				GameObject roof = hit.collider.gameObject;	
				item.transform.rotation = roof.transform.rotation;			
	
				Vector3 localPoint = roof.transform.InverseTransformPoint(hit.point);			
				int side = Buildings.RoofSideOfLocalPoint(localPoint);
				// Rejects when that side of the roof is already taken.
				if (Buildings.CheckOtherRoofOrBuildingsForRoof(side, roof.transform, 1 << buildingsLayer))
				{
					return false;
				}
				item.transform.position = Buildings.PointOfRoofSide(side, roof.transform);
				// Но в этом случае мы должны определить, что есть пол, являющийся верхом этой структуры. Если его нет, строиться не
				// нужно
				Collider[] buildingsA = Physics.OverlapSphere(Buildings.FloorPointForRoof(item.transform), 0.15f, 1 << buildingsLayer);
				// Only the first collider returned is checked for the Floor tag.
				if (buildingsA.Length < 1 || buildingsA[0].gameObject.tag != "Floor")
				{
					return false;
				}
			}
			
			// Минимальный привязки для крыши это стены или крыша
			return true;
		}
		
		/// <summary>
		/// Uses the floor rules at garden size: corners at plus or minus 0.95, a local height band
		/// from -0.6 to 0.2, rays of 2 units and a height spread under 0.8.
		/// </summary>
		private bool BuildingGarden(RaycastHit hit)
		{
			bool res = true;			

			if (item == null)
			{	
				item = CreateTempBuilding(buildingType);
			}
			item.transform.position = hit.point;			
			item.transform.rotation = PlayerController.Instance.transform.rotation;
			
			// Проверим, попали ли мы на грунт или на другую грядку
			if (hit.collider.gameObject.layer != terrainLayer)
			{
				if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Garden")
				{
					return false;
				}
			}
			
			// Если это грядка, попытаемся определить на какую сторону мы указываем
			GameObject garden = null;
			if (hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Garden")
			{				
				garden = hit.collider.gameObject;
			}
			else
			{
				// Иначе попробуем найти что-то рядом, на что стоит ссылаться
				Collider[] buildings = Physics.OverlapSphere(item.transform.position, 4f, 1 << buildingsLayer);
				foreach (Collider building in buildings)
				{
					if (building.gameObject.tag == "Garden")
					{
						if (garden != null)
						{
							if (Vector3.Distance(hit.point, building.gameObject.transform.position) < Vector3.Distance(hit.point, garden.transform.position))
							{
								garden = building.gameObject;
							}
						}
						else
						{
							garden = building.gameObject;
						}
					}
				}	
			}
			
			// Если нашли, определим где именно оно может стоять
			if (garden != null)
			{
				Vector3 localPoint = garden.transform.InverseTransformPoint(hit.point);
				// Example: a local y of -0.7 lies below -0.6 and rejects.
				if (localPoint.y < -0.6f || localPoint.y > 0.2f)
				{
					return false;
				}
				
				int side = Buildings.GardenSideOfLocalPoint(localPoint);
				if (Buildings.CheckOtherGardenOrBuildingsForGarden(side, garden.transform, 1 << buildingsLayer))
				{
					return false;
				}
				item.transform.position = Buildings.PointOfGardenSide(side, garden.transform);
				item.transform.rotation = garden.transform.rotation;
				
				Ray rayRTest = new Ray(item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down);
				RaycastHit testhit = new RaycastHit();
				// Five downward rays from the centre and the four corners must each hit terrain
				// within 2 units.
				for (int i=0; i<5; i++)
				{
					
					if (i == 0) rayRTest = new Ray(item.transform.TransformPoint(0f, 1f, 0f), Vector3.down);
					if (i == 1) rayRTest = new Ray(item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down);
					if (i == 2) rayRTest = new Ray(item.transform.TransformPoint(0.95f, 1f, -0.95f), Vector3.down);
					if (i == 3) rayRTest = new Ray(item.transform.TransformPoint(-0.95f, 1f, 0.95f), Vector3.down);
					if (i == 4) rayRTest = new Ray(item.transform.TransformPoint(-0.95f, 1f, -0.95f), Vector3.down);
					
					if (Physics.Raycast(rayRTest, out testhit, 2f, layerMask))
					{
						if (testhit.collider.gameObject.layer != terrainLayer)
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				// Если ничего не нашли, попробуем определить, можно ли ставить на грунте
				Vector3[] points = new Vector3[4];
				Ray rayTest = new Ray(item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down);
				RaycastHit testhit = new RaycastHit();
				for (int i=0; i<4; i++)
				{					
					rayTest = new Ray(item.transform.TransformPoint((i < 1 || i > 2) ? 0.95f : -0.95f, 1f, (i > 1) ? -0.95f : 0.95f), Vector3.down);					
					
					if (Physics.Raycast(rayTest, out testhit, 2f, layerMask))
					{
						if (testhit.collider.gameObject.layer == terrainLayer)
						{
							points[i] = testhit.point;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				
				float minPointY = points[0].y;
				float maxPointY = points[0].y;
				foreach (Vector3 point in points)
				{
					if (maxPointY < point.y) maxPointY = point.y;
					if (minPointY > point.y) minPointY = point.y;
				}
				
				// Example: heights 1.0, 1.2, 1.3 and 1.5 give a spread of 0.5, which passes, and
				// the bed sits at 1.5 with no extra lift.
				if ((maxPointY - minPointY) < 0.8f)
				{
					Vector3 newpos = item.transform.position;
					newpos.y = maxPointY;
					item.transform.position = newpos;
				}
				else
				{
					return false;
				}
			}
			
			return res;
		}
		
		
		/// <summary>
		/// Dispatches on the tag; an object with any other tag is left in place and not destroyed.
		/// </summary>
		public void DestroyBuilding(GameObject building)
		{
			switch(building.tag)
			{
			case "Bonfire":
				bonfires.Remove(building.transform);
				Destroy(building);
				break;
			case "Wall":
				walls.Remove(building.transform);
				Destroy(building);
				break;
			case "Window":
				windows.Remove(building.transform);
				Destroy(building);
				break;
			case "Door":
				doors.Remove(building.transform);
				Destroy(building);
				break;
			case "Roof":
				roofs.Remove(building.transform);
				Destroy(building);
				break;
			case "Floor":
				DestroyFloor(building);
				break;
			case "Garden":
				// The bed leaves the gardens list only if it carries a Garden component.
				Garden garden = building.GetComponent<Garden>();
				if (garden != null)
				{
					gardens.Remove(garden);
				}
				Destroy(building);
				break;
			}
		}
		
		
		private void DestroyFloor(GameObject building)
		{     
			// A floor already being destroyed is left to that call, so two floors that stand on
			// each other do not destroy each other without end.
			if (!floors.Remove(building.transform)) return;
			// Collects building colliders within 6 units; the box test below narrows them to
			// pieces standing on this floor.
			Collider[] buildings = Physics.OverlapSphere(building.transform.position, 6f, 1 << buildingsLayer);
			foreach (Collider _building in buildings)
			{
				// The floor itself comes back from the overlap and is skipped.
				if (_building.gameObject == building) continue;
				
				Vector3 localpoint = building.transform.InverseTransformPoint(_building.transform.position);
				// Anything whose centre lies within ±1.5 in x and z of the floor, and between 1
				// below and 5 above it, counts as standing on it.
				// Matching pieces are removed through DestroyBuilding, so any floor among them
				// removes what stands on it as well.
				bool ok = (Mathf.Abs(localpoint.x) < 1.5f && Mathf.Abs(localpoint.z) < 1.5f && localpoint.y < 5f && localpoint.y > -1.0f);
				if (ok)
				{
					DestroyBuilding(_building.gameObject);
				}
			}
			
			// The floor is destroyed only after everything on it has been handled.
			Destroy(building);
		}
	}
}
