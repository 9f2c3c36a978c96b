/*
 * Holds a summary window's text body, back button, lost-unit lists and unit counter.
 */
using UnityEngine;

public class SummaryWindowPrefabProperties : MonoBehaviour {
	public GameObject textBody;
	public GameObject backButton;
	public GameObject playerListLostUnits;
	public GameObject enemyListLostUnits;
	public GameObject unitCounter;
}
