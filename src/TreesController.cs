/*
 * Keeps every tree and stone of the scene as plain records and builds only what is needed near a
 * given position. Awake reads the placed children into a 14x16 grid of 256-unit cells and a 7x8
 * grid of groups of 2x2 cells. It stores each object's position, rotation and matrix, then
 * destroys the originals. Check gives the 3x3 cells around the position real tree and stone
 * objects, and merges the other trees of up to four nearby groups into one mesh per group. It
 * merges every tree of each remaining group into a single mesh. RemoveTree flags a tree record so
 * later spawns and merges leave that tree out, and TreesChunk, TreePRMS and StonesPRMS are the
 * records these methods share.
 */
using System.Collections.Generic;
using UnityEngine;
public class TreesController : MonoBehaviour
{
    /// <summary>
    /// Assigned at the end of Awake, after both grids are filled.
    /// </summary>
    public static TreesController Instance;
    /// <summary>
    /// Small cells indexed [x, z], each 256 world units wide; a cell stays null unless at least one
    /// tree fell into it in Awake.
    /// </summary>
    [HideInInspector] public TreesChunk[,] chunks;
    /// <summary>
    /// Groups of 2x2 cells, 512 units wide; group [g, h] covers cells [2g..2g+1, 2h..2h+1], and is
    /// null when no tree lies in it.
    /// </summary>
    private TreesChunk[,] treesChunkGroups;
    /// <summary>
    /// Spawned once per remaining tree in cells of the 3x3 ring around the position passed to
    /// Check.
    /// </summary>
    public GameObject treePref;
    /// <summary>
    /// Only read for its mesh and material, through a temporary instance, when merged meshes are
    /// built.
    /// </summary>
    public GameObject treeFarPref;
    public GameObject stonePref;
    /// <summary>
    /// Ids of every tree passed to RemoveTree, in call order; it grows by one per call and keeps
    /// duplicates.
    /// </summary>
    [HideInInspector] public int[] removedTrees;
    /// <summary>
    /// Its children are read as stones in Awake; later it also parents the per-cell stone
    /// containers Check creates.
    /// </summary>
    public Transform stonesParent;
    /// <summary>
    /// Indices come from the negated position, so the grid extends toward negative x and z.
    /// Example: x = -700 gives 700 / 256 = 2.73, cell 2, group 1. An x of 10 gives -0.04, which
    /// floors to -1 and clamps to 0, so anything outside the grid lands in an edge cell.
    /// </summary>
    private void Awake()
    {
        chunks = new TreesChunk[14, 16];
        treesChunkGroups = new TreesChunk[7, 8];
        Transform[] allTrees = new Transform[transform.childCount];
        for (int i = 0; i < allTrees.Length; i++)
        {
            allTrees[i] = transform.GetChild(i);
        }
        for (int i = 0; i < allTrees.Length; i++)
        {
            float _x = -allTrees[i].position.x / 256f;
            int x = Mathf.Clamp(Mathf.FloorToInt(_x), 0, 13);
            float _z = -allTrees[i].position.z / 256f;
            int z = Mathf.Clamp(Mathf.FloorToInt(_z), 0, 15);
            int x2 = x / 2;
            int z2 = z / 2;
            // A new group only gets a state here; its parent object is made later by Check.
            if (treesChunkGroups[x2, z2] == null)
            {
                treesChunkGroups[x2, z2] = new TreesChunk();
                treesChunkGroups[x2, z2].state = TreesChunk.TreesChunkState.None;
            }
            // Cell records are created only when a tree lands in them, which the stone pass below
            // depends on.
            if (chunks[x, z] == null)
            {
                chunks[x, z] = new TreesChunk();
                chunks[x, z].treesValues = new List<TreePRMS>();
                chunks[x, z].stonesValues = new List<StonesPRMS>();
                chunks[x, z].state = TreesChunk.TreesChunkState.None;
            }
            TreePRMS tree = new TreePRMS();
            // The id is read after a five-character prefix, the same length as the "Tree_" prefix
            // Check gives spawned trees; a suffix that is not a number makes int.Parse throw.
            tree.id = int.Parse(allTrees[i].name.Substring(5));
            tree.removed = false;
            tree.position = allTrees[i].position;
            tree.rotation = allTrees[i].rotation;
            // Captured before the object is destroyed so merged meshes can place the tree with its
            // original position, rotation and scale.
            tree.locToWorldMatrix = allTrees[i].localToWorldMatrix;
            chunks[x, z].treesValues.Add(tree);
            // After this the tree exists only as a record until Check spawns or merges it.
            Destroy(allTrees[i].gameObject);
        }
        Transform[] allStones = new Transform[stonesParent.childCount];
        for (int i = 0; i < allStones.Length; i++)
        {
            allStones[i] = stonesParent.GetChild(i);
        }
        for (int i = 0; i < allStones.Length; i++)
        {
            float _x = -allStones[i].position.x / 256f;
            int x = Mathf.Clamp(Mathf.FloorToInt(_x), 0, 13);
            float _z = -allStones[i].position.z / 256f;
            int z = Mathf.Clamp(Mathf.FloorToInt(_z), 0, 15);
            // A stone in a cell that holds no tree is destroyed without being recorded, so it
            // never reappears.
            if (chunks[x, z] != null)
            {
                StonesPRMS stone = new StonesPRMS();
                // Six-character prefix, matching the "Stone_" names Check gives spawned stones.
                stone.id = int.Parse(allStones[i].name.Substring(6));
                stone.position = allStones[i].position;
                stone.rotation = allStones[i].rotation;
                chunks[x, z].stonesValues.Add(stone);
            }
            Destroy(allStones[i].gameObject);
        }
        Instance = this;
    }
    private void Start()
    {
    }
    /// <summary>
    /// Rebuilds the chunks around newPos: group chunks in nearMiddle get per-chunk handling, and all
    /// others get a single combined far mesh. Returns the small-chunk index of newPos; callers can
    /// compare it to decide when to call again.
    /// </summary>
    public Vector2 Check(Vector3 newPos)
    {
        // Group index from 512-unit steps and cell index from 256-unit steps, clamped as in Awake.
        // Example: x = -1300 gives group 2 (2.54) and cell 5 (5.08).
        float _x = -newPos.x / 512f;
        float _z = -newPos.z / 512f;
        int x = Mathf.Clamp(Mathf.FloorToInt(_x), 0, 6);
        int z = Mathf.Clamp(Mathf.FloorToInt(_z), 0, 7);
        float _xx = -newPos.x / 256f;
        float _zz = -newPos.z / 256f;
        int xx = Mathf.Clamp(Mathf.FloorToInt(_xx), 0, 13);
        int zz = Mathf.Clamp(Mathf.FloorToInt(_zz), 0, 15);
        int[,] nearMiddle = new int[4, 2];
        int[,] nearFar = new int[9, 2];
        // First cell index of the group; comparing xx and zz with it tells which half of the group
        // the position is in.
        int _x2 = x << 1;
        int _z2 = z << 1;
        // The entries end up as (x, z), (neighbour x, z), (x, neighbour z) and (neighbour x,
        // neighbour z).
        nearMiddle[2, 0] = x;
        nearMiddle[0, 0] = nearMiddle[2, 0];
        // The four nearMiddle entries are the player's group, the group next to it on the side the
        // player leans toward in x, the one on the side in z, and the diagonal. Example: xx = 5
        // gives x = 2 and _x2 = 4, so the neighbour is group 3. Values may fall outside 0..6; such
        // entries simply never match.
        nearMiddle[1, 0] = xx > _x2 ? x + 1 : x - 1;
        nearMiddle[3, 0] = nearMiddle[1, 0];
        nearMiddle[1, 1] = z;
        nearMiddle[0, 1] = nearMiddle[1, 1];
        // Example: zz = 4 gives z = 2 and _z2 = 4; since 4 is not greater than 4, the neighbour
        // group is 1.
        nearMiddle[2, 1] = zz > _z2 ? z + 1 : z - 1;
        nearMiddle[3, 1] = nearMiddle[2, 1];
        // nearFar lists the 3x3 cells centred on (xx, zz); at the grid edges some entries fall
        // outside 0..13 or 0..15 and never match a cell.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                nearFar[i * 3 + j, 0] = i + xx - 1;
                nearFar[i * 3 + j, 1] = j + zz - 1;
            }
        }
        for (int _i = 0; _i < 7; _i++)  //чанки
        {
            for (int _j = 0; _j < 8; _j++)
            {
                // A group that exists holds at least one tree record, because Awake creates a
                // group only while adding a tree to one of its cells.
                if (treesChunkGroups[_i, _j] == null) continue;
                // Top-left cell of the group; ii + 1 and jj + 1 stay within 13 and 15.
                int ii = _i << 1;
                int jj = _j << 1;
                bool near = false;
                for (int i = 0; i < 4; i++) //около
                {
                    if (nearMiddle[i, 0] == _i && nearMiddle[i, 1] == _j)
                    {
                        near = true;
                        break;
                    }
                }
                if (near)
                {
                    // On entering the near set, everything built for the group while it was far is
                    // dropped. Cell states are reset to None so the ring check below respawns the
                    // ring cells.
                    if (treesChunkGroups[_i, _j].state != TreesChunk.TreesChunkState.Near)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (chunks[ii + i, jj + j] != null)
                                {
                                    chunks[ii + i, jj + j].state = TreesChunk.TreesChunkState.None;
                                    if (chunks[ii + i, jj + j].parent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].parent.gameObject);
                                    }
                                    if (chunks[ii + i, jj + j].stonesParent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].stonesParent.gameObject);
                                    }
                                }
                            }
                        }
                        if (treesChunkGroups[_i, _j].parent != null)
                        {
                            // A mesh made at runtime is a separate object that destroying its
                            // GameObject does not free, so it is destroyed first; the same is done
                            // wherever a group is torn down.
                            Destroy(treesChunkGroups[_i, _j].parent.GetComponent<MeshFilter>().sharedMesh);
                            Destroy(treesChunkGroups[_i, _j].parent.gameObject);
                        }
                        treesChunkGroups[_i, _j].state = TreesChunk.TreesChunkState.Near;
                    }
                    // treesCount counts the trees in this group's small chunks outside the 3x3 ring;
                    // those trees get merged into one mesh.
                    int treesCount = 0;
                    // Marks which of the four cells go into the merged mesh, so the second pass
                    // skips ring cells and missing cells.
                    bool[,] fars = new bool[2, 2];
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            fars[i, j] = false;
                            if (chunks[ii + i, jj + j] == null) continue;
                            bool near2 = false;
                            for (int _ii = 0; _ii < 9; _ii++)
                            {
                                if (nearFar[_ii, 0] == ii + i && nearFar[_ii, 1] == jj + j)
                                {
                                    near2 = true;
                                    break;
                                }
                            }
                            if (near2)
                            {
                                // Objects are spawned only on the transition into Near; while a
                                // cell stays in the ring, later calls leave its objects alone.
                                if (chunks[ii + i, jj + j].state != TreesChunk.TreesChunkState.Near)
                                {
                                    if (chunks[ii + i, jj + j].parent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].parent.gameObject);
                                    }
                                    if (chunks[ii + i, jj + j].stonesParent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].stonesParent.gameObject);
                                    }
                                    chunks[ii + i, jj + j].parent = new GameObject("TreeChunk_" + (ii + i) + "_" + (jj + j)).transform;
                                    chunks[ii + i, jj + j].parent.parent = transform;
                                    chunks[ii + i, jj + j].stonesParent = new GameObject("StoneChunk_" + (ii + i) + "_" + (jj + j)).transform;
                                    chunks[ii + i, jj + j].stonesParent.parent = stonesParent;
                                    foreach (TreePRMS value in chunks[ii + i, jj + j].treesValues)
                                    {
                                        // Removed trees are not spawned; stones have no such flag
                                        // and are always spawned.
                                        if (value.removed) continue;
                                        GameObject treeInstance = Instantiate(treePref, value.position, value.rotation);
                                        treeInstance.name = "Tree_" + value.id;
                                        treeInstance.transform.parent = chunks[ii + i, jj + j].parent;
                                    }
                                    foreach (StonesPRMS value in chunks[ii + i, jj + j].stonesValues)
                                    {
                                        GameObject stoneInstance = Instantiate(stonePref, value.position, value.rotation);
                                        stoneInstance.name = "Stone_" + value.id;
                                        stoneInstance.transform.parent = chunks[ii + i, jj + j].stonesParent;
                                    }
                                    chunks[ii + i, jj + j].state = TreesChunk.TreesChunkState.Near;
                                }
                            }
                            else
                            {
                                // Cells outside the ring lose their own objects on every call. The
                                // count includes removed trees, because each record takes a slot
                                // in the combine array.
                                fars[i, j] = true;
                                treesCount += chunks[ii + i, jj + j].treesValues.Count;
                                if (chunks[ii + i, jj + j].parent != null)
                                {
                                    Destroy(chunks[ii + i, jj + j].parent.gameObject);
                                }
                                if (chunks[ii + i, jj + j].stonesParent != null)
                                {
                                    Destroy(chunks[ii + i, jj + j].stonesParent.gameObject);
                                }
                                chunks[ii + i, jj + j].state = TreesChunk.TreesChunkState.None;
                            }
                        }
                    }
                    // A near group's merged mesh is rebuilt on every call, since the ring inside
                    // the group may have moved.
                    if (treesCount > 0)
                    {
                        if (treesChunkGroups[_i, _j].parent != null)
                        {
                            Destroy(treesChunkGroups[_i, _j].parent.GetComponent<MeshFilter>().sharedMesh);
                            Destroy(treesChunkGroups[_i, _j].parent.gameObject);
                        }
                        treesChunkGroups[_i, _j].parent = new GameObject("TreeChunkGroup_" + _i + "_" + _j).transform;
                        treesChunkGroups[_i, _j].parent.parent = transform;
                        // The temporary instance supplies the shared mesh and material and is
                        // destroyed once the merged mesh is built.
                        GameObject tree = GameObject.Instantiate(treeFarPref);
                        CombineInstance[] combine = new CombineInstance[treesCount];
                        Material material = tree.GetComponent<MeshRenderer>().sharedMaterial;
                        Mesh mesh = tree.GetComponent<MeshFilter>().sharedMesh;
                        int combineIndex = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (fars[i, j])
                                {
                                    foreach (TreePRMS value in chunks[ii + i, jj + j].treesValues)
                                    {
                                        // Removed trees keep their slot with no mesh, so
                                        // combineIndex ends exactly at treesCount.
                                        combine[combineIndex].mesh = value.removed ? null : mesh;
                                        combine[combineIndex].transform = value.locToWorldMatrix;
                                        combineIndex++;
                                    }
                                    // Middle marks cells drawn through the group's merged mesh
                                    // while the group is near.
                                    chunks[ii + i, jj + j].state = TreesChunk.TreesChunkState.Middle;
                                }
                            }
                        }
                        MeshFilter filter = treesChunkGroups[_i, _j].parent.gameObject.AddComponent<MeshFilter>();
                        // A fresh Mesh is assigned so CombineMeshes writes into a mesh owned by
                        // this group, which the later Destroy on sharedMesh frees.
                        filter.mesh = new Mesh();
                        filter.sharedMesh.CombineMeshes(combine);
                        MeshRenderer meshRenderer = treesChunkGroups[_i, _j].parent.gameObject.AddComponent<MeshRenderer>();
                        // Merged trees neither cast nor receive shadows.
                        meshRenderer.receiveShadows = false;
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        meshRenderer.material = material;
                        Destroy(tree);
                        treesChunkGroups[_i, _j].state = TreesChunk.TreesChunkState.Near;
                    }
                    else
                    {
                        // No existing cell lies outside the ring, so the group keeps no merged
                        // mesh.
                        if (treesChunkGroups[_i, _j].parent != null)
                        {
                            Destroy(treesChunkGroups[_i, _j].parent.GetComponent<MeshFilter>().sharedMesh);
                            Destroy(treesChunkGroups[_i, _j].parent.gameObject);
                        }
                    }
                }
                else
                {
                    // A far group is built once and stays as it is until it has been near again,
                    // because the near branch sets its state back to Near.
                    if (treesChunkGroups[_i, _j].state != TreesChunk.TreesChunkState.Far)
                    {
                        // Here all four cells count, so the array covers every tree record of the
                        // group; as noted above, that is at least one.
                        int treesCount = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (chunks[ii + i, jj + j] != null)
                                {
                                    treesCount += chunks[ii + i, jj + j].treesValues.Count;
                                    if (chunks[ii + i, jj + j].parent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].parent.gameObject);
                                    }
                                    if (chunks[ii + i, jj + j].stonesParent != null)
                                    {
                                        Destroy(chunks[ii + i, jj + j].stonesParent.gameObject);
                                    }
                                    // Cells of a far group are marked Far and keep no objects of
                                    // their own.
                                    chunks[ii + i, jj + j].state = TreesChunk.TreesChunkState.Far;
                                }
                            }
                        }
                        if (treesChunkGroups[_i, _j].parent != null)
                        {
                            Destroy(treesChunkGroups[_i, _j].parent.GetComponent<MeshFilter>().sharedMesh);
                            Destroy(treesChunkGroups[_i, _j].parent.gameObject);
                        }
                        treesChunkGroups[_i, _j].parent = new GameObject("TreeChunkGroup_" + _i + "_" + _j).transform;
                        treesChunkGroups[_i, _j].parent.parent = transform;
                        GameObject tree = GameObject.Instantiate(treeFarPref);
                        CombineInstance[] combine = new CombineInstance[treesCount];
                        Material material = tree.GetComponent<MeshRenderer>().sharedMaterial;
                        Mesh mesh = tree.GetComponent<MeshFilter>().sharedMesh;
                        int combineIndex = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if (chunks[ii + i, jj + j] != null)
                                {
                                    foreach (TreePRMS value in chunks[ii + i, jj + j].treesValues)
                                    {
                                        combine[combineIndex].mesh = value.removed ? null : mesh;
                                        combine[combineIndex].transform = value.locToWorldMatrix;
                                        combineIndex++;
                                    }
                                }
                            }
                        }
                        MeshFilter filter = treesChunkGroups[_i, _j].parent.gameObject.AddComponent<MeshFilter>();
                        filter.mesh = new Mesh();
                        filter.sharedMesh.CombineMeshes(combine);
                        MeshRenderer meshRenderer = treesChunkGroups[_i, _j].parent.gameObject.AddComponent<MeshRenderer>();
                        meshRenderer.receiveShadows = false;
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        meshRenderer.material = material;
                        Destroy(tree);
                        // Marks the group as built, so later calls skip it while it stays far.
                        treesChunkGroups[_i, _j].state = TreesChunk.TreesChunkState.Far;
                    }
                }
            }
        }
        // Returns the cell index, e.g. (5, 4), so callers can compare it and call again only when
        // it changes.
        return new Vector2(xx, zz);
    }
    /// <summary>
    /// Records the id, flags the matching tree record and destroys the object. The flag only
    /// affects spawns and merges that Check does later.
    /// </summary>
    public void RemoveTree(GameObject tree)
    {
        // Uses the same five-character prefix as Awake, so it expects the names Check gives
        // spawned trees.
        int _id = int.Parse(tree.name.Substring(5));
        // Appends by copying into an array one element longer; removedTrees is null before the
        // first call.
        int length = removedTrees != null ? removedTrees.Length + 1 : 1;
        int[] newRemovedTrees = new int[length];
        for (int i = 0; i < length - 1; i++)
        {
            newRemovedTrees[i] = removedTrees[i];
        }
        newRemovedTrees[length - 1] = _id;
        removedTrees = newRemovedTrees;
        bool found = false;
        for (int x = 0; x < 14; x++)
        {
            for (int z = 0; z < 16; z++)
            {
                if (chunks[x, z] == null) continue;
                // TreePRMS is a class, so setting removed through the loop variable changes the
                // record stored in the list.
                foreach (TreePRMS value in chunks[x, z].treesValues)
                {
                    // The search stops at the first matching id anywhere in the grid, using the
                    // found flags to leave all three loops.
                    if (_id == value.id)
                    {
                        value.removed = true;
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }
            if (found) break;
        }
        // The object is destroyed even when no record matches.
        Destroy(tree);
    }
}
/// <summary>
/// Used for both cells and groups. For a cell, parent holds spawned trees and stonesParent holds
/// spawned stones. For a group, parent holds the merged mesh and the lists stay null.
/// </summary>
public class TreesChunk
{
    public Transform parent;
    public Transform stonesParent;
    public List<TreePRMS> treesValues;
    public List<StonesPRMS> stonesValues;
    /// <summary>
    /// As Check sets it: None means nothing is built for a cell, and Near means a cell's own
    /// objects exist or a group is near. Middle means a cell is drawn in its near group's merged
    /// mesh, and Far means a group and its cells are drawn as one merged mesh.
    /// </summary>
    public TreesChunkState state;
    public enum TreesChunkState
    {
        None,
        Current,
        Near,
        Middle,
        Far
    }
}
/// <summary>
/// Holds everything Check needs to respawn or merge a tree after Awake destroyed the original.
/// </summary>
public class TreePRMS
{
    public int id;
    /// <summary>
    /// Set by RemoveTree; nothing here clears it.
    /// </summary>
    public bool removed;
    public Vector3 position;
    public Quaternion rotation;
    public Matrix4x4 locToWorldMatrix;
}
/// <summary>
/// A stone record has no matrix, so stones are only respawned as objects and never merged.
/// </summary>
public class StonesPRMS
{
    public int id;
    public Vector3 position;
    public Quaternion rotation;
}
