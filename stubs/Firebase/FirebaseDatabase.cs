// A small working replacement of Firebase's Realtime Database (Firebase.Database), the server's
// part included: one JSON tree, read and written through references and ordered queries. When the
// database URL is a file: URL the tree is read from that file at start and written back after each
// set; otherwise it lives in memory. It opens no network connection, whatever the URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase instance;
        readonly string file;
        JsonObject root;

        static FirebaseDatabase()
        {
            Engine.Unloaded += () => instance = null;
        }

        FirebaseDatabase(string url)
        {
            if (url != null && url.StartsWith("file:"))
            {
                file = url.Substring("file:".Length);
                if (file.StartsWith("//")) file = file.Substring(2);
                if (File.Exists(file)) root = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
            }
            root = root ?? new JsonObject();
        }

        public static FirebaseDatabase DefaultInstance
        {
            get { return instance ?? (instance = new FirebaseDatabase(FirebaseApp.DefaultInstance.databaseUrl)); }
        }

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }

        internal JsonNode Find(string[] path)
        {
            JsonNode node = root;
            foreach (string key in path) node = (node as JsonObject)?[key];
            return node;
        }

        /// <summary>Replaces the node at path (null removes it), making the parents it needs.</summary>
        internal void Set(string[] path, JsonNode value)
        {
            if (path.Length == 0)
            {
                root = value as JsonObject ?? new JsonObject();
            }
            else
            {
                JsonObject parent = root;
                foreach (string key in path.Take(path.Length - 1))
                {
                    if (!(parent[key] is JsonObject next)) parent[key] = next = new JsonObject();
                    parent = next;
                }
                if (value == null) parent.Remove(path[path.Length - 1]);
                else parent[path[path.Length - 1]] = value;
            }
            if (file != null) File.WriteAllText(file, root.ToJsonString());
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase database;
        internal readonly string[] path;
        string orderBy, equalTo;
        int first, last;

        internal Query(FirebaseDatabase database, string[] path)
        {
            this.database = database;
            this.path = path;
        }

        public Query OrderByChild(string key) { Query q = Copy(); q.orderBy = key; return q; }
        public Query EqualTo(string value) { Query q = Copy(); q.equalTo = value; return q; }
        public Query LimitToFirst(int limit) { Query q = Copy(); q.first = limit; return q; }
        public Query LimitToLast(int limit) { Query q = Copy(); q.last = limit; return q; }

        Query Copy()
        {
            return new Query(database, path) { orderBy = orderBy, equalTo = equalTo, first = first, last = last };
        }

        /// <summary>
        /// The node, or for an ordered query its children ordered by the named child's value (as
        /// the server orders: missing, false, true, numbers, strings, objects; then by key), those
        /// equal to EqualTo's value kept, then the first or last ones.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            JsonNode node = database.Find(path);
            if (orderBy != null && node is JsonObject parent)
            {
                var children = parent.Select(child => (child, key: SortKey((child.Value as JsonObject)?[orderBy])))
                    .OrderBy(c => c.key.rank).ThenBy(c => c.key.number)
                    .ThenBy(c => c.key.text, StringComparer.Ordinal).ThenBy(c => c.child.Key, StringComparer.Ordinal)
                    .Where(c => equalTo == null || (c.key.rank == 4 && c.key.text == equalTo))
                    .Select(c => c.child);
                if (first > 0) children = children.Take(first);
                if (last > 0) children = children.TakeLast(last);
                var result = new JsonObject(children.Select(c => KeyValuePair.Create(c.Key, c.Value?.DeepClone())).ToList());
                node = result.Count > 0 ? result : null;
            }
            return Task.FromResult(new DataSnapshot(node?.DeepClone()));
        }

        static (int rank, double number, string text) SortKey(JsonNode value)
        {
            switch (value?.GetValueKind())
            {
                case null: return (0, 0, "");
                case JsonValueKind.False: return (1, 0, "");
                case JsonValueKind.True: return (2, 0, "");
                case JsonValueKind.Number: return (3, value.GetValue<double>(), "");
                case JsonValueKind.String: return (4, 0, value.GetValue<string>());
                default: return (5, 0, "");
            }
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string[] path) : base(database, path)
        {
        }

        public DatabaseReference Child(string key)
        {
            return new DatabaseReference(database, path.Concat(key.Split('/')).ToArray());
        }

        /// <summary>Replaces this node with the JSON value.</summary>
        public Task SetRawJsonValueAsync(string json)
        {
            try
            {
                database.Set(path, json == null ? null : JsonNode.Parse(json));
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>A node as the SDK gives it: objects as dictionaries, whole numbers as long.</summary>
    public sealed class DataSnapshot
    {
        readonly JsonNode node;

        internal DataSnapshot(JsonNode node) { this.node = node; }

        public bool Exists { get { return node != null; } }
        public long ChildrenCount { get { return node is JsonObject o ? o.Count : 0; } }
        public object Value { get { return ToValue(node); } }
        public string GetRawJsonValue() { return node?.ToJsonString(); }

        static object ToValue(JsonNode node)
        {
            switch (node?.GetValueKind())
            {
                case JsonValueKind.Object: return ((JsonObject)node).ToDictionary(p => p.Key, p => ToValue(p.Value));
                case JsonValueKind.Array: return ((JsonArray)node).Select(ToValue).ToList();
                case JsonValueKind.String: return node.GetValue<string>();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return node.AsValue().TryGetValue(out long whole) ? whole : (object)node.GetValue<double>();
                default: return null;
            }
        }
    }
}
