// Does PowerPoint's part for the add-in and no more: creates the host's Application (the stand-in
// in stubs/Office), loads the add-in and fires its startup, shows the ribbon as text, then clicks
// each control whose label is typed on standard input, as the host's ribbon would, and shows the
// ribbon again.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using PelsaRix;

namespace PowerPointHost
{
    internal static class Program
    {
        private static void Main()
        {
            var addIn = new ThisAddIn(new Application());
            addIn.Start();
            Show(addIn.Ribbons);

            string label;
            while ((label = Console.ReadLine()) != null)
            {
                label = label.Trim();
                // Only what the ribbon shows can be clicked: a menu's items while the menu shows.
                var control = Controls(addIn.Ribbons).FirstOrDefault(c => c.Label == label && c.Enabled && c.Visible);
                if (control == null)
                {
                    Console.WriteLine("No enabled, visible control is labelled \"" + label + "\".");
                    continue;
                }
                try
                {
                    control.PerformClick();
                }
                catch (Exception ex)
                {
                    // The host keeps running when an add-in's handler fails.
                    Console.WriteLine(label + ": the add-in failed: " + ex.Message);
                }
                Show(addIn.Ribbons);
            }
        }

        private static IEnumerable<RibbonControl> Controls(IEnumerable<RibbonBase> ribbons)
        {
            foreach (var control in ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items))
            {
                yield return control;
                if (control is RibbonMenu menu && menu.Visible)
                {
                    foreach (var item in menu.Items) yield return item;
                }
            }
        }

        private static void Show(IEnumerable<RibbonBase> ribbons)
        {
            foreach (var tab in ribbons.SelectMany(r => r.Tabs))
            {
                Console.WriteLine("[" + tab.Label + "]");
                foreach (var group in tab.Groups)
                {
                    Console.WriteLine("  " + (group.Label ?? "(no label)"));
                    foreach (var control in group.Items)
                    {
                        Show(control, "    ");
                        foreach (var item in (control as RibbonMenu)?.Items ?? new List<RibbonControl>())
                        {
                            Show(item, "      ");
                        }
                    }
                }
            }
            Console.WriteLine("Type a label to click it:");
        }

        private static void Show(RibbonControl control, string indent)
        {
            var state = (control.Visible ? "visible" : "hidden") + ", " + (control.Enabled ? "enabled" : "disabled");
            if (control is RibbonToggleButton toggle) state += ", " + (toggle.Checked ? "checked" : "unchecked");
            Console.WriteLine(indent + control.Label + " (" + state + ")");
        }
    }
}
