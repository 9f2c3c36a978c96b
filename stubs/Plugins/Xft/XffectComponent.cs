// Stands in for the Xffect particle effects plug-in (Xft): an effect component that keeps whether it plays and the scales it is given, and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Xft
{
    public class XffectComponent : MonoBehaviour
    {
        readonly Dictionary<string, Vector2> layerScales = new Dictionary<string, Vector2>();

        // An effect plays from the start, as it does when its object appears.
        public bool IsPlaying { get; private set; } = true;

        public void Active()
        {
            IsPlaying = true;
        }

        public void StopSmoothly(float fadeTime)
        {
            IsPlaying = false;
        }

        public void SetScale(Vector2 scale, string layerName)
        {
            layerScales[layerName] = scale;
        }
    }
}
