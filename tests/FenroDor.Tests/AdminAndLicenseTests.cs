/*
 * drives the back end's admin and licence endpoints over HTTP and checks what they leave behind:
 * processes named Fenlebex on this machine and files in Helper.SETTINGS_FOLDER_PATH. Tests that
 * care whether the app runs first kill every Fenlebex process with StopApps, then post startapp
 * and poll with WaitForApp, which waits up to about ten seconds (100 tries, 100 ms apart). The
 * licence tests expect refusals, which matches the KeyCheck class shown: it returns false from
 * OpenKeySrv, InitLicKey and RemakeLicense.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using FenroDor.Helpers;
using Xunit;

namespace FenroDor.Tests
{
    /// <summary>
    /// joining the "BackEnd" collection shares one BackEndFactory, so one host, with the other test
    /// classes, and the assembly turns off parallel runs, so no other test starts or kills Fenlebex
    /// while this one counts processes.
    /// </summary>
    [Collection("BackEnd")]
    public class AdminAndLicenseTests
    {
        private readonly HttpClient mClient;

        public AdminAndLicenseTests(BackEndFactory factory)
        {
            mClient = factory.CreateClient();
        }

        /// <summary>
        /// posts with no body; any status other than 200 fails the test before the text is read.
        /// </summary>
        private async Task<string> postAdmin(string operation)
        {
            var response = await mClient.PostAsync("fenlebex/api/admin/" + operation, null);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task StartRestartAndStopTheApp()
        {
            // start from no Fenlebex process, so that the [0] below can only be the process that
            // startapp made.
            BackEndFactory.StopApps();

            Assert.Equal("Fenlebex app start successful", await postAdmin("startapp"));
            Assert.True(BackEndFactory.WaitForApp());
            var started = Process.GetProcessesByName("Fenlebex")[0].Id;
            Assert.Equal("Fenlebex app restart successful", await postAdmin("restartapp"));
            Assert.True(BackEndFactory.WaitForApp());
            // after a restart exactly one process must be left, and its different Id shows it is a
            // new process.
            var restarted = Assert.Single(Process.GetProcessesByName("Fenlebex"));
            Assert.NotEqual(started, restarted.Id);
            Assert.Equal("Fenlebex app stop successful", await postAdmin("stopapp"));
            // checked without waiting, so stopapp has to end the process before it answers.
            Assert.Empty(Process.GetProcessesByName("Fenlebex"));
            // a second stop with nothing running must answer the same success text.
            Assert.Equal("Fenlebex app stop successful", await postAdmin("stopapp"));
        }

        [Fact]
        public async Task OnlyTheConsoleMayCallCrossOrigin()
        {
            // builds the OPTIONS preflight that a browser sends before a cross-origin POST.
            HttpRequestMessage preflight(string origin)
            {
                var request = new HttpRequestMessage(HttpMethod.Options, "fenlebex/api/admin/stopapp");
                request.Headers.Add("Origin", origin);
                request.Headers.Add("Access-Control-Request-Method", "POST");
                return request;
            }

            var console = await mClient.SendAsync(preflight("http://localhost:3000"));
            var foreign = await mClient.SendAsync(preflight("http://foreign.example"));

            Assert.Equal("http://localhost:3000", Assert.Single(console.Headers.GetValues("Access-Control-Allow-Origin")));
            // the foreign origin gets no allow header at all, which makes a browser refuse the
            // call.
            Assert.False(foreign.Headers.Contains("Access-Control-Allow-Origin"));
        }

        [Fact]
        public async Task EmptyLicenseInfoIsABadRequest()
        {
            var noId = await mClient.PostAsJsonAsync("fenlebex/api/license/activatelicense",
                new { registrationID = "", licenseKey = "key" });
            // licenseKey is left out entirely rather than sent empty; it must be refused with 400
            // as well.
            var noKey = await mClient.PostAsJsonAsync("fenlebex/api/license/activatelicense",
                new { registrationID = "id" });

            Assert.Equal(HttpStatusCode.BadRequest, noId.StatusCode);
            Assert.Contains("Invalid/Empty license info sent!", await noId.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, noKey.StatusCode);
        }

        [Fact]
        public async Task RefusedActivationWritesTheLicenseAndFails()
        {
            BackEndFactory.StopApps();
            // a running app is needed so that the last assertion shows the failed activation
            // stopped it.
            await postAdmin("startapp");
            Assert.True(BackEndFactory.WaitForApp());

            var response = await mClient.PostAsJsonAsync("fenlebex/api/license/activatelicense",
                new { registrationID = "REG-1", licenseKey = "KEY-1" });

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("License activation failed!", await response.Content.ReadAsStringAsync());
            // license.lic holds both values even though activation failed, so the file is written
            // before the refused check.
            var license = File.ReadAllText(Path.Combine(Helper.SETTINGS_FOLDER_PATH, "license.lic"));
            Assert.Contains("REG-1", license);
            Assert.Contains("KEY-1", license);
            Assert.Empty(Process.GetProcessesByName("Fenlebex"));
        }

        [Fact]
        public async Task RefusedRegistrationIdFails()
        {
            var response = await mClient.GetAsync("fenlebex/api/license/getregistrationid");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("Retrieval of registration id failed!", await response.Content.ReadAsStringAsync());
        }
    }
}
