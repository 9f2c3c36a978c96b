/*
 * Binds an avatar sprite from a managed atlas to this object's SpriteRenderer in Initialize, and
 * unbinds it when the object is destroyed.
 */
using UnityEngine;

public class TaskAvatarScript : MonoBehaviour {
    ManagedAtlas.AtlasName? loadedTexture;

    public void Initialize(string avatarName) {
        loadedTexture = ManagedAtlas.LoadAndBindAvatar(
            avatarName,
            new SpriteRenderer[] { gameObject.GetComponent<SpriteRenderer>() });
    }


    void OnDestroy() {
        // The value returned by the unbind call is stored back, so the field tracks the atlas
        // state after release.
        loadedTexture = ManagedAtlas.UnbindMultiSprite(
            loadedTexture,
            new SpriteRenderer[] { gameObject.GetComponent<SpriteRenderer>() });
    }
}
