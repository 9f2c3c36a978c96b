// Stands in for the small parts of Unity the game calls beside drawing: TextMesh (only looked up as a component), Gizmos (draws nothing), Profiler (the process's own memory figures) and WWW.EscapeURL (real URL escaping).
using System;
using System.Net;

namespace UnityEngine
{
    public class TextMesh : Component
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Profiler
    {
        public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
        public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalMemory(false); }
        public static uint GetTotalReservedMemory() { return (uint)GC.GetGCMemoryInfo().HeapSizeBytes; }
        public static uint GetTotalUnusedReservedMemory() { return (uint)Math.Max(0L, GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false)); }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
