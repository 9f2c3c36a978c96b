/*
 * Holds a reference to a shop category button's label object.
 */
using UnityEngine;

public class ShopCategoryButtonProperties : MonoBehaviour {

	public GameObject label;
}
