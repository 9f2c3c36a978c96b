using UnityEngine;

public class BottleButtonReferenceScript : MonoBehaviour
{
  /// <summary>
  /// Public, so Unity serializes it and lets it be assigned in the Inspector.
  /// </summary>
  public BottleButtonScript childScript;
}
