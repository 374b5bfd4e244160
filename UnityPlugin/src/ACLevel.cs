/*
 * Holds a grid of integer cell codes for a generated map and a parallel grid of building objects,
 * each up to 256 rows of 256 entries, of which mapSize sets the part in use. ClearArray zeroes the
 * codes, and DecalMap and DecalBuildings shift either grid in place by a whole-cell offset.
 */
using UnityEngine;

[System.Serializable]
public class ACLevel : MonoBehaviour
{
    /// <summary>
    /// x is the column count and y the row count. Both must stay below 256 to fit the arrays.
    /// </summary>
    [SerializeField]
    public Vector2 mapSize = new Vector2(16, 16);

    public GameObject prefabEmpty;
    public GameObject prefabVertical;
    public GameObject prefabCorner;
    public GameObject prefabIntersection;
    public GameObject prefabCarrefour;
    public GameObject prefabCulDeSac;

    public int backgroundBuildingArraySize;
    public int buildingArraySize;
    public int buildingsMaterialsArraySize;

    public GameObject[] prefabsBackgroundBuildings = new GameObject[10];
    public GameObject[] prefabsBuildings = new GameObject[10];
    public Material[] buildingsMaterials = new Material[10];

    public GameObject floor;


    /// <summary>
    /// Wraps one row because Unity does not serialize jagged arrays directly.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalInt
    {
        public int[] intArray = new int[256];

    }

    /// <summary>
    /// Indexed as arrayCells[y].intArray[x]. ClearArray skips a row that is left null.
    /// </summary>
    public MultiDimensionalInt[] arrayCells = new MultiDimensionalInt[256];
    public MultiDimensionalInt[] tempArrayCells = new MultiDimensionalInt[256];

    [System.Serializable]
    public class MultiDimensionalGameObject
    {
        public GameObject[] gameObjectArray = new GameObject[256];
    }
    public MultiDimensionalGameObject[] arrayBuilding = new MultiDimensionalGameObject[256];
    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClearArray()
    {
        // Parcours le terrain pour nettoyer le tableau
        for (int j = 0; j < mapSize.y; j++)
        {
            for (int i = 0; i < mapSize.x; i++)
            {
                if (arrayCells[j] != null)
                {
                    arrayCells[j].intArray[i] = 0;

                }
            }
        }
    }

    /// <summary>
    /// Copies each cell to the cell offset by (decalX, decalY). Vacated cells keep their old value,
    /// and cells pushed past the edge are lost. Example with decalX 1 and decalY 0: column 16 would
    /// land on 17 and is skipped, 15 moves to 16, and column 0 keeps its value while also being
    /// copied to 1.
    /// </summary>
    public void DecalMap(int decalX, int decalY)
    {
        if (decalX > 0 || decalY > 0)
        {
            // When either offset is positive, that axis runs from the high end down, so each cell
            // is read before it is overwritten. Index mapSize itself takes part in this branch.
            for (int j = decalY > 0 ? (int)mapSize.y : 0; decalY > 0 ? j >= 0 : j <= mapSize.y; j += decalY > 0 ? -1 : 1)
            {
                for (int i = decalX > 0 ? (int)mapSize.x : 0; decalX > 0 ? i >= 0 : i <= mapSize.x; i += decalX > 0 ? -1 : 1)
                {
                    if (j + decalY <= mapSize.y && j + decalY >= 0 && i + decalX <= mapSize.x && i + decalX >= 0)
                    {
                        arrayCells[j + decalY].intArray[i + decalX] = arrayCells[j].intArray[i];
                    }
                }
            }
        }
        else
        {
            // With both offsets zero or negative, ascending order reads each cell before any write
            // reaches it.
            for (int j = 0; j < mapSize.y; j++)
            {
                for (int i = 0; i < mapSize.x; i++)
                {
                    if (j + decalY <= mapSize.y && j + decalY >= 0 && i + decalX <= mapSize.x && i + decalX >= 0)
                    {
                        arrayCells[j + decalY].intArray[i + decalX] = arrayCells[j].intArray[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same shift as DecalMap, applied to the building grid. Only the references move; the objects
    /// stay where they are in the scene.
    /// </summary>
    public void DecalBuildings(int decalX, int decalY)
    {
        if (decalX > 0 || decalY > 0)
        {
            for (int j = decalY > 0 ? (int)mapSize.y : 0; decalY > 0 ? j >= 0 : j <= mapSize.y; j += decalY > 0 ? -1 : 1)
            {
                for (int i = decalX > 0 ? (int)mapSize.x : 0; decalX > 0 ? i >= 0 : i <= mapSize.x; i += decalX > 0 ? -1 : 1)
                {
                    if (j + decalY <= mapSize.y && j + decalY >= 0 && i + decalX <= mapSize.x && i + decalX >= 0)
                    {
                        arrayBuilding[j + decalY].gameObjectArray[i + decalX] = arrayBuilding[j].gameObjectArray[i];
                    }
                }
            }
        }
        else
        {
            for (int j = 0; j < mapSize.y; j++)
            {
                for (int i = 0; i < mapSize.x; i++)
                {
                    if (j + decalY <= mapSize.y && j + decalY >= 0 && i + decalX <= mapSize.x && i + decalX >= 0)
                    {
                        arrayBuilding[j + decalY].gameObjectArray[i + decalX] = arrayBuilding[j].gameObjectArray[i];
                    }
                }
            }
        }
    }
}
