/*
 * Starts, stops and restarts the Fenlebex executable through Helper, reducing each outcome to 0
 * for success or -1 for failure. Restart launches only after a successful stop, and no method
 * waits for a launched process to finish.
 */
using System;
using FenroDor.Helpers;
using FenroDor.Model;

namespace FenroDor.Services
{
    public class AdminRepository : IAdminRepository
    {
        public int RestartFenleBexApp()
        {
            var returnStatus = Helper.StopProcess("Fenlebex");
            // A failed stop returns -1 at once, without launching.
            if (returnStatus == 0)
            {
                var appPath = Helper.GetFenleBexAppPath();
                // An empty argument string leaves the app started with no command-line arguments.
                var launchProc = Helper.StartProcess(appPath, "");
                if (launchProc == null)
                {
                    returnStatus = -1;
                }
            }
            return returnStatus;
        }

        public int StartFenleBexApp()
        {
            var returnStatus = 0;
            var appPath = Helper.GetFenleBexAppPath();
            var launchProc = Helper.StartProcess(appPath, "");
            if (launchProc == null)
            {
                returnStatus = -1;
            }

            return returnStatus;
        }

        public int StopFenleBexApp()
        {
            var returnStatus = 0;
            try
            {
                // StopProcess already catches its own exceptions, so its return code is what
                // normally comes back here.
                returnStatus = Helper.StopProcess("Fenlebex");
            }
            catch (Exception)
            {
                returnStatus = -1;
            }
            
            return returnStatus;
        }
    }
}
