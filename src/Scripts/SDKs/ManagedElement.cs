/*
 * Registers its own GameObject in ElementManager under uniqueKey once, on Awake or on an earlier
 * ManualActivation call.
 */
using UnityEngine;

public class ManagedElement : MonoBehaviour
{
	public		string		uniqueKey;
	private		Element		element;

	public Element GetElement
	{
		get { return element; }
	}

	private void Awake()
	{
		ManualActivation();
	}

	public void ManualActivation()
	{
		if(element == null)
		{
			element = new Element(gameObject);
			ElementManager.Add(uniqueKey, element);
		}
	}
}
