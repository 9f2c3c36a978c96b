// Stands in for Unity's Camera, Screen, SystemInfo and QualitySettings: they keep the values they are given; the camera renders nothing but turns screen points into world points with the real projection maths.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        float? fixedAspect;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public float aspect { get { return fixedAspect ?? (float)pixelWidth / pixelHeight; } set { fixedAspect = value; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // The first enabled camera tagged "MainCamera", as Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        /// <summary>
        /// Draws nothing and leaves targetTexture as it was, unlike Unity, which renders the
        /// camera's view into it or to the screen.
        /// </summary>
        public void Render() { }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfHeight * aspect, (position.y / pixelHeight * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // From the near clip plane, 0.3 as Unity's default.
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f));
            Vector3 direction = orthographic ? transform.rotation * new Vector3(0f, 0f, 1f) : origin - transform.position;
            return new Ray(origin, direction);
        }

        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with a default of 1280x720, while Unity's Screen.width and height are
        /// read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed name rather than the device's model, as Unity reports it.
        /// </summary>
        public static string deviceModel { get { return "Engine stand-in"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        // Stable for this machine, as Unity's is for a device.
        public static string deviceUniqueIdentifier { get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); } }
        /// <summary>
        /// Fixed figures, where Unity reports the device's graphics memory in megabytes and its
        /// shader model.
        /// </summary>
        public static int graphicsMemorySize { get { return 1024; } }
        public static int graphicsShaderLevel { get { return 50; } }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Only kept; with no mip levels in any stub texture, it lowers no texture quality as
        /// Unity's does.
        /// </summary>
        public static int masterTextureLimit { get; set; }
    }
}
