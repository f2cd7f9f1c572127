using System.Linq;
using IO = System.IO;
using System.Drawing;
using System.Windows.Forms;

using System;

namespace Tumbleweed
{
    /// <summary>
    /// Shared helpers for locating the application folder, listing its files and picking files by
    /// index or name.
    /// </summary>
    static class Tools
    {
        #region protected / private fields ...

        /// <summary>
        /// Cached on the first read of AppRoot.
        /// </summary>
        private static string _AppRoot = string.Empty;
        #endregion

        #region public properties ...
        /// <summary>
        /// Working area of the screen containing point (0,0), which excludes taskbars.
        /// </summary>
        public static Rectangle ScreenArea
        {
            get
            {
                return Screen.GetWorkingArea(new System.Drawing.Point(0, 0));
            }
        }
        /// <summary>
        /// The root of where the application module was launched from.
        /// </summary>
        public static string AppRoot
        {
            get
            {
                // Resolved once from the main module's path, then reused.
                if (string.IsNullOrEmpty(_AppRoot))
                {
                    // it should -never- be null or empty.
                    _AppRoot = IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                }
                return _AppRoot;
            }
        }
        #endregion
        #region Log methods
        /// <summary>
        /// Set by an open DebugWindow, which shows each formatted line; null while none is open.
        /// </summary>
        public static Action<string> LogLine;

        public static void Log(Exception ex)
        {
            if (ex == null)
                return;

            // The exception goes in as an argument, so braces in its text are never read as format
            // items.
            Log("{0}", ex);
        }
        public static void Log(string txt, params object[] args)
        {
            // Formats only when arguments are given, so a plain message with braces stays as it
            // is.
            if (args != null && args.Length > 0)
                txt = string.Format(txt, args);

            if (LogLine != null)
                LogLine(txt);
        } 
        #endregion 

        #region File related
        #region GetFilesInSubFolder method
        public static string[] GetFilesInSubFolder(string sub_folder, params string[] approved_extensions)
        {
            // With no extensions, every file passes the filter.
            if (approved_extensions == null || approved_extensions.Length == 0)
                approved_extensions = null;
            else
            {
                // Normalizes the caller's array in place, e.g. " JPG" and ".jpg" both become
                // ".jpg".
                for (int i = approved_extensions.Length - 1; i >= 0; i--)
                    approved_extensions[i] = string.Format(".{0}", approved_extensions[i].Trim().ToLower().TrimStart('.'));
            }

            // Searches every nested folder under AppRoot\sub_folder; Directory.GetFiles throws if
            // that folder is missing.
            return IO
                    .Directory
                    .GetFiles(IO.Path.Combine(AppRoot, sub_folder), "*.*", IO.SearchOption.AllDirectories)
                    .Where(
                            (fullpath) => approved_extensions == null || approved_extensions.Any(ext => fullpath.ToLower().EndsWith(ext))
                          )
                    .ToArray();
        }
        #endregion
        /// <summary>
        /// If identified, returns an index to an entry (based on matching item_name), otherwise returns null.
        /// </summary>
        /// <param name="item_name"></param>
        /// <param name="item_list"></param>
        /// <returns></returns>
        public static int? GetItemIndex(string item_name, string[] item_list)
        {
            if (string.IsNullOrEmpty(item_name) || item_list == null || item_list.Length == 0)
                return null;

            item_name = item_name.ToLower();

            int index;
            // A lowercased copy that keeps every position, so returned indexes point into item_list.
            string[] all_items = (from s in item_list select (s ?? string.Empty).ToLower()).ToArray();

            // Three passes in priority order: exact match, then a path ending in \name, then any
            // substring.
            index = 0;
            foreach (string item in all_items)
            {
                if (item_name == item)
                    return index;
                index++;
            }
            index = 0;
            foreach (string item in all_items)
            {
                if (item.EndsWith(string.Format(@"\{0}", item_name)))
                    return index;
                index++;
            }
            index = 0;
            foreach (string item in all_items)
            {
                if (item.Contains(item_name))
                    return index;
                index++;
            }
            return null;
        }
        public static string GetFilePath(ref int index, string[] list_of_files, bool increment_on_success)
        {
            if (list_of_files == null || list_of_files.Length == 0) // could be zero if user made selections that filter them all out
                return string.Empty;

            int max = list_of_files.Length;
            // An out-of-range index such as -1 picks a random entry.
            if (index < 0 || index >= max)  // used when you want a random one
                index = new Random().Next(0, max);  // Next is EXclusive of the upper bound, so no need to subtract one

            string return_value = string.Empty;
            try
            {
                return_value = list_of_files[index];
                if (!IO.File.Exists(return_value))
                    return_value = string.Empty;
            }
            catch (Exception ex)
            {
                Log(ex);
                // A missing or unreadable file yields an empty string and leaves the index
                // unchanged.
                return_value = string.Empty;
            }

            if (!string.IsNullOrEmpty(return_value))
            {
                Log("Got File[{0}]: \"{1}\".", index, return_value);
                // Wraps around, e.g. with 3 files index 2 becomes 0.
                if (increment_on_success)
                {
                    index++;  // for the next go around
                    if (index >= max)
                        index = 0;
                }
            }
            return return_value;
        }
        #endregion 
    }
}
