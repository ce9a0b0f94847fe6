/*
 * Builds paths under the user's local application data AutoMate folder for preferences, temp files
 * and the designer cache, and creates each folder as it is asked for. The Task Builder path comes
 * from an environment variable, or else sits beside the running program.
 */
using System;
using System.IO;

namespace AutoMate.SMC.Managers
{
    // Where the client keeps its files: under the user's local application data.
    public static class InfoManager
    {
        /// <summary>
        /// CreateDirectory does nothing when the folder exists, so every call returns a folder that
        /// is there. For example, "Temp" gives LocalApplicationData\AutoMate\Temp.
        /// </summary>
        private static string GetLocalPath(string Folder)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AutoMate", Folder);
            Directory.CreateDirectory(path);
            return path;
        }
        public static string GetDefaultWFDDesktopUserPrefsPath()
        {
            return GetLocalPath("Workflow Designer");
        }
        public static string GetDefaultWFDDesktopUserPrefsName()
        {
            return "DesktopUserPrefs.xml";
        }
        public static string GetDefaultWFDDesktopUserPrefsPathAndName()
        {
            // Going through GetDefaultWFDDesktopUserPrefsPath means the folder is created even
            // when only the full file name is wanted.
            return Path.Combine(GetDefaultWFDDesktopUserPrefsPath(), GetDefaultWFDDesktopUserPrefsName());
        }
        public static string GetUsersTempPath()
        {
            return GetLocalPath("Temp");
        }
        public static string GetWorkflowDesignerCachePath()
        {
            // Unlike the other paths, this one ends in a separator, so callers can append a file
            // name directly.
            return GetLocalPath("Workflow Designer Cache") + Path.DirectorySeparatorChar;
        }
        // The Task Builder: the setting AUTOMATE_TASKBUILDER, else beside this program.
        public static string GetTaskBuilderPath()
        {
            string path = Environment.GetEnvironmentVariable("AUTOMATE_TASKBUILDER");
            // An empty value counts as unset.
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoMate.TaskBuilder.exe");
            return path;
        }
    }
}
