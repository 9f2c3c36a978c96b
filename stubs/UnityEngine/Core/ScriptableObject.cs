// Stands in for Unity's ScriptableObject: a data asset, an Object with no GameObject.
namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
