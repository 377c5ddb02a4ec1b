/*
 * Supplies the shared settings folder, the location of the Fenlebex executable relative to this
 * service, and helpers to kill and launch processes. The static constructor computes the folder
 * once and creates it, so the first use of SETTINGS_FOLDER_PATH, for instance by the database
 * context, finds it present. The process helpers report failure by return value instead of
 * exceptions: -1 from StopProcess, null from StartProcess.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FenroDor.Helpers
{
    public class Helper
    {
        private const string SETTINGS_FOLDER_NAME = "FenleBex\\SettingsReceived";
        public static readonly string SETTINGS_FOLDER_PATH;
        private static readonly string FenleBexAppLeafFolderName;
        private static readonly string FenleBexAppName;

        static Helper()
        {
            FenleBexAppLeafFolderName = "bin";
            FenleBexAppName = "Fenlebex.exe";
            
            // Takes the parent of the roaming application-data folder, and on OS major version 6
            // or later one more level up; for A\B\C that gives A\B, then A.
            var programFilesPath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
            if (Environment.OSVersion.Version.Major >= 6)
            {
                programFilesPath = Directory.GetParent(programFilesPath).ToString();
            }
            // The settings folder is a fixed relative path beneath that base, joined with Windows
            // separators.
            SETTINGS_FOLDER_PATH = programFilesPath + Path.DirectorySeparatorChar + SETTINGS_FOLDER_NAME;

            if (!Directory.Exists(SETTINGS_FOLDER_PATH))
            {
                Directory.CreateDirectory(SETTINGS_FOLDER_PATH);
            }
        }

        public static string GetFenleBexAppPath()
        {
            var admConsolePath = AppDomain.CurrentDomain.BaseDirectory;
            // Goes two folders up from this service's base directory and into bin; a base of
            // R\svc\out\ yields R\bin\Fenlebex.exe.
            var appFolderPath = Path.GetFullPath(admConsolePath + ".." + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar);
            return appFolderPath + FenleBexAppLeafFolderName + Path.DirectorySeparatorChar + FenleBexAppName;
        }

        /// <summary>
        /// Takes a name without extension, as GetProcessesByName expects. Returns 0 when nothing by
        /// that name runs or the first match has exited after Kill, and -1 if killing or waiting
        /// throws. Only the first match is killed, and the 100 ms poll has no timeout.
        /// </summary>
        public static int StopProcess(string procName)
        {
            var returncode = 0;
            try
            {
                var appProcess = Process.GetProcessesByName(procName);
                if (appProcess.Length > 0)
                {
                    appProcess[0].Kill();
                    while (!appProcess[0].HasExited)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            catch (Exception)
            {
                returncode = -1;      
            }
            
            return returncode;
        }

        /// <summary>
        /// Returns the started process, or null when Start reports no new process or throws; empty
        /// arguments are left unset.
        /// </summary>
        public static Process StartProcess(string executablePath, string arguments)
        {
            var launchProcess = new Process();
            try
            {
                launchProcess.StartInfo.FileName = executablePath;
                if (!string.IsNullOrEmpty(arguments))
                {
                    launchProcess.StartInfo.Arguments = arguments;
                }

                var status = launchProcess.Start();
                if (!status)
                {
                    launchProcess = null;
                }
            }
            catch (Exception)
            {
                launchProcess = null;
            }

            return launchProcess;
        }
    }
}
