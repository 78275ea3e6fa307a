// Stand-in for the Unity engine: Time (fixed 1/30 s frames), Input (from the host's touch), Screen (640x1136), Camera.
using System.Linq;

namespace UnityEngine
{
    public class Time
    {
        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static float time { get { return (float)EngineHost.now; } }
        public static int frameCount { get { return EngineHost.frameCount; } }
        public static float realtimeSinceStartup { get { return (float)EngineHost.now; } }
    }

    public sealed class Input
    {
        public static int touchCount { get { return EngineHost.touching ? 1 : 0; } }
        public static Vector3 mousePosition { get { return EngineHost.pointer; } }
        public static bool GetMouseButton(int button) { return button == 0 && EngineHost.touching; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.touchDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.touchUp; }
    }

    public sealed class Screen
    {
        /// <summary>
        /// Fixed at 640 here, and height at 1136, whatever the device; Unity reports the real
        /// screen or window size in pixels.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;

        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        public float aspect { get { return pixelWidth / pixelHeight; } }

        /// <summary>The enabled camera tagged MainCamera; a "Main Camera" placeholder when the scene has none.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in EngineHost.LiveObjects())
                    if (g.activeInHierarchy && g.tag == "MainCamera")
                    {
                        var cam = g.components.OfType<Camera>().FirstOrDefault(c => c.enabled);
                        if (cam != null) return cam;
                    }
                GameObject named = EngineHost.LiveObjects().FirstOrDefault(g => g.name == "Main Camera" && g.placeholder && g.activeInHierarchy);
                if (named != null)
                {
                    named.tag = "MainCamera";
                    Camera cam = named.GetComponent<Camera>();
                    cam.orthographic = true;
                    return cam;
                }
                // Unity's Camera.main returns null when no enabled camera is tagged MainCamera,
                // but this stub makes a placeholder camera instead.
                return EngineHost.PlaceholderAt("Main Camera").GetComponent<Camera>();
            }
        }

        // Orthographic projection through the camera's viewport rect; rotation is ignored.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f;
            float vy = (position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
            Vector3 p = transform.position;
            return new Vector3(p.x + vx * orthographicSize * aspect, p.y + vy * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float vx = (position.x - p.x) / (orthographicSize * aspect);
            float vy = (position.y - p.y) / orthographicSize;
            return new Vector3(rect.x * Screen.width + (vx + 1f) * 0.5f * pixelWidth,
                rect.y * Screen.height + (vy + 1f) * 0.5f * pixelHeight, position.z - p.z);
        }
    }
}
