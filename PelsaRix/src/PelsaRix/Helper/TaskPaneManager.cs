/*
 * Caches custom task panes by pane id and the application window handle, so each pane is created
 * once per key and reused afterwards. GetTaskPane fills and reads one static dictionary shared by
 * all callers, and CloseAll hides every cached pane without removing it.
 */
namespace PelsaRix.Helper
{
    using PelsaRix.SidePaneControls;
    using System;
    using System.Collections.Generic;

    public class TaskPaneManager
    {
        public static Microsoft.Office.Tools.CustomTaskPane GetTaskPane(string taskPaneId, string taskPaneTitle, Func<MainSidePane> taskPaneCreatorFunc)
        {
            // Example: id "Main" with handle 1234 gives the key "Main(1234)". Under a different
            // handle, the same id gets a separate pane.
            string key = string.Format("{0}({1})", taskPaneId, PelsaRix.Globals.ThisAddIn.Application.HWND);

            // taskPaneCreatorFunc runs only on a cache miss.
            if (!_createdPanes.ContainsKey(key))
            {
                var customTaskPane = PelsaRix.Globals.ThisAddIn.CustomTaskPanes.Add(taskPaneCreatorFunc(), taskPaneTitle);

                _createdPanes[key] = customTaskPane;
            }

            return _createdPanes[key];
        }

        public static void CloseAll()
        {
            // Hidden panes stay cached, so a later GetTaskPane for the same key returns the hidden
            // pane instead of creating one.
            foreach (var key in _createdPanes.Keys)
            {
                _createdPanes[key].Visible = false;
            }
        }

        /// <summary>
        /// Entries are only ever added.
        /// </summary>
        private static Dictionary<string, Microsoft.Office.Tools.CustomTaskPane> _createdPanes = new Dictionary<string, Microsoft.Office.Tools.CustomTaskPane>();
    }
}
