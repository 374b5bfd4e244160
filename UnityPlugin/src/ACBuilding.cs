/*
 * Builds and reshuffles a building made of stacked child objects tagged BuildingLevel. Build
 * copies the level children of the buildingModel template into the given object's ACBuilding and
 * keeps roof pieces apart. Randomize deletes this object's non-roof levels, clones three to five
 * random levels from that list and turns the building a random quarter turn. RefreshLevels
 * restacks the levels by child order after each change.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class ACBuilding : MonoBehaviour
{

    public GameObject buildingModel;
    public GameObject buildingModelTop;

    public List<GameObject> buildingModelLevels = new List<GameObject>();
    public void Build(GameObject instBuilding)
    {
        instBuilding.name = buildingModel.name;
        // The list is emptied first so that repeated calls do not pile up entries.
        instBuilding.GetComponent<ACBuilding>().buildingModelLevels.Clear();
        foreach (Transform transform in buildingModel.transform)
        {
            if (transform.tag == "BuildingLevel")
            {
                // When there are several Top levels, the last one in child order wins.
                if (transform.transform.name.Contains("Top"))
                {
                    instBuilding.GetComponent<ACBuilding>().buildingModelTop = transform.gameObject;
                }
                else
                {
                    instBuilding.GetComponent<ACBuilding>().buildingModelLevels.Add(transform.gameObject);
                }
            }
        }
    }
    public void Randomize()
    {
        Transform[] childArray = new Transform[transform.childCount];
        // Starting at 1 puts the first BuildingLevel child at childArray[1].
        int i = 1;
        foreach (Transform transform in transform)
        {
            if (transform.tag == "BuildingLevel")
            {
                childArray[i] = transform;
                i++;
            }
        }

        GameObject[] destroyArray = new GameObject[transform.childCount];
        int j = 0;
        foreach (Transform transform in transform)
        {
            if (transform.transform.tag == "BuildingLevel" && !transform.transform.name.Contains("Top"))
            {
                destroyArray[j++] = transform.gameObject;
            }
        }
        // The roof is kept: new levels go in below it.
        for (int z = 0; z < destroyArray.Length; z++)
        {
            DestroyImmediate(destroyArray[z], false);
        }
        RefreshLevels();
        
        // The int overload excludes 6, so three to five levels are added.
        int h = Random.Range(3, 6);
        for (int k = 0; k < h; k++)
        {
            GameObject inst = Instantiate(buildingModelLevels[Random.Range(0, buildingModelLevels.Count)].gameObject, Vector3.zero, transform.rotation) as GameObject;
            inst.transform.parent = transform;

            // A level removed by DestroyImmediate tests false, so the first branch runs only when
            // that first level was a kept roof.
            if (childArray[1])
                inst.transform.SetSiblingIndex(childArray[1].transform.GetSiblingIndex() - 1);
            else
                inst.transform.SetSiblingIndex(1);
            RefreshLevels();
        }

        float angle = 0;
        int rot = Random.Range(0, 4);
        if (rot == 0)
        {
            angle = 90f;
        }
        if (rot == 1)
        {
            angle = 180f;
        }
        if (rot == 2)
        {
            angle = 270f;
        }
       
        transform.Rotate(new Vector3(0, 0, 1), angle);


    }
    public void RefreshLevels()
    {
        float posY = 1.5f;
        foreach (Transform child in transform)
        {
            if (child.tag == "BuildingLevel")
            {
                // Heights step by 1.5 in sibling order: 1.48, 2.98, 4.48.
                child.position = new Vector3(transform.position.x, posY - 0.02f, transform.position.z);
                posY += 1.5f;
            }
        }
    }
}
