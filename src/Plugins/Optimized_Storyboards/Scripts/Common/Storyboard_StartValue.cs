using VoxelBusters.RuntimeSerialization;
using System;

namespace StoryboardSystem.Common
{
    [Serializable]
    [RuntimeSerializable(true)]
    /// <summary>
    /// Allow the storyboard start value to be defined, or to be taked from an execution context otherwise
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Storyboard_StartValue<T>
    {
        public const char ValueSeparator = '|';
        public bool Const = false;
        public T StartValue = default(T);

        public Storyboard_StartValue()
        {

        }

        public T InitValue(Func<T> t_GetAction)
        {
            if (Const)
            {
                return StartValue;
            }
            else
            {
                return t_GetAction();
            }
        }
    }
}
