/*
 * Stores users and their monitored apps in the SQLite database and in JSON files in the shared
 * settings folder, then restarts the Fenlebex executable in a matching launch mode. The
 * constructor makes sure the database exists before any query. User updates copy each face image
 * into the settings folder, upsert users by case-insensitive email and write a timestamped user
 * list; app updates replace a user's restricted apps and overwrite MonitorApps.json. Both restart
 * the app on a background thread kept in a field, joining the previous one first, so restarts
 * through one instance never overlap. UpdateSettings does not call ValidateSettings, so callers
 * must validate first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using MimeKit;
using Newtonsoft.Json;
using FenroDor.Dto;
using FenroDor.Helpers;

namespace FenroDor.Services
{
    public class UserSettingsRepository : IUserSettingsRepository
    {
        private const string MONITOR_APPS_SETTINGS_FILE_NAME = "MonitorApps.json";

        /// <summary>
        /// Runs on every construction, once per request under the scoped registration;
        /// EnsureCreated builds the database and tables only when the database does not exist yet,
        /// leaving an existing schema unchanged.
        /// </summary>
        public UserSettingsRepository()
        {
            using (var db = new Model.FenleBexDbContext())
            {
                db.Database.EnsureCreated();
            }
        }

        /// <summary>
        /// Maps a .jpg, .jpeg or .png extension, in any letter case, to the data-URI prefix for
        /// that image type; any other extension gets an empty prefix, leaving bare base64. For
        /// example, Face.JPG yields data:image/jpeg;base64,.
        /// </summary>
        private string getTypeMarkerForBase64(string filePath)
        {
            string typeMarker = null;
            var ext = Path.GetExtension(filePath).ToLower();
            if (ext == ".jpeg" || ext == ".jpg")
            {
                typeMarker = "data:image/jpeg;base64,";
            }
            else if(ext == ".png")
            {
                typeMarker = "data:image/png;base64,";
            }
            else
            {
                typeMarker = "";
            }

            return typeMarker;
        }
        
        /// <summary>
        /// Expects a non-null UsersInfo and, in path mode, existing files, as ValidateSettings
        /// checks; otherwise it throws part way, after some images may already be copied. All user
        /// rows are saved by one SaveChanges after the loop, so a throw before it saves none of
        /// them.
        /// </summary>
        private void storeSettingsForApp(UserSettingsDto settings)
        {
            // Copies one user's face image into the settings folder and returns the copy's path.
            // In stream mode the data URI is first decoded to a temporary file named with the MIME
            // subtype as extension; otherwise FaceData is itself the path to copy, since
            // DATA_TYPE_PATH and DATA_TYPE_FILE share the value 0.
            string getDestFaceDataPath(string faceData, string settingsFolderIn, FaceDataTypeEnum dataType)
            {
                var faceImageFileName = "";
                if (dataType == FaceDataTypeEnum.DATA_TYPE_STREAM)
                {
                    var fileExtension = "";
                    // The extension is the text between data:image/ and the next semicolon, so
                    // data:image/png;base64,AAAA gives png; without the marker it stays empty.
                    var loc = faceData.IndexOf("data:image/", StringComparison.Ordinal);
                    if (loc > -1)
                    {
                        var extLoc = faceData.IndexOf(";", loc + 1, StringComparison.Ordinal);
                        fileExtension = faceData.Substring(loc + "data:image/".Length, (extLoc - (loc + "data:image/".Length)));
                    }

                    // The lazy type group stops at the first comma, so data is everything after
                    // it, the base64 payload; with no match the payload is empty and decodes to
                    // zero bytes.
                    var regex = new Regex(@"data:image/(?<type>.+?),(?<data>.+)");
                    var base64Data = regex.Match(faceData).Groups["data"].Value;
                    var faceImageRawContent = Convert.FromBase64String(base64Data);

                    // GetTempFileName creates an empty file; it is deleted because only its unique
                    // name is wanted, with the extension appended, e.g. tmp1A2B.tmp becomes
                    // tmp1A2B.tmp.png.
                    var file = Path.GetTempFileName();
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }

                    faceImageFileName = file + "." + fileExtension;
                    using (var writer = new BinaryWriter(File.Open(faceImageFileName, FileMode.Create)))
                    {
                        writer.Write(faceImageRawContent);
                    }
                }
                else
                {
                    faceImageFileName = faceData;
                }

                var finfo = new FileInfo(faceImageFileName);
                // Only the file name is kept, so two sources with the same name in different
                // folders map to one destination and the later replaces the earlier.
                var destFilePath = settingsFolderIn + Path.DirectorySeparatorChar + finfo.Name;

                // File.Copy without the overwrite flag throws if the destination exists, hence the
                // delete first.
                if (File.Exists(destFilePath))
                {
                    File.Delete(destFilePath);
                }

                File.Copy(faceImageFileName, destFilePath);

                return destFilePath;
            }

            var appUserConfig = new FenleBexAppUserConfigDto();
            using (var db = new Model.FenleBexDbContext())
            {
                foreach (var userInfo in settings.UsersInfo)
                {
                    // FaceDataSrcPath keeps the caller's FaceData as received, which in stream
                    // mode is the data URI itself rather than a path.
                    var fenlebexUserInfo = new FenleBexUserInfo()
                    {
                        LoginID = userInfo.LoginID,
                        UserName = userInfo.Username,
                        FaceDataSrcPath = userInfo.FaceData,
                        FaceDataDestPath = getDestFaceDataPath(userInfo.FaceData,
                            Helper.SETTINGS_FOLDER_PATH, settings.FaceDataType)
                    };
                    // The database always receives a string: in path mode the file is read and
                    // base64-encoded with a type prefix, in stream mode the received data URI is
                    // stored as it is.
                    var faceData = userInfo.FaceData;
                    if (settings.FaceDataType == FaceDataTypeEnum.DATA_TYPE_FILE)
                    {
                        var imageByteArray = File.ReadAllBytes(userInfo.FaceData);
                        faceData = Convert.ToBase64String(imageByteArray);
                        var typeMarker = getTypeMarkerForBase64(userInfo.FaceData);
                        faceData = typeMarker + faceData;
                    }

                    // Both emails are lowercased and compared in memory; AsEnumerable loads every
                    // user row, so the match runs client-side, not in SQLite.
                    var isUserAlreadyRegistered =
                        db.Users.AsEnumerable().Any(user =>
                            string.Compare(user.UserEMailID.ToLower(), userInfo.EMail.ToLower(),
                                StringComparison.Ordinal) == 0);
                    if (isUserAlreadyRegistered)
                    {
                        // Edits the tracked entity in place; the SaveChanges after the loop writes
                        // it.
                        var curUser = db.Users.AsEnumerable().First(
                            user => string.Compare(user.UserEMailID.ToLower(), userInfo.EMail.ToLower(),
                                StringComparison.Ordinal) == 0);
                        curUser.FaceImage = faceData;
                        curUser.Name = userInfo.Username;
                        curUser.LoginId = userInfo.LoginID;
                    }
                    else
                    {
                        // The email keeps the caller's letter case; later lookups lowercase both
                        // sides before comparing.
                        var newUser = new Model.User()
                        {
                            UserEMailID = userInfo.EMail,
                            Name = userInfo.Username,
                            FaceImage = faceData,
                            LoginId = userInfo.LoginID
                        };
                        db.Users.Add(newUser);
                    }

                    appUserConfig.Users.Add(fenlebexUserInfo);
                }

                // EF Core runs this single SaveChanges in one transaction, so all users are
                // written together or not at all.
                db.SaveChanges();
            }

            var fenleBexUserSettingsJsonStr = JsonConvert.SerializeObject(appUserConfig);
            // The local-time name, precise to the millisecond, makes each update add a new file
            // instead of replacing an earlier one.
            var filePath = Helper.SETTINGS_FOLDER_PATH + Path.DirectorySeparatorChar + "settings_" +
                           DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".json";
            using (var outputFile = new StreamWriter(filePath))
            {
                outputFile.Write(fenleBexUserSettingsJsonStr);
            }
        }

        /// <summary>
        /// Stores the settings, then restarts the app in ServiceMode on a background thread and
        /// returns at once with the default success reply; errors while storing propagate as
        /// exceptions, and the launch outcome is not reported.
        /// </summary>
        public UserSettingsUpdateResDto UpdateSettings(UserSettingsDto settings)
        {
            var userSettingsRes = new UserSettingsUpdateResDto();
            storeSettingsForApp(settings);

            // Joining the previous launch thread keeps two launches from killing and starting the
            // app at once; that thread ends once the new process has started, not when it exits.
            fenleBexLaunchThread?.Join();
            fenleBexLaunchThread = new Thread(fenleBexLaunchProc);
            fenleBexLaunchThread.Start(LaunchMode.ServiceMode);
            return userSettingsRes;
        }
        
        /// <summary>
        /// Each mode reaches the app as its integer value on the command line: UserMode 0,
        /// ServiceMode 1, LicenseModeApply 2.
        /// </summary>
        private enum LaunchMode
        {
            UserMode,
            ServiceMode,
            LicenseModeApply
        }
        
        /// <summary>
        /// Most recent launch thread of this instance; null until the first update.
        /// </summary>
        Thread fenleBexLaunchThread = null;
        /// <summary>
        /// Runs on the launch thread: kills the first running Fenlebex process, polls every 100 ms
        /// until it has exited, then starts the executable with the mode number as its only
        /// argument.
        /// </summary>
        private void fenleBexLaunchProc(object launchModeIn)
        {
            LaunchMode launchMode = (LaunchMode) launchModeIn;
            var appPath = Helper.GetFenleBexAppPath();
            var appProcess = Process.GetProcessesByName("Fenlebex");
            if (appProcess.Length > 0)
            {
                appProcess[0].Kill();
                while (!appProcess[0].HasExited)
                {
                    Thread.Sleep(100);
                }
            }
            
            var proc = new Process();
            proc.StartInfo.FileName = appPath;
            // For example, ServiceMode becomes the argument "1".
            proc.StartInfo.Arguments = Convert.ToString((int) launchMode);
            proc.Start();
        }

        /// <summary>
        /// A null user list gives ERROR_USER_INFO_NOT_FOUND, and an empty list passes as SUCCESS.
        /// Otherwise it checks, in order, that every user has a username and login ID and, in path
        /// mode, that every FaceData names an existing file; the first failing check sets the code.
        /// Emails and stream-mode data are not checked.
        /// </summary>
        public (bool returnValue, UserSettingsUpdateResponseCode returnCode) ValidateSettings(UserSettingsDto settings)
        {
            var bSettingsValid = true;
            var returnCode = UserSettingsUpdateResponseCode.SUCCESS;

            if (settings.UsersInfo == null)
            {
                bSettingsValid = false;
                returnCode = UserSettingsUpdateResponseCode.ERROR_USER_INFO_NOT_FOUND;
            }
            else if (settings.UsersInfo.Count > 0)
            {
                if (settings.UsersInfo.Any(userInfo => string.IsNullOrEmpty(userInfo.Username) || string.IsNullOrEmpty(userInfo.LoginID)))
                {
                    bSettingsValid = false;
                    returnCode = UserSettingsUpdateResponseCode.ERROR_ARGUMENT_USER_INVALID;
                }
                else if (settings.FaceDataType == FaceDataTypeEnum.DATA_TYPE_FILE)
                {
                    if (settings.UsersInfo.Any(userInfo => string.IsNullOrEmpty(userInfo.FaceData)
                                                           || !File.Exists(userInfo.FaceData)))
                    {
                        bSettingsValid = false;
                        returnCode = UserSettingsUpdateResponseCode.ERROR_PATH_NOT_FOUND;
                    }
                }
            }

            return (bSettingsValid, returnCode);
        }

        /// <summary>
        /// Replaces the user's restricted apps in the database, rewrites MonitorApps.json with the
        /// whole request, then restarts the app in UserMode. Any exception, such as an unknown or
        /// null UserId, is logged and returned as ERROR_SAVE_SETTINGS_FAILED; steps already done
        /// are not undone, so the old apps may be deleted with no new ones saved.
        /// </summary>
        public AppSettingsUpdateResDto UpdateAppSettings(AppSettingsDto appSettings)
        {
            var appSettingsRes = new AppSettingsUpdateResDto();
            var appSettingsJsonStr = JsonConvert.SerializeObject(appSettings);
            var appSettingsFilePath = Helper.SETTINGS_FOLDER_PATH + Path.DirectorySeparatorChar + MONITOR_APPS_SETTINGS_FILE_NAME;
            try
            {
                using (var db = new Model.FenleBexDbContext())
                {
                    // The interpolated value goes to SQLite as a parameter, not literal text; the
                    // delete matches UserId case-insensitively and takes effect on execution,
                    // without waiting for SaveChanges.
                    db.Database.ExecuteSqlInterpolated($"Delete from RestrictedApp where lower(UserId) = {appSettings.UserId.ToLower()}");
                    db.SaveChanges();
                }

                // The user is loaded in a second context after the delete, so RestrictedApps holds
                // only the apps added below.
                using (var db = new Model.FenleBexDbContext())
                {
                    // First throws for an unknown email, which sends control to the catch before
                    // anything is added.
                    var curUser = db.Users.Include(u => u.RestrictedApps).AsEnumerable()
                        .First(user => string.Compare(user.UserEMailID.ToLower(), appSettings.UserId.ToLower(),
                            StringComparison.Ordinal) == 0);

                    foreach (var app in appSettings.MonitoredApps)
                    {
                        curUser.RestrictedApps.Add(new Model.RestrictedApp()
                        {
                            AppName = app.ExecutableName,
                            AppPath = app.ExecutablePath
                        });
                    }

                    db.SaveChanges();
                }

                if (File.Exists(appSettingsFilePath))
                {
                    File.Delete(appSettingsFilePath);
                }

                using (var outputFile = new StreamWriter(appSettingsFilePath))
                {
                    outputFile.Write(appSettingsJsonStr);
                }

                // Same join-then-start sequence as UpdateSettings, here with UserMode.
                fenleBexLaunchThread?.Join();
                fenleBexLaunchThread = new Thread(fenleBexLaunchProc);
                fenleBexLaunchThread.Start(LaunchMode.UserMode);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                appSettingsRes.ReturnCode = AppSettingsUpdateResponseCode.ERROR_SAVE_SETTINGS_FAILED;
                appSettingsRes.Description = "Failed to save app settings";
            }
            
            return appSettingsRes;
        }

        /// <summary>
        /// Returns every stored user with face data; unlike the single-user lookups, errors are
        /// logged and rethrown.
        /// </summary>
        public List<UserDispDto> GetUsers()
        {
            var users = new List<UserDispDto>();

            try
            {
                using (var db = new Model.FenleBexDbContext())
                {
                    var dbUsers = db.Users.ToList();
                    foreach (var user in dbUsers)
                    {
                        var userDispDto = new UserDispDto()
                        {
                            Email = user.UserEMailID,
                            Name = user.Name,
                            FaceImage = user.FaceImage
                        };
                        users.Add(userDispDto);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            return users;
        }

        /// <summary>
        /// First throws when no email matches, so dbUser is never null inside the block; a missing
        /// user or null email ends in the catch and returns null.
        /// </summary>
        public UserDispDto GetUser(string userEmailId)
        {
            UserDispDto userDispDto = null;
            try
            {
                using (var db = new Model.FenleBexDbContext())
                {
                    var dbUser = db.Users.AsEnumerable().First(
                        curUser => string.Compare(curUser.UserEMailID.ToLower(), userEmailId.ToLower(),
                            StringComparison.Ordinal) == 0);
                    if (dbUser != null)
                    {
                        userDispDto = new UserDispDto();
                        userDispDto.Email = dbUser.UserEMailID;
                        userDispDto.Name = dbUser.Name;
                        userDispDto.FaceImage = dbUser.FaceImage;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return userDispDto;
        }

        /// <summary>
        /// Returns an empty list when the user is missing or has no apps, because First's exception
        /// is caught and logged.
        /// </summary>
        public List<MonitorAppInfo> GetUserApps(string userEmailId)
        {
            var availableApps = new List<MonitorAppInfo>();
            try
            {
                using (var db = new Model.FenleBexDbContext())
                {
                    // Include loads the restricted apps in the same query, so the navigation list
                    // is filled.
                    var dbUser = db.Users.Include(u => u.RestrictedApps).AsEnumerable()
                        .First(curUser => string.Compare(curUser.UserEMailID.ToLower(), userEmailId.ToLower(),
                            StringComparison.Ordinal) == 0);

                    if(dbUser != null && dbUser.RestrictedApps != null)
                    {
                        foreach (var app in dbUser.RestrictedApps)
                        {
                            availableApps.Add(new MonitorAppInfo()
                            {
                                ExecutablePath = app.AppPath,
                                ExecutableName = app.AppName
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return availableApps;
        }
    }
}
