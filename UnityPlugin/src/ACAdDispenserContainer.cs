/*
 * Holds inspector-assigned arrays of ad objects, building objects and materials, one array per
 * named set. It has no behavior of its own, since Start and Update are empty.
 */
using UnityEngine;

public class ACAdDispenserContainer : MonoBehaviour
{
	public GameObject[] adsTokyo;
	public GameObject[] adsParis;
	public GameObject[] adsMiami;
	public GameObject[] adsReykjavik;
	public GameObject[] adsAnarland;
	/// <summary>
	/// The ad arrays include a custom set with no matching building or material array, while
	/// buildings and materials have a carton set with no ad array.
	/// </summary>
	public GameObject[] adsCustom;

	public GameObject[] buildingsTokyo;
	public GameObject[] buildingsParis;
	public GameObject[] buildingsMiami;
	public GameObject[] buildingsReykjavik;
	public GameObject[] buildingsAnarland;
	public GameObject[] buildingsAnarlandCarton;

	public Material[] materialTokyo;
	public Material[] materialParis;
	public Material[] materialMiami;
	public Material[] materialReykjavik;
	public Material[] materialAnarland;
	public Material[] materialAnarlandCarton;
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
