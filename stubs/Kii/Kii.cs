// Stand-in for the Kii Cloud SDK (KiiCorp.Cloud.Storage) and its server, written for this project
// from KiiManager's calls. It is not the SDK's code and contacts no server: the server's data is
// kept in the folder named by the KII_DATA_PATH environment variable (default: "kii" under
// Application.persistentDataPath), a folder per bucket with a JSON file per object, and a
// "users" folder holding each pseudo user's id under its access token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace KiiCorp.Cloud.Storage
{
    public static class Kii
    {
        public enum Site
        {
            US
        }

        internal static string DataPath;

        /// <summary>Connects to the app's server: here, finds the folder that keeps its data.</summary>
        public static void Initialize(string appId, string appKey, Site site)
        {
            DataPath = Environment.GetEnvironmentVariable("KII_DATA_PATH");
            if (string.IsNullOrEmpty(DataPath))
                DataPath = Path.Combine(UnityEngine.Application.persistentDataPath, "kii");
        }

        /// <summary>An app-scope bucket; it holds no files until an object is saved in it.</summary>
        public static KiiBucket Bucket(string name)
        {
            return new KiiBucket(Path.Combine(DataPath, name));
        }
    }

    public class KiiUser
    {
        public static KiiUser CurrentUser { get; private set; }

        public static string AccessToken { get; private set; }

        public string ID { get; private set; }

        /// <summary>A new user without name or password, signed in; the server keeps its token.</summary>
        public static KiiUser RegisterAsPseudoUser()
        {
            string token = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Kii.DataPath, "users"));
            File.WriteAllText(Path.Combine(Kii.DataPath, "users", token), Guid.NewGuid().ToString("N"));
            return LoginWithToken(token);
        }

        /// <summary>Signs in the user the token was given to; a token the server does not know throws.</summary>
        public static KiiUser LoginWithToken(string token)
        {
            string user = Path.Combine(Kii.DataPath, "users", token);
            if (!File.Exists(user))
                throw new CloudException("unknown user");
            CurrentUser = new KiiUser { ID = File.ReadAllText(user) };
            AccessToken = token;
            return CurrentUser;
        }
    }

    /// <summary>The server refused the call.</summary>
    public class CloudException : Exception
    {
        public CloudException(string message) : base(message)
        {
        }
    }

    public class KiiBucket
    {
        readonly string folder;

        internal KiiBucket(string folder)
        {
            this.folder = folder;
        }

        public KiiObject NewKiiObject()
        {
            return new KiiObject(folder, null);
        }

        /// <summary>The objects the query's clause holds for (all without a clause), oldest first.</summary>
        public KiiQueryResult<KiiObject> Query(KiiQuery query)
        {
            var result = new KiiQueryResult<KiiObject>();
            if (!Directory.Exists(folder))
                return result;
            foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => File.GetLastWriteTimeUtc(f)))
            {
                var obj = new KiiObject(folder, file);
                if (query.Clause == null || query.Clause.Holds(obj.Fields))
                    result.Add(obj);
            }
            return result;
        }

        public int Count(KiiQuery query)
        {
            return Query(query).Count;
        }
    }

    public class KiiObject
    {
        readonly string folder;
        string id;
        internal readonly Dictionary<string, JsonElement> Fields;

        internal KiiObject(string folder, string file)
        {
            this.folder = folder;
            if (file == null)
            {
                Fields = new Dictionary<string, JsonElement>();
                return;
            }
            id = Path.GetFileNameWithoutExtension(file);
            Fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
        }

        public object this[string key]
        {
            set { Fields[key] = JsonSerializer.SerializeToElement(value); }
        }

        public string GetString(string key)
        {
            return Fields[key].GetString();
        }

        public int GetInt(string key, int fallback)
        {
            JsonElement value;
            return Fields.TryGetValue(key, out value) ? value.GetInt32() : fallback;
        }

        /// <summary>Writes the object into its bucket, under a new id the first time.</summary>
        public void Save()
        {
            id = id ?? Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, id + ".json"), JsonSerializer.Serialize(Fields));
        }
    }

    public class KiiQuery
    {
        internal readonly KiiClause Clause;

        public KiiQuery(KiiClause clause = null)
        {
            Clause = clause;
        }
    }

    public class KiiQueryResult<T> : List<T>
    {
    }

    public class KiiClause
    {
        readonly Func<Dictionary<string, JsonElement>, bool> holds;

        KiiClause(Func<Dictionary<string, JsonElement>, bool> holds)
        {
            this.holds = holds;
        }

        internal bool Holds(Dictionary<string, JsonElement> fields)
        {
            return holds(fields);
        }

        public static KiiClause Equals(string key, object value)
        {
            return Compare(key, value, c => c == 0);
        }

        public static KiiClause GreaterThan(string key, object value)
        {
            return Compare(key, value, c => c > 0);
        }

        public static KiiClause LessThan(string key, object value)
        {
            return Compare(key, value, c => c < 0);
        }

        public static KiiClause And(params KiiClause[] clauses)
        {
            return new KiiClause(f => clauses.All(c => c.holds(f)));
        }

        public static KiiClause Or(params KiiClause[] clauses)
        {
            return new KiiClause(f => clauses.Any(c => c.holds(f)));
        }

        // The object's field against the value given, both as JSON (so a float compares as it was
        // stored): numbers by value, text by ordinal order; an object without the field fails.
        static KiiClause Compare(string key, object value, Func<int, bool> test)
        {
            JsonElement given = JsonSerializer.SerializeToElement(value);
            return new KiiClause(f =>
            {
                JsonElement field;
                return f.TryGetValue(key, out field) && test(field.ValueKind == JsonValueKind.Number
                    ? field.GetDouble().CompareTo(given.GetDouble())
                    : string.CompareOrdinal(field.GetString(), given.GetString()));
            });
        }
    }
}
