/*
 * Abstract attribute whose subclasses return a start value copied from a given GameObject.
 */
using UnityEngine;
using System;

using StoryboardSystem.Common;

namespace StoryboardSystem.Storyboards.Transform
{
  public abstract class Storyboard_StartValue_Attribute : global::System.Attribute
  {
    public abstract object CopyValue(GameObject t_Master);
  }
}
