/*
 * Declares an internal class with no members, in the Storyboards.System namespace.
 */
using UnityEngine;

namespace Storyboards.System
{
    class Storyboard_Delay
    {
    }
}
