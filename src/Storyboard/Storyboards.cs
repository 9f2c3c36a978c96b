/*
 * Runs registered storyboards each frame from this component's Update and LateUpdate. GetInstance
 * builds a storyboard from the type name in its definition and, by default, registers it.
 * Registration reads the class's update-type attribute once per type and appends the storyboard to
 * the Update, LateUpdate or None list. Storyboards that are done or lack a Master are queued
 * during both passes, and LateUpdate then removes and pools them. The None list is never advanced
 * here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JalleRia;

namespace StoryboardSystem
{
  [ExecuteInEditMode]
	public class StoryboardsCore : LORLEZASingleton<StoryboardsCore> 
	{
    static private List<Storyboard>                              Storyboards                  = new List<Storyboard>();

    static private List<Storyboard>                              UpdateList_LateUpdate        = new List<Storyboard>(50);
    static private List<Storyboard>                              UpdateList_Update            = new List<Storyboard>(50);
    static private List<Storyboard>                              UpdateList_None              = new List<Storyboard>(50);

    /// <summary>
    /// Update type per storyboard class, so the attribute is read by reflection only once per type.
    /// </summary>
    static private Dictionary<System.Type, en_StoryboardUpdateType> StoryboardsUpdatesTypes = new Dictionary<Type, en_StoryboardUpdateType>();

		static public Dictionary<int , List<PolyProperty>> CommonStoryboards = new Dictionary<int, List<PolyProperty>>();
		
		/// <summary>
		/// Pairs of (list, index) queued during the frame. Indices stay valid only because nothing
		/// removes from the lists between Update and LateUpdate.
		/// </summary>
		private List<KeyValuePair<List<Storyboard>,int>> ToRemoves = new List<KeyValuePair<List<Storyboard> , int>>();
		public override void Recreate ()
		{
		}
		
		static public Storyboard GetInstance (StoryboardDefinition t_Definition , bool t_bl_AddToStoryboardController = true)
		{
      // Type.GetType needs an assembly-qualified name unless the type is in the calling assembly
      // or mscorlib.
      var type = GetStoryboardType( t_Definition.StoryboardType );

      if( type == null )
      {
        throw new Exception("[StoryboardsCore] Not found storyboard of type : " + t_Definition.StoryboardType.ToStringSafe() );
      }
		
      // The storyboard class needs a public parameterless constructor.
      Storyboard l_Storyboard = (Storyboard)Activator.CreateInstance(type);
			
			if(t_bl_AddToStoryboardController)
      {
        AddStoryboard(l_Storyboard);
      }

			l_Storyboard.IsStoped = true;		
			
			return l_Storyboard;
		}
		
		static public Type GetStoryboardType (string t_lp_Type)
		{
			return Type.GetType( t_lp_Type  );
		}

    public void Update()
    {
			ToRemoves.Clear ();

      UpdateStoryboards(en_StoryboardUpdateType.Update , UpdateList_Update);
    } 

		public void LateUpdate()
		{
      UpdateStoryboards(en_StoryboardUpdateType.LateUpdate , UpdateList_LateUpdate);

			// Walks backwards because each list's entries were queued in rising index order. With
			// indices 2 and 5 queued, removing 5 first keeps 2 valid, whereas removing 2 first
			// would shift the storyboard at 5 to 4.
			for(int i = ToRemoves.Count -1 ; i >= 0 ; --i)
			{
				var l_ToRemove = ToRemoves[i];

				var l_Storyboard = l_ToRemove.Key[l_ToRemove.Value];

        l_ToRemove.Key.RemoveAt(l_ToRemove.Value);
				
				TryPool(l_Storyboard);
			}
		}

    private void UpdateStoryboards(en_StoryboardUpdateType t_UpdateType , List<Storyboard> t_List)
    {
      // Storyboards receive milliseconds: a 1/60 s frame passes about 16.7.
      var l_f_DeltaTime = Time.deltaTime * 1000f;

			// Count is taken once, so storyboards registered during this pass wait until the next
			// frame.
			var l_i_Count = t_List.Count;

			for(int i = 0 ; i < l_i_Count ; ++i)
			{
        var l_Storyboard = t_List[i];

				if(!l_Storyboard.Master)
				{
          		ToRemoves.Add(new KeyValuePair<List<Storyboard>, int>(t_List , i ));

					continue;
				}


				
        l_Storyboard.Update(t_UpdateType , l_f_DeltaTime );
				
				if(l_Storyboard.IsDone)
				{
					ToRemoves.Add(new KeyValuePair<List<Storyboard>, int>(t_List , i ));
				}
			}
    }

    static private void AddStoryboard (Storyboard t_Storyboard)
		{
      // the core whose Update and LateUpdate run the storyboards is made with the first one
      _ = Instance;
      Storyboards.Add(t_Storyboard);     

      var l_UpdateType = en_StoryboardUpdateType.None;

      // With inherit true, an attribute on a base storyboard class also applies; only the first
      // one found is used.
      if(!StoryboardsUpdatesTypes.TryGetValue(t_Storyboard.GetType(), out l_UpdateType))
      {
        
        var l_Attributes = t_Storyboard.GetType().GetCustomAttributes(typeof(StoryboardUpdateTypeAttribute),true);

        if(l_Attributes.Length == 0)
        {
          l_UpdateType = en_StoryboardUpdateType.Update;
        }
        else
        {
          l_UpdateType = (l_Attributes[0] as StoryboardUpdateTypeAttribute).StoryboardUpdateType;
        }

        StoryboardsUpdatesTypes.Add(t_Storyboard.GetType() , l_UpdateType);
      }

      var l_List = GetUpdateList(l_UpdateType);


			l_List.Add(t_Storyboard);
			
			t_Storyboard.StartTime = 0;
		}

    static private void RemoveStoryboard(Storyboard t_Storyboard)
    {
      if(!Storyboards.Contains(t_Storyboard))
      {
        return;
      }

      Storyboards.Remove(t_Storyboard);

      var t_Type = t_Storyboard.GetType();
      if(StoryboardsUpdatesTypes.ContainsKey(t_Type))
      {
        var t_UpdateType = StoryboardsUpdatesTypes[t_Type];

        var t_List = GetUpdateList(t_UpdateType);

        t_List.Remove(t_Storyboard);
      }
      else
      {
        Log.Warning("[StoryboardsCore] RemoveStoryboard missing StoryboardsUpdatesTypes list wiyh type : " + t_Type.ToStringSafe());
      }
    }
		
    static private List<Storyboard> GetUpdateList( en_StoryboardUpdateType t_UpdateType )
    {
      switch (t_UpdateType)
      {
          case en_StoryboardUpdateType.LateUpdate:
          return UpdateList_LateUpdate ;

          case en_StoryboardUpdateType.Update:
          return UpdateList_Update ;

          case en_StoryboardUpdateType.None:
          return UpdateList_None;

        default:

          // Any update-type value other than the three handled throws, both when adding and when
          // removing.
          throw new NotImplementedException("[StoryboardsCore] GetUpdateList for : " + t_UpdateType);
      }
    }

		static public void TryPool(Storyboard t_Storyboard)
		{
			t_Storyboard.Clear();

			RemoveStoryboard(t_Storyboard);
		}
	}

  /// <summary>
  /// Apply this attribute on the storyboard to define when the storyboard should be updated. 
  /// If no attribute presend Update will be set.
  /// </summary>
  public class StoryboardUpdateTypeAttribute : System.Attribute
  {
    public StoryboardUpdateTypeAttribute(en_StoryboardUpdateType t_StoryboardUpdateType)
    {
      StoryboardUpdateType = t_StoryboardUpdateType;
    }

    public en_StoryboardUpdateType StoryboardUpdateType { get; set; }
  }
}
