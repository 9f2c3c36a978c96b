using System.Collections;
using UnityEngine;

public static class BinderUtil
{
	/// <summary>
	/// Creates one copy of the prefab under the parent for each model of the source, and binds it to its model.
	/// </summary>
	public static void CreateElements<T>( GameObject t_Parent, GameObject t_Prefab, IEnumerable t_Source ) where T : GUIBinder
	{
		foreach( object t_Model in t_Source )
		{
			GameObject t_NewItem = Object.Instantiate( t_Prefab, Vector3.zero, Quaternion.identity ) as GameObject;
			t_NewItem.transform.SetParent( t_Parent.transform, false );

			t_NewItem.GetComponent<T>().SetBinding( t_Model );
		}
	}
}
