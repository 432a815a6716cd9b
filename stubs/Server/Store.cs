// Stand-in for the MelneTix backend: the in-memory tables every endpoint file shares, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    public class Store
    {
        public static readonly Guid ContractorRoleId = Guid.Parse("0411faf9-f204-411c-b162-be595a042eeb");
        public static readonly Guid UserRoleId = Guid.Parse("7b5bd894-5582-465c-ae0c-2f1d519b083d");

        public readonly object Lock = new object();

        /// <summary>Rows by table name (Users, Organizations, Shifts, ...); each row is the JSON the app reads.</summary>
        public readonly Dictionary<string, List<JObject>> Tables = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Seed objects that are not tables (e.g. NewUser defaults).</summary>
        public readonly Dictionary<string, JObject> Settings = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Files served at GET /Files/{name}.</summary>
        public readonly Dictionary<string, (byte[] Bytes, string ContentType)> Files = new Dictionary<string, (byte[], string)>(StringComparer.OrdinalIgnoreCase);

        public List<JObject> Table(string name)
        {
            if (!Tables.TryGetValue(name, out var rows))
            {
                Tables[name] = rows = new List<JObject>();
            }
            return rows;
        }

        /// <summary>
        /// Top-level arrays become tables and objects become settings. A string "today", "today+N"
        /// or "today-N" anywhere becomes that UTC date (at a time of day with "THH:mm" after it, as in
        /// "today-1T09:30"), so the seed never goes stale.
        /// </summary>
        public static Store Load()
        {
            JObject seed;
            using (var reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("seed.json")))
            {
                seed = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
            }
            foreach (var value in seed.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var m = Regex.Match((string)value, @"^today([+-]\d+)?(?:T(\d\d:\d\d))?$");
                if (m.Success)
                {
                    var time = m.Groups[2].Success ? TimeSpan.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : TimeSpan.Zero;
                    value.Value = DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0) + time, DateTimeKind.Utc);
                }
            }
            var store = new Store();
            foreach (var p in seed.Properties())
            {
                if (p.Value is JArray a)
                {
                    store.Tables[p.Name] = a.OfType<JObject>().ToList();
                }
                else if (p.Value is JObject o)
                {
                    store.Settings[p.Name] = o;
                }
            }
            return store;
        }

        public JObject Find(string table, Guid id)
        {
            return id == Guid.Empty ? null : Table(table).FirstOrDefault(r => r.Guid("Id") == id);
        }

        /// <summary>Adds a row, giving it an Id and a CreatedDate when it has none.</summary>
        public JObject Insert(string table, JObject row)
        {
            if (row.Guid("Id") == Guid.Empty)
            {
                row["Id"] = Guid.NewGuid();
            }
            if (row.Date("CreatedDate") == null)
            {
                row["CreatedDate"] = DateTime.UtcNow;
            }
            Table(table).Add(row);
            return row;
        }

        public JObject User(Guid id) => Find("Users", id);

        public JObject Organization(Guid id) => Find("Organizations", id);

        /// <summary>A user as the app reads it: a copy with ManagerName filled and server-only fields left out.</summary>
        public JObject UserOut(JObject user)
        {
            if (user == null)
            {
                return null;
            }
            var copy = (JObject)user.DeepClone();
            copy.Remove("Groups");
            var manager = User(user.Guid("ManagerId"));
            copy["ManagerName"] = manager?.Str("Name");
            return copy;
        }

        /// <summary>Adds a notification for a user (Status UnSeen=1).</summary>
        public JObject Notify(Guid userId, int objectType, Guid objectId, string title, string message)
        {
            return Insert("Notifications", new JObject
            {
                ["UserId"] = userId, ["ObjectType"] = objectType, ["ObjectId"] = objectId,
                ["Title"] = title, ["Message"] = message, ["Status"] = 1
            });
        }

        /// <summary>The content types SaveFile knows by extension; any other is application/octet-stream.</summary>
        static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>
        {
            [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".png"] = "image/png", [".pdf"] = "application/pdf", [".mp4"] = "video/mp4", [".html"] = "text/html; charset=utf-8"
        };

        /// <summary>Keeps the bytes and returns the absolute URL they are served at.</summary>
        public string SaveFile(string baseUrl, string name, byte[] bytes)
        {
            Files[name] = (bytes, ContentTypes.TryGetValue(Path.GetExtension(name).ToLowerInvariant(), out var t) ? t : "application/octet-stream");
            return baseUrl + "/Files/" + name;
        }

        public static string Sha256(byte[] bytes)
        {
            return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        }
    }

    /// <summary>Typed reads of JSON rows; absent, null or malformed values read as the default.</summary>
    public static class Row
    {
        public static string Str(this JObject row, string name)
        {
            var v = row?[name];
            return v == null || v.Type == JTokenType.Null || v is JContainer ? null : (string)v;
        }

        public static Guid Guid(this JObject row, string name)
        {
            return System.Guid.TryParse(row.Str(name), out var g) ? g : System.Guid.Empty;
        }

        public static bool Bool(this JObject row, string name)
        {
            return row?[name]?.Type == JTokenType.Boolean && (bool)row[name];
        }

        public static double Num(this JObject row, string name)
        {
            var v = row?[name];
            return v != null && (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) ? (double)v : 0;
        }

        /// <summary>Dates with a zone come back in UTC; dates without one are left as sent.</summary>
        public static DateTime? Date(this JObject row, string name)
        {
            var v = row?[name];
            DateTime d;
            if (v?.Type == JTokenType.Date)
            {
                d = (DateTime)v;
            }
            else if (!DateTime.TryParse(row.Str(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d))
            {
                return null;
            }
            return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d;
        }

        public static byte[] Bytes(this JObject row, string name)
        {
            var text = row.Str(name) ?? "";
            var bytes = new byte[text.Length];
            return Convert.TryFromBase64String(text, bytes, out var n) ? bytes[..n] : new byte[0];
        }

        public static JObject Obj(this JObject row, string name)
        {
            return row?[name] as JObject;
        }

        /// <summary>The rows a paged list gives at a time, unless it asks for another size.</summary>
        const int PageSize = 10;

        public static int Status(this JObject row) => (int)row.Num("Status");

        /// <summary>The rows newest first by CreatedDate, size at a time before last (from the newest when it is null).</summary>
        public static IEnumerable<JObject> Page(this IEnumerable<JObject> rows, DateTime? last, int size = PageSize)
        {
            return rows.Where(r => last == null || r.Date("CreatedDate") < last).OrderByDescending(r => r.Date("CreatedDate")).Take(size);
        }
    }
}
