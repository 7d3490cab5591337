using System;
using Microsoft.Win32;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The file association of an extension (".apk") with the program, in the classes root of
    /// the registry: ".apk" names the type "QualaRix.apk", whose open command runs the exe with
    /// the file.
    /// </summary>
    public class RegistryHelper
    {
        public static void SaveReg(string exePath, string extension)
        {
            string type = "QualaRix" + extension;
            using (RegistryKey ext = Registry.ClassesRoot.CreateSubKey(extension))
            {
                ext.SetValue("", type);
            }
            using (RegistryKey command = Registry.ClassesRoot.CreateSubKey(type + "\\shell\\open\\command"))
            {
                command.SetValue("", "\"" + exePath + "\" \"%1\"");
            }
        }

        public static void DelReg(string extension)
        {
            string type = "QualaRix" + extension;
            Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
            Registry.ClassesRoot.DeleteSubKeyTree(type, false);
        }
    }
}
