/*
 * Matches buildings to wall-box descriptions by mesh key. In the editor, with DrawEditor on, it
 * copies each shape's mesh name into MeshKey. It can stamp every Building with its mesh name once,
 * and it outlines in yellow each side of matching buildings. At runtime GetWallArea picks the side
 * whose outward direction lies within about 45 degrees of a given normal and returns that side's
 * corners. GetSideShape and DrawSideShape share the same corner formula. Wall height is
 * LevelHeight times the building's level count.
 */
using System;
using System.Linq;

using UnityEngine;

[ExecuteInEditMode()]
public class BuildingSurfaceFinder : MonoBehaviour
{
    public BuildingShape[] Shapes;
    public static BuildingSurfaceFinder Instance;
    public bool DrawEditor;
    public bool GiveBuildingsTheirMeshKey;

    public float LevelHeight = 15;

    private void Awake()
    {
        // Set in Awake, so the static instance exists before any Start reads it.
        Instance = this;
    }

    void Start()
    {

    }

    void Update()
    {
        if (DrawEditor && !Application.isPlaying)
        {
            for (int i = 0; i < Shapes.Length; i++)
            {
                // Needs rdcMesh assigned on every shape, since its name becomes the key matched
                // below.
                Shapes[i].MeshKey = Shapes[i].rdcMesh.name;
            }

            Building[] allBuildings = FindObjectsOfType<Building>();
            foreach (Building b in allBuildings)
            {
                MeshFilter bmesh = b.GetComponent<MeshFilter>();
                if (GiveBuildingsTheirMeshKey)
                {
                    b.RDC_MeshKey = bmesh.sharedMesh.name;
                }
                for (int i = 0; i < Shapes.Length; i++)
                {

                    if (b.RDC_MeshKey == Shapes[i].MeshKey)
                    {
                        BuildingLevel[] Levels = b.GetComponentsInChildren<BuildingLevel>();
                        int NumLevels = Levels.Length;
                        for (int j = 0; j < Levels.Length; j++)
                        {
                            // The drawing skips levels whose name contains "pub", while
                            // GetWallArea counts all levels, so drawn and returned heights can
                            // differ.
                            if (Levels[j].name.Contains("pub"))
                            {
                                NumLevels--;
                            }
                        }
                        DrawSideShape(b.transform, b.transform.up, Shapes[i].FrontSize, LevelHeight * NumLevels);
                        DrawSideShape(b.transform, -b.transform.up, Shapes[i].BackSize, LevelHeight * NumLevels);
                        DrawSideShape(b.transform, b.transform.right, Shapes[i].RightSize, LevelHeight * NumLevels);
                        DrawSideShape(b.transform, -b.transform.right, Shapes[i].LeftSize, LevelHeight * NumLevels);
                        // Only the first shape with a matching key is used.
                        break;
                    }
                }
            }
            // One-shot toggle: cleared after a pass, so keys are stamped once each time it is
            // switched on.
            GiveBuildingsTheirMeshKey = false;
        }
    }

    /// <summary>
    /// Returns false when no shape matches, when the normal is not within a dot of 0.7 of one of
    /// the four sides, or when that side has zero width. The building's up axis acts as its front,
    /// and the sides are tested as front, back, left, right.
    /// </summary>
    public bool GetWallArea(Building building, Vector3 TargetPos, Vector3 normal, out Vector3 bottomLeft, out Vector3 upright)
    {
        bool ok = false;

        string ss = building.RDC_MeshKey;

        bottomLeft = Vector3.zero;
        upright = Vector3.zero;
        string DebugString = string.Empty;

        for (int i = 0; i < Shapes.Length; i++)
        {
            if (ss == Shapes[i].MeshKey)
            {
                ok = true;
                int NumLevels = building.GetComponentsInChildren<BuildingLevel>().Length;

                if (Vector3.Dot(normal, building.transform.up) >= 0.7f)
                {
                    if (!GetSideShape(building.transform, building.transform.up, Shapes[i].FrontSize, LevelHeight * NumLevels, out bottomLeft, out upright))
                    {
                        ok = false;
                    }
                }
                else if (Vector3.Dot(normal, -building.transform.up) >= 0.7f)
                {
                    if (!GetSideShape(building.transform, -building.transform.up, Shapes[i].BackSize, LevelHeight * NumLevels, out bottomLeft, out upright))
                    {
                        ok = false;
                    }
                }
                else if (Vector3.Dot(normal, -building.transform.right) >= 0.7f)
                {
                    if (!GetSideShape(building.transform, -building.transform.right, Shapes[i].LeftSize, LevelHeight * NumLevels, out bottomLeft, out upright))
                    {
                        ok = false;
                    }
                }
                else if (Vector3.Dot(normal, building.transform.right) >= 0.7f)
                {
                    if (!GetSideShape(building.transform, building.transform.right, Shapes[i].RightSize, LevelHeight * NumLevels, out bottomLeft, out upright))
                    {
                        ok = false;
                    }
                }
                else
                {
                    ok = false;
                }
                break;
            }
        }
        DebugString += ok.ToString();
        return ok;
    }

    public void DrawSideShape(Transform basebuilding, Vector3 Direction, Vector3 Size, float Height)
    {
        // Steps Size.x along the side direction, then Size.y to one side (turned +90 degrees about
        // world up) and Size.z to the other. E.g. at the origin with direction (0,0,1) and size
        // (5,2,3), pos1 = (2,0,5) and pos2 = (-3,0,5).
        Vector3 pos1 = basebuilding.position + Direction.normalized * Size.x + Quaternion.Euler(Vector3.up * 90) * Direction.normalized * Size.y;
        Vector3 pos2 = basebuilding.position + Direction.normalized * Size.x + Quaternion.Euler(-Vector3.up * 90) * Direction.normalized * Size.z;

        Vector3 HeightVector = Height * Vector3.up;

        float lifeTime = .0f;
        bool depthtest = true;
        Color colorLine = Color.yellow;
        Debug.DrawLine(pos1, pos2, colorLine, lifeTime, depthtest);
        Debug.DrawLine(pos1 + HeightVector, pos2 + HeightVector, colorLine, lifeTime, depthtest);
        Debug.DrawLine(pos1, pos1 + HeightVector, colorLine, lifeTime, depthtest);
        Debug.DrawLine(pos2, pos2 + HeightVector, colorLine, lifeTime, depthtest);
    }

    public bool GetSideShape(Transform basebuilding, Vector3 Direction, Vector3 Size, float Height, out Vector3 bottomleft, out Vector3 upright)
    {
        Vector3 pos1 = basebuilding.position + Direction.normalized * Size.x + Quaternion.Euler(Vector3.up * 90) * Direction.normalized * Size.y;

        Vector3 pos2 = basebuilding.position + Direction.normalized * Size.x + Quaternion.Euler(-Vector3.up * 90) * Direction.normalized * Size.z;

        Vector3 HeightVector = Height * Vector3.up;

        // The lower corner is raised 2 units and the upper corner sits at the full wall height.
        bottomleft = pos2 + Vector3.up * 2;
        upright = pos1 + HeightVector;

        // A side with both widths zero reports false; its corners are still written.
        return !(Size.y == 0 && Size.z == 0);
    }
}

[Serializable]
public class BuildingShape
{
    public Mesh rdcMesh;
    public string MeshKey;
    /// <summary>
    /// Default box: 5 units out from the centre and 1 to each side.
    /// </summary>
    public Vector3 FrontSize = new Vector3(5, 1, 1);
    public Vector3 BackSize = new Vector3(5, 1, 1);
    public Vector3 RightSize = new Vector3(5, 1, 1);
    public Vector3 LeftSize = new Vector3(5, 1, 1);
}
