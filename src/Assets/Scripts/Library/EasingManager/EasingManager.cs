using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * This class is responsible for playing easing operations based on time.
 * When you add an easing operation you get an ulong as a return so it is the "unique ID" of the operation.
 * With this ID you can pause or resume the operation, but keep in mind that 
 * when the opeation is finished this ID is no longer valid.
 * 
 * If you supply a valid GameObject for any of the valid Add functions you can later
 * kill all easing operations affecting a gameObject.
 * 
 * 
 * **/
public class EasingManager : IAutoUpdatable
{
    
    //Delegate to be used as easing function, for reference use the script Easing.
    public delegate float EasingDelegate(float currTime, float startValue, float change, float duration);

    //This enum determines what gets affected when using a easing operation on a transform.
    public enum EasingTargetVector3 { LOCAL_POSITION, GLOBAL_POSITION, ROTATION, SCALE };

    //Delegate to be used in batch processing.
    public delegate bool EasingManagerAction(ulong uniqueID);

    private EasingManager()
    {
        allEasingData = new Dictionary<ulong, EasingData>();
        AutoUpdater.Register(this);
    }

    //This abstract class is the base for all the other with shared common methods, variables and structure.
    private abstract class EasingData
    {
        public EasingDelegate easingDelegate;
        public float currentTime;
        public float totalDuration;
        public bool isPaused;
        public bool systemPaused; //if it is a child, it will be paused until his father finish.
        public ulong next; //next child on queue
        public abstract void Update();
        public abstract bool IsDestroyed { get; }

        //Subclass optional methods.
        public virtual GameObject GetMainGameObject() { return null; }
    }


    //This class handles all the easing for objects and its parameters that have at least 2 values (Vector3, Quaternion, etc, but not floats)
    // It is responsible for calling the easing function, calculating the value and applying it to the GameObject.
    private class EasingDataVector3 : EasingData
    {
        public GameObject gameObject;
        public Vector3 initialValue, changeInValue;
        public EasingTargetVector3 easingTarget;


        public override void Update()
        {
            // Each axis is eased independently. For example, initial (0,2,0) and final (4,2,0)
            // give change (4,0,0), so y stays 2.
            Vector3 temp = new Vector3();

            temp.x = easingDelegate(currentTime, initialValue.x, changeInValue.x, totalDuration);
            temp.y = easingDelegate(currentTime, initialValue.y, changeInValue.y, totalDuration);
            temp.z = easingDelegate(currentTime, initialValue.z, changeInValue.z, totalDuration);

            switch (easingTarget)
            {
                default:
                    throw new UnityException("Unknown Easing Target.");

                case EasingTargetVector3.LOCAL_POSITION:
                    gameObject.transform.localPosition = temp;
                    break;
                case EasingTargetVector3.GLOBAL_POSITION:
                    gameObject.transform.position = temp;
                    break;
                case EasingTargetVector3.ROTATION:
                    // Euler angles are eased per component, so 350 to 10 uses a change of -340 and
                    // turns the long way through 180.
                    gameObject.transform.rotation = Quaternion.Euler(temp);
                    break;
                case EasingTargetVector3.SCALE:
                    gameObject.transform.localScale = temp;
                    break;
            }
        }

        public override bool IsDestroyed
        {
            // Unity's overloaded == makes a destroyed GameObject compare equal to null, which ends
            // the operation.
            get { return gameObject == null; }
        }

        public override GameObject GetMainGameObject()
        {
            return gameObject;
        }
    }

    //This class handles the easing for a single value. It executes a callback when it is time to update its result value.
    private class EasingDataSingle : EasingData
    {
        public float initialValue, changeInValue;

        public FloatDelegate onValueChanged;
        public override void Update()
        {
            onValueChanged(easingDelegate(currentTime,initialValue,changeInValue,totalDuration));
        }

        public override bool IsDestroyed
        {
            // Never destroyed by itself. It only ends by reaching its duration or by explicit
            // removal.
            get { return false; }
        }

    }

    private class EasingDataColor : EasingData 
    {
        public SpriteRenderer[] spriteRenderers;
        public Color initialValue;
        public Vector4 changeInValue;


        public override void Update()
        {
            Color temp = new Color();

            temp.r = easingDelegate(currentTime, initialValue.r, changeInValue.x, totalDuration);
            temp.g = easingDelegate(currentTime, initialValue.g, changeInValue.y, totalDuration);
            temp.b = easingDelegate(currentTime, initialValue.b, changeInValue.z, totalDuration);
            temp.a = easingDelegate(currentTime, initialValue.a, changeInValue.w, totalDuration);

            foreach (SpriteRenderer spr in spriteRenderers)
            {
                spr.color = temp;
            }
        }

        public override bool IsDestroyed
        {
            get 
            {
                // Any single destroyed renderer ends the whole color operation. An empty array is
                // never destroyed, and its Update changes nothing.
                foreach (SpriteRenderer spr in spriteRenderers)
                    if (spr == null)
                        return true;
                return false;
            }
        }
    }

    //This class makes a action to ocur within a queue of events.
    private class EasingDataExecute : EasingData
    {
        public GameObject integrityCheck; //The action is skipped once this object is destroyed; also supports skip by object.
        public SimpleDelegate executeMe;
        bool isExecued = false;

        public override void Update()
        {
            // totalDuration is 0, so the first unpaused AutoUpdate reaches the finish branch and
            // runs executeMe exactly once. If integrityCheck is null or destroyed, it is skipped
            // but still releases its child through IsDestroyed.
            if (isExecued || integrityCheck == null)
                return;
            executeMe();
            isExecued = true;
        }

        public override bool IsDestroyed
        {
            get { return isExecued || integrityCheck == null; }
        }

        public override UnityEngine.GameObject GetMainGameObject()
        {
            return integrityCheck;
        }
    }




    //The dictionary is the main data structure where all the easing operations are stored. 
    Dictionary<ulong, EasingData> allEasingData;
    /// <summary>
    /// The counter starts at NEVER_USED_ID and is pre-incremented, so the first ID is NEVER_USED_ID
    /// + 1. The sentinel is never handed out, and PlayNext on next == NEVER_USED_ID finds nothing.
    /// </summary>
    private ulong EasingUniqueID = NEVER_USED_ID;
    public static ulong NEVER_USED_ID;


    //The Singleton pattern is applied.
    private static EasingManager instance = null;
    public static void Create()
    {
        instance = new EasingManager();
    }

    //This is one of several Adds operation you can do for movement/rotation/scale operations, takes a initial and a final value to interpolate.
    public static ulong Add(EasingDelegate easing, GameObject affectedObject, EasingTargetVector3 valueToModify,Vector3 initialValue, Vector3 finalValue, float duration)
    {
        // Create must have been called first. Otherwise instance is null.
        ulong id = ++instance.EasingUniqueID;
        instance.allEasingData.Add(id, CreateData(easing, affectedObject, valueToModify, initialValue, finalValue, duration, false));
        return id;
    }

    //This one applies directly to floats.
    public static ulong Add(EasingDelegate easing, float initialValue, float finalValue, float duration, FloatDelegate onValueChange)
    {
        ulong uID = ++instance.EasingUniqueID;
        instance.allEasingData.Add(uID, CreateData(easing, initialValue, finalValue, duration, false, onValueChange));
        return uID;
    }

    /// <summary>
    /// This one works for sprites only, and it needs the initial and final colors. Can be RGBA. InitialValue can contain alpha. finalValue can too.
    /// </summary>
    public static ulong Add(EasingDelegate easing,Color initialValue,Color finalValue,float duration,params SpriteRenderer[] spriteRenderers)
    {
        ulong uID = ++instance.EasingUniqueID;
        instance.allEasingData.Add(uID, CreateData(easing, spriteRenderers, initialValue, finalValue, duration, false));
        return uID;
    }

    //These "AddAfter" resembles the queue structure, and are responsible for firing an easing operation whene the last one finishes.
    //Passing the ID returned by other Add operation you can add a new easing operation to it, this new operation can be of anytype and can be added after any other.
    public static ulong AddAfter(ulong onEndID,EasingDelegate easing, GameObject affectedObject, EasingTargetVector3 valueToModify, Vector3 initialValue, Vector3 finalValue, float duration)
    {
        // An unknown or already finished ID adds nothing and returns NEVER_USED_ID.
        if (instance.allEasingData.ContainsKey(onEndID))
        {
            ulong uID = ++instance.EasingUniqueID;
            // Each operation holds a single next. A second AddAfter on the same ID relinks to the
            // newer child, and the earlier child is no longer released by this parent.
            instance.allEasingData[onEndID].next = uID;
            instance.allEasingData.Add(uID, CreateData(easing, affectedObject, valueToModify, initialValue, finalValue, duration, true));
            return uID;
        }
        return EasingManager.NEVER_USED_ID;
    }

    public static ulong AddAfter(ulong onEndID, EasingDelegate easing, float initialValue, float finalValue, float duration, FloatDelegate onValueChange)
    {
        if (instance.allEasingData.ContainsKey(onEndID))
        {
            ulong uID = ++instance.EasingUniqueID;
            instance.allEasingData[onEndID].next = uID;
            instance.allEasingData.Add(uID, CreateData(easing, initialValue, finalValue, duration,true, onValueChange));
            return uID;
        }
        return EasingManager.NEVER_USED_ID;
    }

    public static ulong AddAfter(ulong onEndID, EasingDelegate easing, Color initialValue, Color finalValue, float duration, params SpriteRenderer[] spriteRenderers)
    {
        if (instance.allEasingData.ContainsKey(onEndID))
        {
            ulong uID = ++instance.EasingUniqueID;
            instance.allEasingData[onEndID].next = uID;
            instance.allEasingData.Add(uID, CreateData(easing, spriteRenderers, initialValue, finalValue, duration, true));
            return uID;
        }
        return EasingManager.NEVER_USED_ID;
    }

    public static ulong AddAfter(ulong onEndID, GameObject checkForIntegrity, SimpleDelegate delegateToExecute)
    {
        if (instance.allEasingData.ContainsKey(onEndID))
        {
            ulong uID = ++instance.EasingUniqueID;
            instance.allEasingData[onEndID].next = uID;
            instance.allEasingData.Add(uID, CreateData(checkForIntegrity,delegateToExecute,true));
            return uID;
        }
        return EasingManager.NEVER_USED_ID;
    }

    //Template method.
    private static EasingData CreateData(EasingDelegate easing, GameObject affectedObject, EasingTargetVector3 valueToModify,Vector3 initialValue, Vector3 finalValue, float duration, bool systemPause)
    {
        EasingData toReturn;
        toReturn = new EasingDataVector3 { 
            easingDelegate = easing,
            gameObject = affectedObject, 
            currentTime = 0,
            totalDuration = duration,
            initialValue = initialValue,
            changeInValue = finalValue - initialValue,
            easingTarget = valueToModify,
            isPaused = false,
            systemPaused = systemPause,
            next = EasingManager.NEVER_USED_ID};
        return toReturn;
    }

    //Template method to single values.
    private static EasingData CreateData(EasingDelegate easing, float initialValue, float finalValue, float duration,bool systemPause, FloatDelegate _onValueChange)
    {
        EasingData toReturn;
        toReturn = new EasingDataSingle
        {
            easingDelegate = easing,
            currentTime = 0,
            totalDuration = duration,
            initialValue = initialValue,
            changeInValue = finalValue - initialValue,
            isPaused = false,
            systemPaused = systemPause,
            onValueChanged = _onValueChange,
            next = EasingManager.NEVER_USED_ID
        };
        return toReturn;
    }

    private static EasingData CreateData(EasingDelegate easing, SpriteRenderer[] renderers, Color initialValue, Color finalValue, float duration, bool systemPause)
    {
        // The change is kept as a Vector4 of per-channel differences. For example, alpha 1 to 0
        // gives w = -1, and equal colors give all zeros.
        Vector4 changes = new Vector4(finalValue.r,finalValue.g,finalValue.b,finalValue.a);

        changes.x -= initialValue.r;
        changes.y -= initialValue.g;
        changes.z -= initialValue.b;
        changes.w -= initialValue.a;

        EasingData toReturn = new EasingDataColor
        {
            easingDelegate = easing,
            spriteRenderers = renderers,
            currentTime = 0,
            totalDuration = duration,
            initialValue = initialValue,
            changeInValue = changes,
            isPaused = false,
            systemPaused = systemPause,
            next = EasingManager.NEVER_USED_ID
        };
        return toReturn;
    }

    private static EasingData CreateData(GameObject checkForIntegrity, SimpleDelegate executeDelegate, bool systemPause)
    {
        EasingData toReturn;
        toReturn = new EasingDataExecute 
        { 
            easingDelegate = null, 
            currentTime = 0, 
            totalDuration = 0,
            isPaused = false, 
            integrityCheck = checkForIntegrity,
            executeMe = executeDelegate,
            systemPaused = systemPause,
            next = EasingManager.NEVER_USED_ID
        };
        return toReturn;
    }

    //Pause/Resume operations.
    public static bool Pause(ulong uniqueID)
    {
        if (instance.allEasingData.ContainsKey(uniqueID))
        {
            // isPaused is independent of systemPaused. A queued child paused here stays still
            // after its parent finishes until Resume is called.
            instance.allEasingData[uniqueID].isPaused = true;
            return true;
        }
        return false;
    }

    public static bool Resume(ulong uniqueID)
    {
        if (instance.allEasingData.ContainsKey(uniqueID))
        {
            instance.allEasingData[uniqueID].isPaused = false;
            return true;
        }
        return false;
    }

    //Tells if a given uniqID is still valid.
    public static bool Exists(ulong uniqueID)
    {
        return instance.allEasingData.ContainsKey(uniqueID);
    }

    //Use batch processing to operate change over many elements.
    public static void BatchProcessing(EasingManagerAction easingManagerAction, IEnumerable<ulong> uniqueIDs)
    {
        foreach (ulong uniqID in uniqueIDs)
        {
            // Each action receives IDs that may already have finished. Pause, Resume and the
            // remove methods then return false.
            easingManagerAction(uniqID);
        }

    }

    //You can physically remove logically an easing operation, the difference is that Finish instantly fires the final value result.
    public static bool FinishAndRemove(ulong uniqueID)
    {
        if (instance.allEasingData.ContainsKey(uniqueID))
        {
            EasingData ed = instance.allEasingData[uniqueID];
            // Forces the final value, removes the operation and releases its child, which starts
            // advancing on the next AutoUpdate.
            ed.currentTime = ed.totalDuration;
            ed.Update();
            instance.allEasingData.Remove(uniqueID);

            PlayNext(ed);

            return true;
        }
        return false;
    }

    //This one will just remove log the operation, keeping things as is.
    public static bool NoFinishJustRemove(ulong uniqueID)
    {
        if (instance.allEasingData.ContainsKey(uniqueID))
        {
            EasingData ed = instance.allEasingData[uniqueID];
            // Leaves the target at whatever intermediate value was last applied, but still
            // releases the child.
            instance.allEasingData.Remove(uniqueID);

            PlayNext(ed);

            return true;
        }
        return false;
    }

    //Lists all operations affecting the GameObject supplied, no matter the operation paused, resumed, etc.
    public static ulong[] ListEasingIDAffectingObject(GameObject affectedObject)
    {
        List<ulong> toReturn = new List<ulong>();

        foreach (KeyValuePair<ulong, EasingData> pair in instance.allEasingData)
        {
            // Single-value operations return null here, so passing null lists them together with
            // any operation whose object is gone.
            if (pair.Value.GetMainGameObject() == affectedObject)
                toReturn.Add(pair.Key);
        }

        return toReturn.ToArray();
    }

    //Tells if the supplied gameObject has Vector3 easings atempting to change it.
    public static bool IsObjectEased(GameObject affectedObject)
    {
        foreach (KeyValuePair<ulong, EasingData> pair in instance.allEasingData)
        {
            // Only position, rotation and scale operations count. Color and execute operations are
            // ignored.
            if (pair.Value is EasingDataVector3 && (pair.Value as EasingDataVector3).gameObject == affectedObject)
                return true;
        }
        return false;
    }

    //This code is responsible for updating the time of the operations, removing finished ones and performing updates when necessary.
    public void AutoUpdate()
    {
        List<ulong> easingToRemove = new List<ulong>();

        // Iterates over a copy so that callbacks run from Update (onValueChanged, executeMe) can
        // add or remove operations without invalidating the enumeration of the live dictionary.
        foreach (KeyValuePair<ulong, EasingData> pair in new List<KeyValuePair<ulong, EasingData>>(instance.allEasingData))
        {
            // An entry in the copy may already have been removed by a callback earlier in this
            // same pass, so it is skipped.
            if (!instance.allEasingData.ContainsKey(pair.Key))
            {
                continue;
            }
            EasingData ed = pair.Value;

            // Destroyed operations get no final Update, but their child is still released so a
            // chain continues past a destroyed object.
            if (ed.IsDestroyed)
            {
                easingToRemove.Add(pair.Key);
                PlayNext(ed);
                continue;
            }

            // A paused or still-queued operation keeps its currentTime and gets no Update, so its
            // target stays at the last applied value.
            if (ed.isPaused || ed.systemPaused)
            {
                continue;
            }

            // Time.deltaTime is scaled time, so Time.timeScale = 0 freezes every operation.
            ed.currentTime += Time.deltaTime;

            // On finishing, time is clamped to totalDuration and Update still runs below, so the
            // exact final value is applied this frame. Removal waits until after the loop.
            if (ed.currentTime >= ed.totalDuration)
            {
                easingToRemove.Add(pair.Key);
                ed.currentTime = ed.totalDuration;
                // The child is released in this pass. Because the copy holds the same object, a
                // child enumerated later can already advance this frame.
                PlayNext(ed);
            }
            ed.Update();
        }
        foreach (ulong uniqID in easingToRemove)
        {
            instance.allEasingData.Remove(uniqID);
        }
    }

    //Enables the next easing in queue.
    private static void PlayNext(EasingData easingData)
    {
        if (instance.allEasingData.ContainsKey(easingData.next))
        {
            instance.allEasingData[easingData.next].systemPaused = false;
        }
    }
}
