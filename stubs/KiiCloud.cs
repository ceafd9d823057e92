// Stand-in for the Kii Cloud SDK and its server (KiiCorp.Cloud.Storage): users, passwords,
// access tokens and bucket objects are kept in one file, kii.json, in the data folder. A call with
// a callback is answered on the next frame, with the result or an Exception; one without answers
// at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    /// <summary>
    /// Plays the part of Kii Cloud's server, which the real SDK reaches over the network: every
    /// call reads the whole file anew, and a write replaces the whole file.
    /// </summary>
    static class KiiServer
    {
        static string FilePath => Path.Combine(EngineHost.dataFolder, "kii.json");

        internal static JsonObject Load()
        {
            if (File.Exists(FilePath))
            {
                return JsonNode.Parse(File.ReadAllText(FilePath)).AsObject();
            }
            return new JsonObject { ["users"] = new JsonObject(), ["buckets"] = new JsonObject() };
        }

        internal static void Store(JsonObject root)
        {
            File.WriteAllText(FilePath, root.ToJsonString());
        }
    }

    public class KiiUser
    {
        string token;

        public class Builder
        {
            internal string username;

            public KiiUser Build()
            {
                return new KiiUser { Username = username };
            }
        }

        public static Builder BuilderWithName(string username)
        {
            return new Builder { username = username };
        }

        public static KiiUser CurrentUser { get; internal set; }

        public static string AccessToken => CurrentUser?.token;

        public string Username { get; private set; }

        public string Displayname { get; set; }

        public Dictionary<string, object> GetAccessTokenDictionary()
        {
            return new Dictionary<string, object> { ["access_token"] = token };
        }

        public void Register(string password, Action<KiiUser, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                JsonObject root = KiiServer.Load();
                JsonObject users = root["users"].AsObject();
                if (users.ContainsKey(Username))
                {
                    callback(null, new Exception("User already exists"));
                    return;
                }
                token = Guid.NewGuid().ToString("N");
                users[Username] = new JsonObject { ["password"] = password, ["displayName"] = Displayname, ["token"] = token };
                KiiServer.Store(root);
                CurrentUser = this;
                callback(this, null);
            });
        }

        public static KiiUser LogIn(string username, string password)
        {
            JsonNode user = KiiServer.Load()["users"][username];
            if (user == null || (string)user["password"] != password)
            {
                throw new Exception("Bad request");
            }
            return CurrentUser = FromServer(username, user);
        }

        public static void LogIn(string username, string password, Action<KiiUser, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                KiiUser user;
                try
                {
                    user = LogIn(username, password);
                }
                catch (Exception e)
                {
                    callback(null, e);
                    return;
                }
                callback(user, null);
            });
        }

        public static void LoginWithToken(string token, Action<KiiUser, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                foreach (var user in KiiServer.Load()["users"].AsObject())
                {
                    if ((string)user.Value["token"] == token)
                    {
                        callback(CurrentUser = FromServer(user.Key, user.Value), null);
                        return;
                    }
                }
                callback(null, new Exception("Bad request"));
            });
        }

        static KiiUser FromServer(string username, JsonNode user)
        {
            return new KiiUser { Username = username, Displayname = (string)user["displayName"], token = (string)user["token"] };
        }
    }

    public static class Kii
    {
        public static KiiBucket Bucket(string name)
        {
            return new KiiBucket(name);
        }
    }

    public class KiiBucket
    {
        readonly string name;

        internal KiiBucket(string name)
        {
            this.name = name;
        }

        public KiiObject NewKiiObject()
        {
            return new KiiObject(name, null, new JsonObject());
        }

        public void Query(KiiQuery query, Action<KiiQueryResult<KiiObject>, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                IEnumerable<KiiObject> found = (KiiServer.Load()["buckets"][name]?.AsObject() ?? new JsonObject())
                    .Where(stored => query.clause == null || query.clause(stored.Value))
                    .Select(stored => new KiiObject(name, stored.Key, stored.Value.DeepClone().AsObject()));
                if (query.sortKey != null)
                {
                    found = found.OrderByDescending(obj => obj.GetDouble(query.sortKey));
                }
                callback(new KiiQueryResult<KiiObject>(found.ToList(), 0, query.Limit), null);
            });
        }
    }

    public class KiiQuery
    {
        internal readonly Func<JsonNode, bool> clause;
        internal string sortKey;

        public KiiQuery()
        {
        }

        public KiiQuery(KiiClause clause)
        {
            this.clause = clause.test;
        }

        // The page size; 0 gives all in one page.
        public int Limit { get; set; }

        public void SortByDesc(string key)
        {
            sortKey = key;
        }
    }

    public class KiiClause
    {
        internal Func<JsonNode, bool> test;

        public static KiiClause Equals(string key, object value)
        {
            return new KiiClause { test = obj => obj[key]?.ToJsonString() == JsonSerializer.Serialize(value) };
        }

        public static KiiClause GreaterThan(string key, object value)
        {
            return new KiiClause { test = obj => obj[key] is JsonValue field && field.TryGetValue(out double number) && number > Convert.ToDouble(value) };
        }
    }

    public class KiiObject
    {
        readonly string bucket;
        readonly JsonObject fields;
        string id;

        internal KiiObject(string bucket, string id, JsonObject fields)
        {
            this.bucket = bucket;
            this.id = id;
            this.fields = fields;
        }

        public object this[string key]
        {
            set { fields[key] = JsonNode.Parse(JsonSerializer.Serialize(value)); }
        }

        public double GetDouble(string key)
        {
            return fields[key].GetValue<double>();
        }

        public string GetString(string key)
        {
            return (string)fields[key];
        }

        // Creates the object on its first save, updates it after.
        public void Save(Action<KiiObject, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                JsonObject root = KiiServer.Load();
                JsonObject buckets = root["buckets"].AsObject();
                if (!buckets.ContainsKey(bucket))
                {
                    buckets[bucket] = new JsonObject();
                }
                id ??= Guid.NewGuid().ToString("N");
                buckets[bucket][id] = fields.DeepClone();
                KiiServer.Store(root);
                callback(this, null);
            });
        }
    }

    public class KiiQueryResult<T> : List<T>
    {
        readonly List<T> all;
        readonly int next;
        readonly int limit;

        internal KiiQueryResult(List<T> all, int start, int limit)
        {
            this.all = all;
            this.limit = limit;
            int count = limit > 0 ? Math.Min(limit, all.Count - start) : all.Count - start;
            AddRange(all.GetRange(start, count));
            next = start + count;
        }

        public bool HasNext => next < all.Count;

        /// <summary>
        /// The next page is cut from the list the first query took, so objects saved since then are
        /// not seen; the real SDK fetches each page from the server.
        /// </summary>
        public void GetNextQueryResult(Action<KiiQueryResult<T>, Exception> callback)
        {
            EngineHost.Later(() =>
            {
                callback(new KiiQueryResult<T>(all, next, limit), null);
            });
        }
    }
}
