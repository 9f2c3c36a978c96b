using UnityEngine;

public class HighlightScript : MonoBehaviour {

    public Sprite BlurSprite(Sprite inputSprite)
    {
        // Create a render texture, set its resolution to the sprite
        var texture = new RenderTexture((int)inputSprite.rect.width, (int)inputSprite.rect.height, 16, RenderTextureFormat.ARGB32);

        // Create a new camara, setup it orientation, culling mask and target texture
        var tempCam = gameObject.AddComponent<Camera>();
        tempCam.orthographic = true;
        tempCam.cullingMask = 0;
        tempCam.aspect = 1f;

        tempCam.clearFlags = CameraClearFlags.SolidColor;
        tempCam.backgroundColor = new Color(1, 1, 1, 0);

        tempCam.targetTexture = texture;

        // Render to buffer the dummy camera
        tempCam.Render();

        // Get reference to blur material
        var blurMat = Resources.Load<Material>("Material/SpecialBlur");
        // Setup shader values
        // _Input              - Texture to blur
        // _InputSize          - Vector representing rectangle where to sample texture
        // _Multiplier         - Multiply alpha output
        // _PivotX and _PivotY - Apply texture offset
        blurMat.SetTexture("_Input", inputSprite.texture);

        Vector4 textureCoord;
        textureCoord = new Vector4();
        textureCoord.x = inputSprite.rect.x / inputSprite.texture.width;
        textureCoord.y = inputSprite.rect.y / inputSprite.texture.height;
        textureCoord.z = inputSprite.rect.width / inputSprite.texture.width;
        textureCoord.w = inputSprite.rect.height / inputSprite.texture.height;
        blurMat.SetVector("_InputSize", textureCoord);

        Vector2 pivotParam = new Vector2((inputSprite.bounds.center.x / inputSprite.bounds.extents.x) / 2f + 0.5f,
            (-inputSprite.bounds.center.y / inputSprite.bounds.extents.y) / 2f + 0.5f);
        blurMat.SetFloat("_PivotX", pivotParam.x);
        blurMat.SetFloat("_PivotY", pivotParam.y);
        Graphics.Blit(null, texture, blurMat);

        // Get an empty texture
        var prev = RenderTexture.active;
        RenderTexture.active = texture;
        Texture2D output = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        output.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        output.Apply();
        RenderTexture.active = prev;

        // Create a sprite out of it
        var output2 = Sprite.Create(output, new Rect(0, 0, texture.width, texture.height), pivotParam);
        output2.name = "Render of " + inputSprite.name;
        Destroy(texture, 1);
        Destroy(tempCam, 1);

        return output2;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {

        Debug.LogWarning("PP");

    }
}
