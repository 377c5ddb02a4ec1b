/*
 * Carries a user's monitored executables to the settings service, which stores them as restricted
 * apps and writes the whole object to a JSON file, plus the reply for that save.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace FenroDor.Dto
{
    public class MonitorAppInfo
    {
        public string ExecutableName { get; set; }
        public string ExecutablePath { get; set; }
    }

    public class AppSettingsDto
    {
        public string UserId { get; set; }
        public bool MonitorOn { get; set; }
        public List<MonitorAppInfo> MonitoredApps { get; set; }
    }

    public class AppSettingsUpdateResDto
    {
        public AppSettingsUpdateResponseCode ReturnCode { get; set; }
        /// <summary>
        /// This default text stays unless saving fails.
        /// </summary>
        public string Description { get; set; } = "App settings successfully received.";
    }
}
