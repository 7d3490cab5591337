// Stand-in for explorer.exe, Windows' file manager, which does not exist off Windows. The
// download centre's 打开下载目录 starts it with a folder: it lists the folder's files on its
// console and hands the folder on to xdg-open where that exists.
using System;
using System.Diagnostics;
using System.IO;

namespace Explorer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The caller passes the folder unquoted, so a name with spaces arrives in parts.
            string folder = string.Join(" ", args);
            if (!Directory.Exists(folder))
            {
                Console.Error.WriteLine("explorer: no folder " + folder);
                return 1;
            }
            Console.WriteLine(folder);
            foreach (string entry in Directory.GetFileSystemEntries(folder))
            {
                Console.WriteLine("  " + Path.GetFileName(entry));
            }
            if (File.Exists("/usr/bin/xdg-open"))
            {
                Process.Start("/usr/bin/xdg-open", "\"" + folder + "\"");
            }
            return 0;
        }
    }
}
