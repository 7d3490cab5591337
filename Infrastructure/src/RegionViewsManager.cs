/*
 * Static helpers that remove every view from a named region, then activate and focus the main
 * window. Each public method checks the calling thread first. Off the UI thread, it reruns itself
 * through the application's dispatcher and waits for it to finish.
 */
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;

namespace QualaRix.Infrastructure
{
    /// <summary>
    /// Closing the shell's overlay regions and giving the main window the focus back, on the UI
    /// thread whichever thread asks.
    /// </summary>
    public static class RegionViewsManager
    {
        public static void ShellWindowsFocus()
        {
            if (ElsewhereThanUiThread(ShellWindowsFocus))
            {
                return;
            }
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.Focus();
            }
        }

        public static void CloseDialogRegion()
        {
            Close(RegionNames.DialogRegion);
        }

        public static void CloseProgressRegion()
        {
            Close(RegionNames.ProgressRegion);
        }

        public static void CloseSysSettingRegion()
        {
            Close(RegionNames.SysSettingRegion);
        }

        private static void Close(string regionName)
        {
            if (ElsewhereThanUiThread(() => Close(regionName)))
            {
                return;
            }
            var regions = ServiceLocator.Current.GetInstance<IRegionManager>().Regions;
            // A name the region manager does not know is skipped, but the main window still gets
            // the focus.
            if (regions.ContainsRegionWithName(regionName))
            {
                // The views are copied to a list first, because removing them while enumerating
                // the region's live collection would break the enumeration.
                foreach (var view in regions[regionName].Views.ToList())
                {
                    regions[regionName].Remove(view);
                }
            }
            ShellWindowsFocus();
        }

        /// <summary>
        /// Off the UI thread, runs the work there instead and answers true.
        /// </summary>
        private static bool ElsewhereThanUiThread(System.Action work)
        {
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
            {
                return false;
            }
            // Dispatcher.Invoke is synchronous, so the caller returns only after the work has run
            // on the UI thread.
            Application.Current.Dispatcher.Invoke(work);
            return true;
        }
    }
}
