/*
 * Finds inspector-assigned GameObjects by string key using a linear scan; the first matching entry
 * wins, and an unknown key returns null.
 */
using UnityEngine;
using System;

public class LinkScript : MonoBehaviour
{
	[Serializable]
	public class LinkData
	{
		public string key;
		public GameObject value;
	}

	public LinkData[] data;

	public GameObject Find(string key)
	{
		int data_size = data.Length;
		for (int i = 0; i < data_size; ++i)
		{
			if(data[i].key == key)
				return data[i].value;
		}

		return null;
	}

	public T Find<T>(string key)
		where T : Component
	{
		int data_size = data.Length;
		for (int i = 0; i < data_size; ++i)
		{
			// If the matched object has no component of type T, GetComponent returns null.
			if(data[i].key == key)
				return data[i].value.GetComponent<T>();
		}

		return null;
	}
}
