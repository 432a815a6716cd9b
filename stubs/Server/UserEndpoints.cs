// Stand-in for the MelneTix backend: the User.* endpoints (SecurityDelegate).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    public static class UserEndpoints
    {
        const int NotificationPageSize = 20;

        /// <summary>User fields only the server sets; an upsert never takes them from the client.</summary>
        static readonly string[] ServerOwned =
        {
            "Id", "Password", "PasswordHash", "HasChangedPassword", "HasAddedFace", "CreatedDate", "FcmToken", "Bytes", "Extension",
            "ProfileImageUrl", "RoleId", "Status", "IsAdmin", "IsManager", "CurrentCycleId", "TotalPaidLeaves", "TotalOptionalLeaves",
            "TotalLOP", "OrganizationId", "Organizations", "ManagerName"
        };

        static readonly string[] ImageTypes = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".heic" };
        static readonly string[] VideoTypes = { ".mp4", ".3gp", ".mov", ".m4v", ".mkv", ".webm", ".avi" };

        /// <summary>No frame is decoded from a video, so its thumbnail is a plain 8x8 grey JPEG.</summary>
        static readonly string GreyJpeg = Convert.ToBase64String(BuildGreyJpeg());

        public static void Register(Dictionary<string, Func<Call, JObject>> routes)
        {
            routes["User.Login"] = Login;
            routes["User.DeleteFcmToken"] = DeleteFcmToken;
            routes["User.GetShifts"] = c => Reply.Ok(Rows(c.Store.Table("Shifts").Where(x => x.Num("Status") == 1)));
            routes["User.CreateNewContractWorker"] = CreateNewContractWorker;
            routes["User.UpdateUserProfile"] = UpdateUserProfile;
            routes["User.GeneratePasswordCode"] = GeneratePasswordCode;
            routes["User.GetContractWorkers"] = GetContractWorkers;
            routes["User.GetContractWorkerDetails"] = c => Found(c.Store, c.Store.User(c.Body.Guid("UserId")));
            routes["User.ValidateProfile"] = ValidateProfile;
            routes["User.UpdatePassword"] = UpdatePassword;
            routes["User.AddUserFace"] = AddUserFace;
            routes["User.GetUserNotifications"] = GetUserNotifications;
            routes["User.CreateLoginHistory"] = CreateLoginHistory;
            routes["User.CheckAppVersion"] = CheckAppVersion;
            routes["User.SendDailyReport"] = SendDailyReport;
            routes["User.GetDailyReports"] = GetDailyReports;
            routes["User.GetTeamDailyReports"] = GetTeamDailyReports;
            routes["User.GetManagers"] = GetManagers;
            routes["User.CreateUser"] = CreateUser;
            routes["User.GetUser"] = GetUser;
            routes["User.DeleteUserEntry"] = DeleteUserEntry;
            routes["User.GetAllEmployees"] = GetAllEmployees;
        }

        /// <summary>Copies of rows, for a reply.</summary>
        public static JArray Rows(IEnumerable<JObject> rows)
        {
            return new JArray(rows.Select(r => r.DeepClone()));
        }

        /// <summary>The token belongs to one device, so it moves to this user from any other.</summary>
        public static void SetFcmToken(Store store, JObject user, string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            ClearFcmToken(store, token);
            user["FcmToken"] = token;
        }

        /// <summary>Takes the token off every user who has it; an empty token changes nothing.</summary>
        static void ClearFcmToken(Store store, string token)
        {
            foreach (var user in store.Table("Users").Where(u => !string.IsNullOrEmpty(token) && u.Str("FcmToken") == token))
            {
                user.Remove("FcmToken");
            }
        }

        static JObject Found(Store store, JObject user)
        {
            return user == null ? Reply.Fail("User not found.") : Reply.Ok(store.UserOut(user));
        }

        static bool Same(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>Takes the client's fields except the server-owned ones; null and empty-Guid values keep what is stored.</summary>
        static void Merge(JObject stored, JObject incoming)
        {
            var copy = (JObject)incoming.DeepClone();
            foreach (var p in copy.Properties().ToList())
            {
                if (ServerOwned.Contains(p.Name) || (p.Value.Type == JTokenType.String && (string)p.Value == Guid.Empty.ToString()))
                {
                    p.Remove();
                }
            }
            stored.Merge(copy, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Ignore });
        }

        /// <summary>The message when another user already has this email or phone number, else null.</summary>
        static string Taken(Store store, JObject user)
        {
            var id = user.Guid("Id");
            var others = store.Table("Users").Where(u => u.Guid("Id") != id).ToList();
            if (others.Any(u => Same(u.Str("Email"), user.Str("Email"))))
            {
                return "A user with this email already exists.";
            }
            return others.Any(u => Same(u.Str("PhoneNo"), user.Str("PhoneNo"))) ? "A user with this phone number already exists." : null;
        }

        /// <summary>Adds the user to the organization, with no password change, no face and the organization's current cycle.</summary>
        static JObject NewUser(Store store, JObject user, Guid orgId)
        {
            user["OrganizationId"] = orgId;
            user["HasChangedPassword"] = false;
            user["HasAddedFace"] = false;
            user["CurrentCycleId"] = store.Organization(orgId)?.Guid("CurrentCycleId") ?? Guid.Empty;
            return store.Insert("Users", user);
        }

        static string Ext(string extension)
        {
            return string.IsNullOrWhiteSpace(extension) ? "" : "." + extension.Trim().TrimStart('.').ToLowerInvariant();
        }

        /// <summary>
        /// Finds the user by email (any case) or phone number and compares the hash without regard
        /// to case. A wrong login is still HTTP 200, with Status 1 (IsAuthorized false).
        /// </summary>
        static JObject Login(Call c)
        {
            var store = c.Store;
            var name = c.Body.Str("Username");
            var user = store.Table("Users").FirstOrDefault(u => Same(u.Str("Email"), name) || Same(u.Str("PhoneNo"), name) || Same(u.Str("MobileNo"), name));
            string error = null;
            if (user == null || !Same(user.Str("PasswordHash"), c.Body.Str("PasswordHash")))
            {
                error = "Invalid username or password.";
            }
            else if (user.Status() != 1)
            {
                error = "This account is not active.";
            }
            var reply = error == null ? Reply.Ok() : Reply.Fail(error);
            reply.Remove("Data");
            reply["Status"] = error == null ? 0 : 1;
            if (error == null)
            {
                SetFcmToken(store, user, c.Body.Str("FcmToken"));
                reply["User"] = store.UserOut(user);
                reply["Organization"] = store.Organization(user.Guid("OrganizationId"))?.DeepClone();
            }
            return reply;
        }

        static JObject DeleteFcmToken(Call c)
        {
            ClearFcmToken(c.Store, c.Body.Str("FcmToken"));
            return Reply.Ok();
        }

        /// <summary>Upsert by Id. A new worker is Pending, has no role and no password, and belongs to its parent's organization.</summary>
        static JObject CreateNewContractWorker(Call c)
        {
            var store = c.Store;
            if (string.IsNullOrWhiteSpace(c.Body.Str("Name")))
            {
                return Reply.Fail("Name is required.");
            }
            var error = Taken(store, c.Body);
            if (error != null)
            {
                return Reply.Fail(error);
            }
            var user = store.User(c.Body.Guid("Id"));
            if (user == null)
            {
                var parent = store.User(c.Body.Guid("ParentId"));
                var orgId = parent?.Guid("OrganizationId") ?? c.Body.Guid("OrganizationId");
                user = NewUser(store, new JObject { ["Status"] = 0, ["RoleId"] = Guid.Empty }, orgId);
            }
            Merge(user, c.Body);
            return Reply.Ok(store.UserOut(user));
        }

        /// <summary>Saves the profile fields (an email or phone number another user has is refused); Bytes with Extension become the picture behind ProfileImageUrl.</summary>
        static JObject UpdateUserProfile(Call c)
        {
            var user = c.Store.User(c.Body.Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            var error = Taken(c.Store, c.Body);
            if (error != null)
            {
                return Reply.Fail(error);
            }
            Merge(user, c.Body);
            var bytes = c.Body.Bytes("Bytes");
            if (bytes.Length > 0)
            {
                var ext = Ext(c.Body.Str("Extension"));
                var url = c.Store.SaveFile(c.BaseUrl, "profiles/" + user.Guid("Id") + (ext == "" ? ".jpg" : ext), bytes);
                user["ProfileImageUrl"] = url + "?v=" + DateTime.UtcNow.Ticks;
            }
            return Reply.Ok(c.Store.UserOut(user));
        }

        /// <summary>No mail goes out: the reset code is stored and the message is kept in the Outbox table.</summary>
        static JObject GeneratePasswordCode(Call c)
        {
            var email = c.Body.Str("Email");
            var user = c.Store.Table("Users").FirstOrDefault(u => Same(u.Str("Email"), email));
            if (user == null)
            {
                return Reply.Fail("No account is registered with this email.");
            }
            var code = Guid.NewGuid();
            c.Store.Insert("PasswordResetCodes", new JObject { ["UserId"] = user["Id"], ["Code"] = code, ["ExpiresAt"] = DateTime.UtcNow.AddDays(1) });
            c.Store.Insert("Outbox", new JObject
            {
                ["To"] = user["Email"], ["Subject"] = "Reset your password", ["Body"] = "Your password reset code is " + code + "."
            });
            return Reply.Ok();
        }

        /// <summary>The workers (users without a role) whose ParentId is the caller.</summary>
        static JObject GetContractWorkers(Call c)
        {
            var parentId = c.Body.Guid("ParentId");
            var orgId = c.Body.Guid("OrganizationId");
            var workers = c.Store.Table("Users")
                .Where(u => u.Guid("ParentId") == parentId && u.Guid("RoleId") == Guid.Empty && (orgId == Guid.Empty || u.Guid("OrganizationId") == orgId))
                .OrderBy(u => u.Str("Name"))
                .Select(c.Store.UserOut);
            return Reply.Ok(new JArray(workers));
        }

        /// <summary>The user, or null, whose enrolled face or saved worker video has these bytes.</summary>
        static JObject FaceOwner(Store store, string hash, Guid exceptUserId)
        {
            var faceOwners = store.Table("Faces").Where(f => f.Str("Hash") == hash).Select(f => f.Guid("UserId"));
            var videoOwners = store.Table("Videos").Where(v => v.Str("Hash") == hash)
                .SelectMany(v => store.Table("Users").Where(u => u.Obj("UserVideo").Guid("TempId") == v.Guid("Id")).Select(u => u.Guid("Id")));
            return faceOwners.Concat(videoOwners).Where(id => id != exceptUserId).Select(store.User).FirstOrDefault(u => u != null);
        }

        /// <summary>
        /// The check of ValidateProfile and AddUserFace, written into result: the file is valid when it is
        /// non-empty with a known video (or image) extension, and already present when the same bytes are the
        /// face or worker video of a user other than exceptUserId. The bytes' hash when the file may be kept, else null.
        /// </summary>
        static string Check(Store store, JObject result, byte[] bytes, string ext, bool isVideo, Guid exceptUserId)
        {
            if (bytes.Length == 0 || !(isVideo ? VideoTypes : ImageTypes).Contains(ext))
            {
                result["Reason"] = isVideo ? "Not a video." : "Not an image.";
                return null;
            }
            var hash = Store.Sha256(bytes);
            result["IsValid"] = true;
            var owner = FaceOwner(store, hash, exceptUserId);
            if (owner != null)
            {
                result["IsAlreadyPresent"] = true;
                result["Reason"] = "already registered as " + owner.Str("Name");
                return null;
            }
            return hash;
        }

        /// <summary>A worker's video, checked as Check says; a valid one is kept under a new VideoId.</summary>
        static JObject ValidateProfile(Call c)
        {
            var bytes = c.Body.Bytes("Bytes");
            var ext = Ext(c.Body.Str("Extension"));
            var result = new JObject
            {
                ["IsValid"] = false, ["IsAlreadyPresent"] = false, ["Reason"] = null, ["Thumbnail"] = "",
                ["FrameNumbers"] = new JArray(), ["VideoId"] = Guid.Empty
            };
            var hash = Check(c.Store, result, bytes, ext, true, Guid.Empty);
            if (hash == null)
            {
                return Reply.Ok(result);
            }
            var video = c.Store.Insert("Videos", new JObject { ["Hash"] = hash, ["Extension"] = ext, ["OrganizationId"] = c.Body.Str("OrganizationId") });
            video["Url"] = c.Store.SaveFile(c.BaseUrl, "videos/" + video.Guid("Id") + ext, bytes);
            result["VideoId"] = video["Id"];
            result["Thumbnail"] = GreyJpeg;
            return Reply.Ok(result);
        }

        static JObject UpdatePassword(Call c)
        {
            var user = c.Store.User(c.Body.Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            if (string.IsNullOrWhiteSpace(c.Body.Str("PasswordHash")))
            {
                return Reply.Fail("Password is required.");
            }
            user["PasswordHash"] = c.Body.Str("PasswordHash");
            user["HasChangedPassword"] = true;
            return Reply.Ok(c.Store.UserOut(user));
        }

        /// <summary>
        /// A face photo or video, checked as Check says. The accepted file becomes the user's only face
        /// and sets HasAddedFace.
        /// </summary>
        static JObject AddUserFace(Call c)
        {
            var store = c.Store;
            var userId = c.Body.Guid("UserId");
            var user = store.User(userId);
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            var isVideo = c.Body.Bool("IsVideo");
            var bytes = c.Body.Bytes("Bytes");
            var ext = Ext(c.Body.Str("Extension") ?? Path.GetExtension(c.Body.Str("FileName") ?? ""));
            var result = new JObject { ["IsValid"] = false, ["IsAlreadyPresent"] = false, ["Reason"] = null, ["Thumbnail"] = "", ["User"] = null };
            var hash = Check(store, result, bytes, ext, isVideo, userId);
            if (hash == null)
            {
                return Reply.Ok(result);
            }
            store.Table("Faces").RemoveAll(f => f.Guid("UserId") == userId);
            var url = store.SaveFile(c.BaseUrl, "faces/" + userId + ext, bytes);
            store.Insert("Faces", new JObject { ["UserId"] = userId, ["Hash"] = hash, ["Extension"] = ext, ["IsVideo"] = isVideo, ["Url"] = url });
            user["HasAddedFace"] = true;
            result["Thumbnail"] = isVideo ? GreyJpeg : Convert.ToBase64String(bytes);
            result["User"] = store.UserOut(user);
            return Reply.Ok(result);
        }

        /// <summary>The user's notifications, newest first, NotificationPageSize at a time before LastDate (all when it is null).</summary>
        static JObject GetUserNotifications(Call c)
        {
            var userId = c.Body.Guid("UserId");
            return Reply.Ok(Rows(c.Store.Table("Notifications").Where(n => n.Guid("UserId") == userId).Page(c.Body.Date("LastDate"), NotificationPageSize)));
        }

        static JObject CreateLoginHistory(Call c)
        {
            var user = c.Store.User(c.Body.Obj("User").Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            c.Store.Insert("LoginHistory", new JObject { ["UserId"] = user["Id"], ["DeviceInfo"] = c.Body["DeviceInfo"] });
            return Reply.Ok(c.Body);
        }

        static Version ParseVersion(string text)
        {
            text = text?.Trim();
            return Version.TryParse(text != null && !text.Contains('.') ? text + ".0" : text, out var v) ? v : null;
        }

        /// <summary>
        /// Compares AppVersion with the stored row of the same OSType: at least Version is up to date,
        /// below MinVersion is a forced update, between is optional. No version sent, or no row, counts as up to date.
        /// </summary>
        static JObject CheckAppVersion(Call c)
        {
            var os = c.Body.Str("OSType") ?? "Android";
            var row = c.Store.Table("AppVersions").FirstOrDefault(v => Same(v.Str("OSType"), os));
            var app = ParseVersion(c.Body.Str("AppVersion"));
            var latest = ParseVersion(row?.Str("Version"));
            var upToDate = row == null || app == null || latest == null || app >= latest;
            var min = ParseVersion(row?.Str("MinVersion"));
            var force = !upToDate && min != null && app < min;
            return Reply.Ok(new JObject
            {
                ["Id"] = (int)(row?.Num("Id") ?? 0), ["Version"] = row?.Str("Version"), ["IsMandatory"] = row.Bool("IsMandatory"),
                ["AndroidUrl"] = row?.Str("AndroidUrl"), ["IosUrl"] = row?.Str("IosUrl"),
                ["ShouldForceUpdate"] = force, ["IsOptionalUpdate"] = !upToDate && !force, ["IsUpdateToDate"] = upToDate,
                ["OSType"] = Same(os, "iOS") ? 1 : 0
            });
        }

        static bool SameDay(DateTime? a, DateTime? b) => a != null && b != null && a.Value.Date == b.Value.Date;

        static bool NoDate(DateTime? d) => d == null || d.Value.Year <= 1;

        static JArray Reports(Store store, IEnumerable<JObject> rows)
        {
            return new JArray(rows.OrderByDescending(r => r.Date("Date")).Select(r =>
            {
                var copy = (JObject)r.DeepClone();
                copy["User"] = store.UserOut(store.User(r.Guid("UserId")));
                copy["Tasks"] = copy["Tasks"] as JArray ?? new JArray();
                return copy;
            }));
        }

        /// <summary>One report per user and day: sending again for that day replaces its tasks.</summary>
        static JObject SendDailyReport(Call c)
        {
            var userId = c.Body.Guid("UserId") != Guid.Empty ? c.Body.Guid("UserId") : c.Body.Obj("User").Guid("Id");
            if (c.Store.User(userId) == null)
            {
                return Reply.Fail("User not found.");
            }
            var date = c.Body.Date("Date") ?? DateTime.UtcNow;
            var report = c.Store.Table("DailyReports").FirstOrDefault(r => r.Guid("UserId") == userId && SameDay(r.Date("Date"), date))
                ?? c.Store.Insert("DailyReports", new JObject { ["UserId"] = userId, ["Date"] = date });
            report["Tasks"] = c.Body["Tasks"] as JArray ?? new JArray();
            return Reply.Ok(Reports(c.Store, new[] { report })[0]);
        }

        static JObject GetDailyReports(Call c)
        {
            var userId = c.Body.Guid("UserId");
            var date = c.Body.Date("Date");
            return Reply.Ok(Reports(c.Store, c.Store.Table("DailyReports").Where(r => r.Guid("UserId") == userId && (NoDate(date) || SameDay(r.Date("Date"), date)))));
        }

        /// <summary>Reports of the users managed by ManagerId (AllEmployees: everyone in OrganizationId, by default the manager's organization).</summary>
        static JObject GetTeamDailyReports(Call c)
        {
            var team = TaskEndpoints.Team(c, c.Body.Guid("OrganizationId")).Select(u => u.Guid("Id")).ToList();
            var date = c.Body.Date("Date");
            return Reply.Ok(Reports(c.Store, c.Store.Table("DailyReports").Where(r => team.Contains(r.Guid("UserId")) && (NoDate(date) || SameDay(r.Date("Date"), date)))));
        }

        static JObject GetManagers(Call c)
        {
            var orgId = c.Body.Guid("OrganizationId");
            var managers = c.Store.Table("Users").Where(u => u.Guid("OrganizationId") == orgId && u.Bool("IsManager") && u.Status() == 1).OrderBy(u => u.Str("Name"));
            return Reply.Ok(new JArray(managers.Select(c.Store.UserOut)));
        }

        /// <summary>
        /// Upsert of a staff user. A new one takes the seed's NewUser defaults (initial password hash,
        /// leave balances), RoleId User, Status Active and the organization's current cycle.
        /// </summary>
        static JObject CreateUser(Call c)
        {
            var store = c.Store;
            var body = c.Body.Obj("User");
            if (string.IsNullOrWhiteSpace(body.Str("Name")) || string.IsNullOrWhiteSpace(body.Str("Email")))
            {
                return Reply.Fail(string.IsNullOrWhiteSpace(body.Str("Name")) ? "Name is required." : "Email is required.");
            }
            var error = Taken(store, body);
            if (error != null)
            {
                return Reply.Fail(error);
            }
            var user = store.User(body.Guid("Id"));
            if (user == null)
            {
                var orgId = body.Guid("OrganizationId") != Guid.Empty ? body.Guid("OrganizationId") : store.User(body.Guid("ParentId")).Guid("OrganizationId");
                user = store.Settings.TryGetValue("NewUser", out var defaults) ? (JObject)defaults.DeepClone() : new JObject();
                user["RoleId"] = Store.UserRoleId;
                user["Status"] = 1;
                user["IsManager"] = false;
                user["IsAdmin"] = false;
                NewUser(store, user, orgId);
            }
            Merge(user, body);
            if (c.Body["Groups"] is JArray groups)
            {
                user["Groups"] = groups.DeepClone();
            }
            var manager = store.User(user.Guid("ManagerId"));
            if (manager != null)
            {
                manager["IsManager"] = true;
            }
            return Reply.Ok();
        }

        static JObject GetUser(Call c)
        {
            var user = c.Store.User(c.Body.Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            return Reply.Ok(new JObject { ["User"] = c.Store.UserOut(user), ["Groups"] = user["Groups"] ?? new JArray() });
        }

        /// <summary>Soft delete: Status Inactive (3); the user can no longer log in.</summary>
        static JObject DeleteUserEntry(Call c)
        {
            var user = c.Store.User(c.Body.Guid("Id"));
            if (user == null)
            {
                return Reply.Fail("User not found.");
            }
            user["Status"] = 3;
            user.Remove("FcmToken");
            return Reply.Ok(c.Store.UserOut(user));
        }

        /// <summary>Every staff user (one with a role) of the organization, any status.</summary>
        static JObject GetAllEmployees(Call c)
        {
            var orgId = c.Body.Guid("OrganizationId") != Guid.Empty ? c.Body.Guid("OrganizationId") : c.Store.User(c.Body.Guid("UserId")).Guid("OrganizationId");
            var users = c.Store.Table("Users").Where(u => u.Guid("OrganizationId") == orgId && u.Guid("RoleId") != Guid.Empty).OrderBy(u => u.Str("Name"));
            return Reply.Ok(new JArray(users.Select(c.Store.UserOut)));
        }

        static byte[] BuildGreyJpeg()
        {
            // SOI; DQT of 64 ones; SOF0 8x8, one component; DC and AC tables with the single code "0";
            // SOS; one block coded as DC difference 0 then end-of-block, padded with ones; EOI.
            var b = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00 };
            b.AddRange(Enumerable.Repeat((byte)1, 64));
            b.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x08, 0x00, 0x08, 0x01, 0x01, 0x11, 0x00 });
            foreach (var table in new byte[] { 0x00, 0x10 })
            {
                b.AddRange(new byte[] { 0xFF, 0xC4, 0x00, 0x14, table, 0x01 });
                b.AddRange(new byte[16]);
            }
            b.AddRange(new byte[] { 0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, 0x3F, 0xFF, 0xD9 });
            return b.ToArray();
        }
    }
}
