/*
 * Lists every entry of DebugCore._watchVarTable as a name label with its current value in a text
 * area beside it. Values are re-read through ToStringSafe on every draw, so changes show on the
 * next GUI pass without any subscription. Init must run first to create the styles used for row
 * height.
 */
using UnityEngine;
namespace JalleRia.Console.Pages
{
    // Console Page for watch reactively changing variables.
    public class DebugConsolePage_WatchVar : DebugConsolePageBase
    {
        private Rect rcWatchVarScroll;
        private Vector2 m_WatchVarScrollPos = Vector2.zero;
        private int WatchVarInnerHeight;

        // Log page name
        GUIContent lbName = new GUIContent("WatchVar");

        // label style
        private GUIStyle Style_WatchVar_Label;

        // Value style
        private GUIStyle Style_WatchVar_Val;

        public DebugConsolePage_WatchVar()
        {}

        public override GUIContent GetName()
        {
            return lbName;
        }

        //
        public override void Init()
        {
            Style_WatchVar_Label = new GUIStyle
            {
                fontSize = 22,
                normal = new GUIStyleState
                {
                    textColor = Color.white
                }
            };
            Style_WatchVar_Val = new GUIStyle
            {
                fontSize = 22,
                normal = new GUIStyleState
                {
                    textColor = Color.white
                }
            };

            base.Init();
        }

        public override void DrawLocal(Rect t_Rc)
        {
            // Names sit in a fixed 200 px column and values take the remaining width. Both rects
            // start one font size tall.
            Rect rcItemName = new Rect(0, 0, 200, Style_WatchVar_Label.fontSize);
            Rect rcItemVal = new Rect(rcItemName.width, 0, t_Rc.width - rcItemName.width, Style_WatchVar_Label.fontSize);
            GUI.Box(t_Rc, GUIContent.none);

            // The content height comes from the previous frame's rows and never drops below the
            // page height.
            rcWatchVarScroll.height = WatchVarInnerHeight < t_Rc.height ? t_Rc.height : WatchVarInnerHeight; // vertical scroll or not
            m_WatchVarScrollPos = GUI.BeginScrollView(t_Rc, m_WatchVarScrollPos, rcWatchVarScroll, false, false);

            foreach (var v in DebugCore._watchVarTable)
            {
                GUIContent gcItemName = new GUIContent(string.Format("{0}:", v.Value.Name));
                GUIContent gcItemVal = new GUIContent(v.Value.ToStringSafe());
                GUI.Label(rcItemName, gcItemName);
                GUI.TextArea(rcItemVal, gcItemVal.text);
                // Both rects move down together by the value's wrapped height plus 2, so long
                // values push later rows down.
                rcItemName.y = rcItemVal.y += Style_WatchVar_Val.CalcHeight(gcItemVal, rcItemVal.width) + 2;
                // The running bottom edge becomes the content height for the next frame's scroll
                // rect.
                WatchVarInnerHeight = rcItemVal.y > t_Rc.height ? (int)rcItemVal.y : (int)t_Rc.height;
            }
            GUI.EndScrollView();
        }
    }
}
