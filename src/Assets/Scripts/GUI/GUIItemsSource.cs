/*
 * Keeps a GUI container's child transforms in step with a data source and lets them be read as a
 * filtered, optionally reversed sequence. The enumerator walks the parent's children by index;
 * Reverse flips that index, and IgnoreInactives skips children whose own active flag is off. The
 * ReplaceWith overloads discard every child and build new ones. ReplaceWithBinding instead reuses
 * existing children, rebinding them in order, and only creates or disposes of the difference. Each
 * rebuild turns the parent's LockRefreshFromEvents on, restores its previous value and then calls
 * Refresh once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

[System.Serializable]
public class GUIItemsSource : IEnumerable<Transform>
{
	private GUIItemsContainer Parent;

	public bool Reverse;

	public bool IgnoreInactives = true;

	/// <summary>
	/// Counts by enumerating, so inactive children are left out when IgnoreInactives is set and the
	/// cost grows with the number of children.
	/// </summary>
	public int childCount
	{
		get
		{
			return this.Count();
		}

	}

	public GUIItemsSource( GUIItemsContainer t_Parent)
	{
		Parent = t_Parent;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return new ItemsSourceEnumerator ( this );
	}
	
	public IEnumerator<Transform> GetEnumerator()
	{
		return new ItemsSourceEnumerator ( this );
	}

	/// <summary>
	/// The index counts only the children the enumerator yields, not raw transform positions, and
	/// each call walks the sequence again.
	/// </summary>
	public Transform GetChild( int t_n_Index )
	{
		return this.ElementAt(t_n_Index);
	}

	public void ReplaceWith(IEnumerable t_Source, string t_lp_PrefabPath)
	{		
		GameObject t_Prefab = ResourceManager.Load(t_lp_PrefabPath);
		ReplaceWith ( t_Source, t_Prefab);
	}

	public void ReplaceWith(IEnumerable t_Source, GameObject t_Prefab)
	{
		bool t_bl_RefreshLock = Parent.LockRefreshFromEvents;
		Parent.LockRefreshFromEvents = true;
		Parent.gameObject.DestroyAllChildren();		
		
		BinderUtil.CreateElements<GUIBinder>(Parent.gameObject, t_Prefab, t_Source);

		Parent.LockRefreshFromEvents = t_bl_RefreshLock;
		
		Parent.Refresh();
	}

	public void ReplaceWith(IEnumerable<GameObject> t_Source)
	{
		bool t_bl_RefreshLock = Parent.LockRefreshFromEvents;
		Parent.LockRefreshFromEvents = true;
		Parent.gameObject.DestroyAllChildren();				
		

		foreach( GameObject t_Item in t_Source)
			Parent.gameObject.AddChild( t_Item );
		
		Parent.LockRefreshFromEvents = t_bl_RefreshLock;

		Parent.Refresh();
	}

	public void ReplaceWithBinding<T>(IEnumerable t_Source, string t_lp_PrefabPath, en_DestroyAction t_DestroyAction = en_DestroyAction.Destroy) where T : GUIBinder
	{
		GameObject t_Prefab = ResourceManager.Load(t_lp_PrefabPath);
		ReplaceWithBinding<T>( t_Source, t_Prefab, t_DestroyAction );

	}

	/// <summary>
	/// Binds the n-th model to the n-th existing child; with 3 children and 5 models it rebinds 3
	/// and instantiates 2, and with 5 children and 2 models it rebinds 2 and applies the destroy
	/// action to the other 3.
	/// </summary>
	public void ReplaceWithBinding<T>(IEnumerable t_Source, GameObject t_Prefab, en_DestroyAction t_DestroyAction = en_DestroyAction.SetNullSource) where T : GUIBinder
	{
		bool t_bl_RefreshLock = Parent.LockRefreshFromEvents;
		Parent.LockRefreshFromEvents = true;

		int n_Index = 0;
		// The source is copied once so that it can be indexed and its length compared.
		object[] t_Array = new List<object>( t_Source.OfType<object>() ).ToArray();

		bool t_bl_IgnoreInactives = IgnoreInactives;
		// With Hide, children hidden on an earlier pass must be listed so they can be shown and
		// reused.
		if ( t_DestroyAction == en_DestroyAction.Hide )
			IgnoreInactives = false;
		// The child list is captured before any child is destroyed or created, so changes made in
		// the loop don't alter what is walked.
		List<Transform> t_Items = this.ToList();
		IgnoreInactives = t_bl_IgnoreInactives;

		foreach( Transform t_Item in t_Items )
		{
			// Each existing child is expected to carry a GUIBinder.
			GUIBinder t_Binder = t_Item.GetComponent<GUIBinder>();			

			if ( t_Array.Length > n_Index )
			{				
				t_Binder.SetBinding( t_Array[n_Index]);

				if ( t_DestroyAction == en_DestroyAction.Hide )
					t_Binder.gameObject.SetActive(true);
			}
			else
				switch ( t_DestroyAction )
				{
					case en_DestroyAction.Destroy:
						RemoveItem( t_Item );
						break;
					case en_DestroyAction.DestroyImmediate:
						RemoveItem( t_Item, true );
						break;
					case en_DestroyAction.SetNullSource:
						t_Binder.SetBinding(null);
						break;
					case en_DestroyAction.Hide:
						t_Binder.gameObject.SetActive(false);
						break;
				}

			n_Index++;
		}

		if ( t_Array.Length > n_Index)
		{
			foreach( object t_Model in t_Array.Skip(n_Index ) )
			{
				GameObject t_NewItem = UnityEngine.Object.Instantiate( t_Prefab, Vector3.zero, Quaternion.identity ) as GameObject;
				t_NewItem.transform.SetParent( Parent.transform, false );

				t_NewItem.GetComponent<GUIBinder>().SetBinding( t_Model );

				if ( t_DestroyAction == en_DestroyAction.Hide )
					t_NewItem.SetActive(true);

			}
		}

		Parent.LockRefreshFromEvents = t_bl_RefreshLock;
		Parent.Refresh();

	}

	/// <summary>
	/// Destroy removes the object at the end of the frame, while DestroyImmediate removes it at
	/// once.
	/// </summary>
	private void RemoveItem( Transform t_Item, bool t_bl_Immediate = false )
	{
		if ( t_bl_Immediate )
			UnityEngine.Object.DestroyImmediate( t_Item.gameObject );
		else
			UnityEngine.Object.Destroy( t_Item.gameObject );
	}

	public enum en_DestroyAction
	{
		Destroy,
		DestroyImmediate,
		SetNullSource,
		Hide
	}

	public class ItemsSourceEnumerator : IEnumerator<Transform>
	{

		public ItemsSourceEnumerator( GUIItemsSource t_ItemsSource )
		{
			ItemsSource = t_ItemsSource;

			Reset();

		}

		public int childCount {
			get {
				return ItemsSource.Parent.transform.childCount;
			}
		}

		public Transform Current {
			get {
				return ItemsSource.Parent.transform.GetChild( ItemsSource.Reverse ? childCount - 1 - Index : Index );
			}
		}

		object IEnumerator.Current{
			get{
				return this.Current;
			}
		}

		public int Index
		{
			get;
			private set;
		}

		public GUIItemsSource ItemsSource
		{
			get;
			private set;
		}

		public void Dispose()
		{

		}
		public void Reset()
		{
			Index = -1;
		}

		/// <summary>
		/// Steps the index until it lands on an acceptable child or passes the end; with children
		/// [active, inactive, active] and IgnoreInactives set, calls land on 0, then 2, then 3 and
		/// return false.
		/// </summary>
		public bool MoveNext()
		{
			bool t_bl_ReturnValue = false;
			do 
			{
				Index = Index + 1;				
				
				if ( Index < childCount )
				{
					// Current already applies Reverse, so the active check is made on the child
					// that would be returned.
					t_bl_ReturnValue = ItemsSource.IgnoreInactives ? Current.gameObject.activeSelf : true;
				}
				else t_bl_ReturnValue = true;
			}
			while ( !t_bl_ReturnValue );

			return Index < childCount;
		}


	}

}
