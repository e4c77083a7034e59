using UnityEngine;

namespace Survival
{
	/// <summary>
	/// Building piece types and the snapping geometry that Building uses. A floor and a roof are
	/// 3x3 with their pivot in the middle (a floor's on its top surface); a garden is 2x2 with its
	/// pivot on the ground; walls, windows and doors are 3 high and stand on a floor's edge. Sides
	/// are numbered 0 = +z, 1 = +x, 2 = -z, 3 = -x in the piece's local frame.
	/// </summary>
	public static class Buildings
	{
		public enum BuildingType {Bonfire, Floor, Wall, Window, Door, Roof, Pumpkin};

		private static Vector3 SideDirection(int side)
		{
			switch (side)
			{
			case 0: return Vector3.forward;
			case 1: return Vector3.right;
			case 2: return Vector3.forward * -1f;
			default: return Vector3.right * -1f;
			}
		}

		// The side a local point lies toward, by the larger of |x| and |z|.
		private static int SideOfLocalPoint(Vector3 localPoint)
		{
			if (Mathf.Abs(localPoint.x) > Mathf.Abs(localPoint.z))
			{
				return localPoint.x > 0f ? 1 : 3;
			}
			return localPoint.z >= 0f ? 0 : 2;
		}

		// True when anything in the mask already stands on the neighbour's spot.
		private static bool CheckSpot(Vector3 point, int layerMask)
		{
			return Physics.OverlapSphere(point, 0.5f, layerMask).Length > 0;
		}

		public static int FloorSideOfLocalPoint(Vector3 localPoint) { return SideOfLocalPoint(localPoint); }
		public static int RoofSideOfLocalPoint(Vector3 localPoint) { return SideOfLocalPoint(localPoint); }
		public static int GardenSideOfLocalPoint(Vector3 localPoint) { return SideOfLocalPoint(localPoint); }

		public static Vector3 PointOfFloorSide(int side, Transform floor) { return floor.TransformPoint(SideDirection(side) * 3f); }
		public static Vector3 PointOfRoofSide(int side, Transform roof) { return roof.TransformPoint(SideDirection(side) * 3f); }
		public static Vector3 PointOfGardenSide(int side, Transform garden) { return garden.TransformPoint(SideDirection(side) * 2f); }

		public static bool CheckOtherFloorOrBuildingsForFloor(int side, Transform floor, int layerMask) { return CheckSpot(PointOfFloorSide(side, floor), layerMask); }
		public static bool CheckOtherRoofOrBuildingsForRoof(int side, Transform roof, int layerMask) { return CheckSpot(PointOfRoofSide(side, roof), layerMask); }
		public static bool CheckOtherGardenOrBuildingsForGarden(int side, Transform garden, int layerMask) { return CheckSpot(PointOfGardenSide(side, garden), layerMask); }

		// Turns a wall so that its local +z faces out of the floor's side.
		public static float WallRotationAngleOfFloorSide(int side, Transform floor) { return 90f * side; }

		public static Vector3 WallPointOfFloorSide(int side, Transform floor) { return floor.TransformPoint(SideDirection(side) * 1.5f); }

		// Halfway up the edge, where a wall built from either floor sharing the edge stands.
		public static Vector3 CheckingWallPointOfFloorSide(int side, Transform floor) { return WallPointOfFloorSide(side, floor) + Vector3.up * 1.5f; }

		// On top of the wall, over the middle of the floor that the wall stands on.
		public static Vector3 RoofPointOfWall(Transform wall) { return wall.TransformPoint(0f, 3f, -1.5f); }

		// The pivot of the floor that a roof covers.
		public static Vector3 FloorPointForRoof(Transform roof) { return roof.TransformPoint(0f, -3f, 0f); }
	}
}
