/*
 * Runs every frame, also in the editor, stretching the named Chain layer's Y scale to the distance
 * to Target and turning Chain to face it. For example, 4 units apart gives scale (1, 4).
 */
using UnityEngine;

[ExecuteInEditMode]
public class XffectTarget : MonoBehaviour
{
    public Xft.XffectComponent Chain;
    public string layerName;
    public Transform Target;
    void Update()
    {
        float distance = ((Target.transform.position - Chain.transform.position)).magnitude;
        Vector2 scale = new Vector2(1, distance);
        Chain.SetScale(scale, layerName);
        var direction = Target.transform.position - Chain.transform.position;
        Chain.transform.rotation = Quaternion.LookRotation(direction, StaticDefinition.Vector3Up);
    }
}
