using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.RuntimeSerialization;
using JalleRia.PolySerialization;

namespace StoryboardSystem
{
    /// <summary>
    /// Definition of Storyboard !
    /// Storyboard type must be placed in settings.xml if Custom assembly is used !
    /// You can copy one StoryboardDefinition from inspector for example
    /// MasterComponent.StoryboardStoreInspector["[Component.Name]"]
    /// then to = MasterComponent.StoryboardStoreInspector["Component.Name]".ToCopy();
    /// to - you get a instance without changed contents / then you can use it !!
    /// </summary>
    [Serializable]
    [RuntimeSerializable]//Force
    public class StoryboardDefinition: IPolyReferencesHost
    {
        #region Fields

        /// <summary>
        /// Properties will be constructed at onEnable !
        /// </summary>
        [NonSerialized]
        public PolyPropertiesCollection Properties = new PolyPropertiesCollection();


        /// <summary>
        /// Storyboard will be created for this element ( only if OverrideMaster == null )
        /// </summary>
        public GameObject OverrideMaster = null;


        /// <summary>
        /// Loads properties from shared file ! If null ignored ! This will replace existing properties !
        /// </summary>
        public TextAsset SharedPropertiesFile;


        /// <summary>
        /// Storyboard debug draw - only show debug when gameobject is selected ! as default!
        /// </summary>
        public en_DebugDrawDisplay DebugDrawDisplay = en_DebugDrawDisplay.OnSelect;
        #endregion

        #region Inspector


        //Stored properties, Don't rename !
        [SerializeField]
        [NonRuntimeSerializedField]
        string PropertiesStore = string.Empty;


        [RuntimeSerializeField]
        [SerializeField]
        ReferencesStore ReferencesStore = new ReferencesStore();
        #endregion

        #region Constructors

        /// <summary>
        /// Empty StoryboardDefinition Constructor
        /// </summary>
        public StoryboardDefinition()
        { }


        /// <summary>
        /// Constructor for known Storyboard
        /// </summary>
        /// <param name="t_Type">
        /// A <see cref="Type"/> Type of storyboard e.x : typeof(Storyboard_Move)
        /// </param>
        public StoryboardDefinition(Type t_Type)
        {
            StoryboardType = t_Type.FullName;
        }

        #endregion


        #region Properties / Getters


        /// <summary>
        /// String format - useful for inpsector to see instances !!
        /// </summary>
        public override string ToString()
        {
            return StoryboardType.ToStringSafe();
        }

        /// <summary>
        /// Storyboard type must be placed in settings.xml if Custom assembly is used !
        /// </summary>
        public Type GetStoryboardType()
        {
            return typeof(StoryboardDefinition).Assembly.GetType(StoryboardType);
        }

        /// <summary>
        /// Storyboard type must be placed in settings.xml if Custom assembly is used !
        /// </summary>
        public string StoryboardType
        {
            get { return Properties.Get<string>("StoryboardType", typeof(StoryboardSystem.Storyboards.System.Storyboard_Empty).FullName); }
            set { Properties.Set("StoryboardType", value); }
        }

        /// <summary>
        /// Checks wether Properties are loaded
        /// </summary>
        public bool Loaded{ get { return Properties != null; } }

        /// <summary>
        /// Will return True if storyboard is currently running state ! - not empty and not done!
        /// </summary>
        public bool IsRunning { get { return StoryboardInstance != null && StoryboardInstance.IsRunning; } }


        /// <summary>
        /// Access to StoryboardInstance
        /// </summary>
        public Storyboard StoryboardInstance { get; private set; }

        /// <summary>
        /// Wether the Properties has been changed or not !
        /// </summary>
        public bool PropertiesChanged { get; set; }
        #endregion

        #region Internal Methods


        /// <summary>
        /// Play current Storyboard or drawing debug graphics
        /// </summary>
        public void Play(Component t_Master, en_OverridePlayMode t_OverridePlayMode = en_OverridePlayMode.Ignore)
        {
            Play(t_Master.gameObject, t_OverridePlayMode);
        }

        /// <summary>
        /// Play current Storyboard or drawing debug graphics
        /// </summary>
        public void Play(GameObject t_Master, en_OverridePlayMode t_OverridePlayMode = en_OverridePlayMode.Ignore)
        {
            //Onafter manualy call !
            if(!string.IsNullOrEmpty(PropertiesStore)) { OnAfterDeserialize(); }

            
            Properties.DefaultReferencesHost = this;

            if(OverrideMaster)
            {
                t_Master = OverrideMaster;
            }

            if(StoryboardInstance != null && !IsRunning)
            {
                StoryboardsCore.TryPool(StoryboardInstance);
                StoryboardInstance = null;
            }

            //Recreate Storyboard only if type is different !
            if(IsRunning)
            {
                //Process to end - IMPLEMENTATION NOTE this should be somehow better - at least self stop !!
                if(StoryboardInstance.GetType() != GetStoryboardType())
                {
                    Stop(en_StopTypes.ToEnd);
                    StoryboardInstance = StoryboardsCore.GetInstance(this);
                }

                StoryboardInstance.IsStoped = false;

                switch(t_OverridePlayMode)
                {
                    case en_OverridePlayMode.Ignore:
                    {
                        return;
                    }

                    case en_OverridePlayMode.ResetProgress:
                    {
                        //RESET progress
                        StoryboardInstance.ResetValues(true);
                        StoryboardInstance.StartTime = 0; //IMPLEMENTATION NOTE : is there another way to do before it was ignored !?
                        break;
                    }

                    case en_OverridePlayMode.ResetStoryboard:
                    {
                        StoryboardInstance.Prepate(Properties, t_Master);
                        StoryboardInstance.ResetValues();
                        break;
                    }

                    default:
                        throw new NotImplementedException("[StoryboardDefinition] en_OverridePlayMode : " + t_OverridePlayMode.ToString());
                }
            }
            else
            {
                //We create StoryboardInstance
                CreateInstance(t_Master, true);
            }
        }

        /// <summary>
        /// Internal method 
        /// </summary>
        public Storyboard CreateInstance(GameObject t_Master, bool t_bl_AddToStoryboardController = true)
        {
            if(StoryboardInstance == null)
            {
                StoryboardInstance = StoryboardsCore.GetInstance(this, t_bl_AddToStoryboardController);
                Properties.DefaultReferencesHost = this;
                StoryboardInstance.IsStoped = false;
                StoryboardInstance.Prepate(Properties, t_Master);
                PropertiesChanged = false;
                StoryboardInstance.evStoryboardDone += new StoryboardDoneEventHandler(StoryboardInstance_evStoryboardDone);
            }
            else
            {
                Log.Warning("[Storyboards] Storyboard for : " + this.ToString() + " already exists.");
            }

            return StoryboardInstance;
        }

        /// <summary>
        /// Stop this Storyboard if running !
        /// </summary>
        /// <param name='t_StopMode'>
        /// How this storyboard should be ended - Start will reset to value to begin, End will reset this storyboard to end !
        /// </param>
        public void Stop(en_StopTypes t_StopMode = en_StopTypes.ToEnd)
        {
            if(IsRunning)
            {
                try
                {
                    switch(t_StopMode)
                    {
                        case en_StopTypes.ToEnd:
                        {
                            //set to end
                            StoryboardInstance.Process(StoryboardInstance.Master, 1, StoryboardInstance.LastProgress);
                            break;
                        }

                        case en_StopTypes.ToStart:
                        {
                            //set to start
                            StoryboardInstance.Process(StoryboardInstance.Master, 0, StoryboardInstance.LastProgress);
                            break;
                        }
                    }
                }
                finally
                {
                    StoryboardsCore.TryPool(StoryboardInstance);
                    StoryboardInstance = null;
                }
            }
        }

        /// <summary>
        ///  USE this only to draw debug - just like MonoBehaviours !
        /// </summary>
        public void DrawDebug(Component t_Master)
        {
            if(DebugDrawDisplay == en_DebugDrawDisplay.Hide) { return; }

            //Do not redraw Storyboard if StoryboardInstance is valid !
            if(StoryboardInstance == null || StoryboardInstance.GetType() != GetStoryboardType())
            {
                if(StoryboardInstance != null)
                {
                    StoryboardsCore.TryPool(StoryboardInstance);
                }
                StoryboardInstance = StoryboardsCore.GetInstance(this, false);
                PropertiesChanged = true;
            }

            //prepare master
            GameObject GO = t_Master.gameObject;
            if(OverrideMaster)
            {
                GO = OverrideMaster;
            }

            Properties.DefaultReferencesHost = this;
            if(PropertiesChanged)
            {
                //Prepare 
                StoryboardInstance.Prepate(Properties, GO);
            }

            StoryboardInstance.DrawDebug(Properties, GO);
            PropertiesChanged = false;
        }
        #endregion


        #region Events

        void StoryboardInstance_evStoryboardDone(Storyboard t_Storyboard)
        {
            t_Storyboard.evStoryboardDone -= StoryboardInstance_evStoryboardDone;
            t_Storyboard.IsStoped = true;
            StoryboardInstance = null;
        }

        #endregion

        #region AddReference/GetReference

        public string AddReference(UnityEngine.Object t_Object, string t_lp_Path)
        {
            if(ReferencesStore == null) { ReferencesStore = new ReferencesStore(); }
            ObjectReference RefClass = ReferencesStore.FirstOrDefault(q => q.Key == t_lp_Path);
            if(RefClass == null) { ReferencesStore.Add(RefClass = new ObjectReference() { Key = t_lp_Path }); }

            RefClass.Reference = t_Object;

            return t_lp_Path;
        }


        /// <summary>
        /// Returns the object stored under the given reference key
        /// </summary>
        /// <param name="t_lp_ReferenceKey">
        /// A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// The referenced object or null
        /// </returns>
        public UnityEngine.Object GetReference(string t_lp_ReferenceKey)
        {
            ObjectReference RefClass = ReferencesStore.FirstOrDefault(q => q.Key == t_lp_ReferenceKey);
            return RefClass == null ? null : RefClass.Reference;
        }
        #endregion


        #region IDeserializationCallback
        public void OnAfterDeserialize()
        {
            if(string.IsNullOrEmpty(this.PropertiesStore))
            {
                Properties = new PolyPropertiesCollection();
            }
            else
            {
                Properties = Serializer_Poly.Deserialize<PolyPropertiesCollection>(PropertiesStore, this);
            }

            if(Properties == null)
            {
                Properties = new PolyPropertiesCollection();
            }

            Properties.DefaultReferencesHost = this;
            PropertiesChanged = true;
        }

        public void OnBeforeSerialize()
        {
            this.PropertiesStore = Serializer_Poly.Serialize(string.Empty, (object)Properties, this);
        }

        #endregion
    }


    #region Defintion of ReferencesStore
    [Serializable]
    [RuntimeSerializable]
    public class ReferencesStore: IEnumerable<ObjectReference>
    {

        [SerializeField]
        ObjectReference[] References = new ObjectReference[0];
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return References.GetEnumerator();
        }

        public void Add(ObjectReference t_Item)
        {
            Array.Resize(ref References, References.Length + 1);
            References[References.Length - 1] = t_Item;
        }

        public IEnumerator<ObjectReference> GetEnumerator()
        {
            return ((IEnumerable<ObjectReference>)References.ToList()).GetEnumerator();
        }
    }

    [Serializable]
    [RuntimeSerializable]
    public class ObjectReference
    {
        public string Key;
        public UnityEngine.Object Reference;
    }

    #endregion
}
