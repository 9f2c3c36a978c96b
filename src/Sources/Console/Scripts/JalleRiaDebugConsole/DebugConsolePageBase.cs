using UnityEngine;

namespace JalleRia.Console
{
    /// <summary>
    /// A page of the debug console: its tab's name, what it draws on the device (DrawLocal)
    /// and the text it gives the remote console (DrawRemote).
    /// </summary>
    public abstract class DebugConsolePageBase
    {
        public abstract GUIContent GetName();

        /// <summary>
        /// Called once, when the page is registered.
        /// </summary>
        public virtual void Init()
        {
        }

        public abstract void DrawLocal(Rect t_Rc);

        public virtual string DrawRemote()
        {
            return string.Empty;
        }
    }
}
