// Stand-in for IWshRuntimeLibrary, the Windows Script Host's COM library (Windows only; no registry serves it).
// Written from its caller in 002_Monitor (Monitor.clsFileManager): WshShell.CreateShortcut and the IWshShortcut
// fields it sets. Save() writes those fields to the shortcut's path as plain "Name=value" lines.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// A shortcut to be saved at pPathLink; nothing is written until Save().
        /// </summary>
        public object CreateShortcut(string pPathLink)
        {
            return new clsWshShortcut(pPathLink);
        }
    }

    internal class clsWshShortcut : IWshShortcut
    {
        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string WorkingDirectory { get; set; }

        public clsWshShortcut(string pPathLink)
        {
            FullName = pPathLink;
        }

        public void Save()
        {
            File.WriteAllLines(FullName, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "Description=" + Description,
                "IconLocation=" + IconLocation,
                "WorkingDirectory=" + WorkingDirectory
            });
        }
    }
}
