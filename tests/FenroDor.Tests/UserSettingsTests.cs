/*
 * exercises the user-settings endpoints. Users are posted with face data given either as a file
 * path or as a data URI, then read back, and each user's monitored apps are replaced. postUser and
 * postApps build the request bodies. Results are checked through the userdata endpoints, the files
 * in Helper.SETTINGS_FOLDER_PATH and the Fenlebex process that a relaunch starts. All classes in
 * the collection share one host and database, so each test uses its own e-mail addresses, and the
 * assertions expect addresses to match whatever their case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using FenroDor.Dto;
using FenroDor.Helpers;
using FenroDor.Model;
using Xunit;

namespace FenroDor.Tests
{
    [Collection("BackEnd")]
    public class UserSettingsTests
    {
        private const string API = "fenlebex/api/usersettings/";
        private readonly HttpClient mClient;

        public UserSettingsTests(BackEndFactory factory)
        {
            mClient = factory.CreateClient();
        }

        /// <summary>
        /// faceDataType 0 sends faceData as a file path and 1 sends it as a data URI; every post
        /// asks for a relaunch and carries one user whose loginID is the e-mail.
        /// </summary>
        private Task<HttpResponseMessage> postUser(string eMail, int faceDataType, string faceData)
        {
            return mClient.PostAsJsonAsync(API, new
            {
                faceDataType,
                relaunchApp = true,
                usersInfo = new[] { new { eMail, username = "Name of " + eMail, loginID = eMail, faceData } }
            });
        }

        /// <summary>
        /// every name becomes an executablePath under /opt, for example "third.exe" gives
        /// "/opt/third.exe".
        /// </summary>
        private Task<HttpResponseMessage> postApps(string userId, params string[] names)
        {
            return mClient.PostAsJsonAsync(API + "appsettings", new
            {
                userId,
                monitorOn = true,
                monitoredApps = names.Select(name => new { executableName = name, executablePath = "/opt/" + name })
            });
        }

        [Fact]
        public async Task StartsAndListsNoUsersOnEmptyDatabase()
        {
            using (var db = new FenleBexDbContext())
            {
                // with the database deleted, the users list must still answer 200 with an empty
                // JSON array.
                db.Database.EnsureDeleted();
            }

            var response = await mClient.GetAsync(API + "userdata/users");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("[]", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PostedUsersAreStoredWithFaceImagesAndTheAppRestarts()
        {
            BackEndFactory.StopApps();
            var facePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            // the same bytes are written to a file and encoded as a data URI, so both users must
            // read back the same FaceImage. This shows that the file path is read and turned into
            // a PNG data URI.
            var faceBytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            File.WriteAllBytes(facePath, faceBytes);
            var faceUri = "data:image/png;base64," + Convert.ToBase64String(faceBytes);

            var fromFile = await postUser("File.User@Example.com", 0, facePath);
            var fromStream = await postUser("stream.user@example.com", 1, faceUri);

            Assert.Equal(UserSettingsUpdateResponseCode.SUCCESS, (await fromFile.Content.ReadFromJsonAsync<UserSettingsUpdateResDto>()).ReturnCode);
            Assert.Equal(UserSettingsUpdateResponseCode.SUCCESS, (await fromStream.Content.ReadFromJsonAsync<UserSettingsUpdateResDto>()).ReturnCode);
            var users = await mClient.GetFromJsonAsync<List<UserDispDto>>(API + "userdata/users");
            Assert.Equal(faceUri, users.Single(u => u.Email == "File.User@Example.com").FaceImage);
            Assert.Equal(faceUri, users.Single(u => u.Email == "stream.user@example.com").FaceImage);
            // the posted face file is copied into the settings folder under its own name, next to
            // a settings_*.json file.
            var stored = Directory.GetFiles(Helper.SETTINGS_FOLDER_PATH).Select(Path.GetFileName).ToList();
            Assert.Contains(Path.GetFileName(facePath), stored);
            Assert.Contains(stored, name => name.StartsWith("settings_") && name.EndsWith(".json"));
            // StopApps ran before the posts, so a running Fenlebex shows that relaunchApp started
            // it.
            Assert.True(BackEndFactory.WaitForApp());
        }

        [Fact]
        public async Task UpdatedUserKeepsOneRowWhateverTheCase()
        {
            await postUser("case.user@example.com", 1, "data:image/png;base64,AAAA");
            // the same address again, differing only in case, with a new face.
            await postUser("CASE.User@example.com", 1, "data:image/png;base64,BBBB");

            var users = await mClient.GetFromJsonAsync<List<UserDispDto>>(API + "userdata/users");
            var user = await mClient.PostAsJsonAsync(API + "userdata/user", new { id = "Case.User@Example.COM" });
            var unknown = await mClient.PostAsJsonAsync(API + "userdata/user", new { id = "nobody@example.com" });

            // only one row exists for both casings. The lookup uses a third casing, still finds
            // it, and returns the first posted spelling with the newer face; an unknown id answers
            // 204.
            Assert.Single(users, u => u.Email.ToLower() == "case.user@example.com");
            var found = await user.Content.ReadFromJsonAsync<UserDispDto>();
            Assert.Equal("case.user@example.com", found.Email);
            Assert.Equal("data:image/png;base64,BBBB", found.FaceImage);
            Assert.Equal(HttpStatusCode.NoContent, unknown.StatusCode);
        }

        [Fact]
        public async Task InvalidSettingsAnswer422WithTheirCode()
        {
            var noUsers = await mClient.PostAsJsonAsync(API, new { faceDataType = 0 });
            var noName = await mClient.PostAsJsonAsync(API, new
            {
                faceDataType = 1,
                usersInfo = new[] { new { eMail = "x@example.com", username = "", loginID = "x" } }
            });
            // type 0 with a path that does not exist must fail with ERROR_PATH_NOT_FOUND.
            var noFile = await postUser("x@example.com", 0, "/no/such/face.png");

            Assert.Equal(422, (int) noUsers.StatusCode);
            Assert.Contains("ERROR_USER_INFO_NOT_FOUND", await noUsers.Content.ReadAsStringAsync());
            Assert.Equal(422, (int) noName.StatusCode);
            Assert.Contains("ERROR_ARGUMENT_USER_INVALID", await noName.Content.ReadAsStringAsync());
            Assert.Equal(422, (int) noFile.StatusCode);
            Assert.Contains("ERROR_PATH_NOT_FOUND", await noFile.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AppSettingsReplaceTheUsersApps()
        {
            await postUser("Apps.User@Example.com", 1, "data:image/png;base64,AAAA");
            // the user post relaunched the app; stopping it here lets the final WaitForApp show
            // that the apps post started it again.
            BackEndFactory.StopApps();

            await postApps("apps.user@example.com", "first.exe", "second.exe");
            // the second post replaces the list instead of adding to it, so only third.exe
            // remains.
            var response = await postApps("apps.user@example.com", "third.exe");

            Assert.Equal(AppSettingsUpdateResponseCode.SUCCESS, (await response.Content.ReadFromJsonAsync<AppSettingsUpdateResDto>()).ReturnCode);
            var apps = await mClient.PostAsJsonAsync(API + "userdata/user/apps", new { id = "Apps.User@example.com" });
            var app = Assert.Single(await apps.Content.ReadFromJsonAsync<List<MonitorAppInfo>>());
            Assert.Equal("third.exe", app.ExecutableName);
            Assert.Equal("/opt/third.exe", app.ExecutablePath);
            // the new list is also written to MonitorApps.json in the settings folder.
            Assert.Contains("third.exe", File.ReadAllText(Path.Combine(Helper.SETTINGS_FOLDER_PATH, "MonitorApps.json")));
            Assert.True(BackEndFactory.WaitForApp());
        }

        [Fact]
        public async Task AppSettingsForUnknownUserFail()
        {
            // nothing is stored for a user that was never posted, so the apps lookup answers an
            // empty array.
            var response = await postApps("unknown.user@example.com", "first.exe");
            var apps = await mClient.PostAsJsonAsync(API + "userdata/user/apps", new { id = "unknown.user@example.com" });

            var result = await response.Content.ReadFromJsonAsync<AppSettingsUpdateResDto>();
            Assert.Equal(AppSettingsUpdateResponseCode.ERROR_SAVE_SETTINGS_FAILED, result.ReturnCode);
            Assert.Equal("Failed to save app settings", result.Description);
            Assert.Equal("[]", await apps.Content.ReadAsStringAsync());
        }
    }
}
