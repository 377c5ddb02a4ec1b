/*
 * Reads the registration ID from the licensing library and applies a license by handing it to the
 * Fenlebex executable. Activation stops any running instance, writes the license details as JSON
 * to license.lic in the settings folder, runs the app with argument 2 and blocks until it exits,
 * taking its exit code as the result. An instance that was running beforehand is relaunched only
 * when that code is 0.
 */
using System.Diagnostics;
using System.IO;
using Ekc;
using Newtonsoft.Json;
using FenroDor.Dto;
using FenroDor.Helpers;

namespace FenroDor.Services
{
    public class LicenseRepository : ILicenseRepository
    {
        /// <summary>
        /// Returns an empty string if the key service cannot be opened or the license key fails to
        /// initialize; after a system-change error the license is rebuilt but the result is still
        /// empty. The service is closed whenever it was opened.
        /// </summary>
        public string GetRegistrationID()
        {
            var registrationId = "";
            var appPath = Helper.GetFenleBexAppPath();
            var keyCheck = new KeyCheck(0u, 0, 0, 0, "<LICENSE_SERVICE_KEY>", appPath);
            if (keyCheck.OpenKeySrv(0))
            {
                if (!keyCheck.InitLicKey())
                {
                    if (keyCheck.ErrType == KeyCheck.TErrType.errSystemChange)
                    {
                        keyCheck.RemakeLicense();
                    }
                }
                else
                {
                    registrationId = keyCheck.RegistrationID;
                }

                keyCheck.CloseKeySrv(0);
            }

            return registrationId;
        }

        public int ActivateLicense(LicenseInfoDto licenseInfo)
        {
            var returnStatus = 0;
            var appPath = Helper.GetFenleBexAppPath();
            var wasRunning = false;
            // Remembers whether the app was running, which alone decides the relaunch after a
            // successful activation.
            var appProcess = Process.GetProcessesByName("Fenlebex");
            if (appProcess.Length > 0)
            {
                wasRunning = true;
                returnStatus = Helper.StopProcess("Fenlebex");
            }

            // A failed stop skips writing the license and returns -1.
            if (returnStatus == 0)
            {
                var licenseInfoJson = JsonConvert.SerializeObject(licenseInfo);
                var filePath = Helper.SETTINGS_FOLDER_PATH + Path.DirectorySeparatorChar + "license.lic";
                using (var outputFile = new StreamWriter(filePath))
                {
                    outputFile.Write(licenseInfoJson);
                }

                // Argument 2 is the number that UserSettingsRepository's LicenseModeApply launch
                // mode also converts to.
                var launchProc = Helper.StartProcess(appPath, "2");
                if (launchProc == null)
                {
                    returnStatus = -1;
                }
                else
                {
                    // Polls every 200 ms with no timeout, so the request blocks for as long as the
                    // app runs.
                    while (!launchProc.HasExited)
                    {
                        System.Threading.Thread.Sleep(200);
                    }

                    returnStatus = launchProc.ExitCode;
                    if (returnStatus == 0 && wasRunning)
                    {
                        // The relaunch gets no arguments, and its Process is not checked, so it
                        // does not change the returned code.
                        var restartProc = new Process();
                        restartProc.StartInfo.FileName = appPath;
                        restartProc.Start();
                    }
                }
            }

            return returnStatus;
        }
    }
}
