using System.Collections.Generic;

namespace QualaRix.Common
{
    /// <summary>
    /// Paths handed to adb. ADBManager puts the phone paths of its shell commands in single
    /// quotes, so HandleSpecial keeps a phone path as it is and FanHandleSpecial gives it back;
    /// push and pull take their paths unquoted, so ForPathWithBlank puts a path with a blank in
    /// double quotes and FanForPathWithBlank takes them off again.
    /// </summary>
    public class HandleSpecialCharInPath
    {
        public static string HandleSpecial(string path)
        {
            return path;
        }

        public static string FanHandleSpecial(string path)
        {
            return path;
        }

        public static string ForPathWithBlank(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.Contains(" ") || path.StartsWith("\""))
            {
                return path;
            }
            return "\"" + path + "\"";
        }

        /// <summary>
        /// Quotes each path of the list in place, and returns the list.
        /// </summary>
        public static List<string> ForPathWithBlankList(List<string> paths)
        {
            if (paths != null)
            {
                for (int i = 0; i < paths.Count; i++)
                {
                    paths[i] = ForPathWithBlank(paths[i]);
                }
            }
            return paths;
        }

        public static string FanForPathWithBlank(string path)
        {
            return path == null ? null : path.Trim('"');
        }
    }
}
