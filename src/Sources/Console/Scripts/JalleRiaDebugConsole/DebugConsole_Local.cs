/*
 * Draws the on-device debug console with IMGUI on every OnGUI pass while IsOpen is set and
 * DebugCore.Pages is not empty. It lays out one tab button per page in a row, adds a close button
 * at the top right, and then gives the selected page's DrawLocal the area below the tabs.
 */
using UnityEngine;

namespace JalleRia.Console
{
    /// <summary>
    /// The debug console on the device: while open, a tab for each registered page and the selected page below them.
    /// </summary>
    public class DebugConsole_Local : LORLEZASingleton<DebugConsole_Local>
    {
        private const float TAB_HEIGHT = 40f;
        private const float TAB_WIDTH = 150f;

        /// <summary>
        /// Index into DebugCore.Pages. It is clamped before use, so a value left over from a longer
        /// page list cannot index past the end.
        /// </summary>
        private int selectedPage;

        public bool IsOpen { get; set; }

        /// <summary>
        /// Nothing to reset here. LORLEZASingleton's Instance calls this when it finds or creates
        /// the component.
        /// </summary>
        public override void Recreate()
        {
        }

        private void OnGUI()
        {
            // With no pages, the clamp below would get the range 0..-1 and return -1, so this
            // early exit also keeps the page lookup from indexing at -1.
            if (!IsOpen || DebugCore.Pages.Count == 0)
            {
                return;
            }

            Rect rcTab = new Rect(0, 0, TAB_WIDTH, TAB_HEIGHT);
            for (int i = 0; i < DebugCore.Pages.Count; ++i)
            {
                // The loop draws all tabs before any page, so a click here changes which page is
                // drawn in this same pass. The tabs sit at x = 0, 150, 300 and so on, and the
                // selected one is prefixed with "> ".
                if (GUI.Button(rcTab, (i == selectedPage ? "> " : string.Empty) + DebugCore.Pages[i].GetName().text))
                {
                    selectedPage = i;
                }
                rcTab.x += TAB_WIDTH;
            }

            // A square button TAB_HEIGHT wide at the right edge; for an 800-pixel-wide screen its
            // x is 760. Returning after the click skips drawing the page for this pass.
            if (GUI.Button(new Rect(Screen.width - TAB_HEIGHT, 0, TAB_HEIGHT, TAB_HEIGHT), "X"))
            {
                IsOpen = false;
                return;
            }

            selectedPage = Mathf.Clamp(selectedPage, 0, DebugCore.Pages.Count - 1);
            // The page gets the full width and starts 5 pixels under the tabs; on a 600-pixel-high
            // screen its rect is y = 45 with a height of 555.
            DebugCore.Pages[selectedPage].DrawLocal(new Rect(0, TAB_HEIGHT + 5, Screen.width, Screen.height - TAB_HEIGHT - 5));
        }
    }
}
