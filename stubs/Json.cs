// Stand-in for LotusAPI's JSON support (Json, JsonUtils and the attributes), built on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LotusAPI
{
    /// <summary>Marks a class whose public members are written to and read from JSON.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JsonSerializableAttribute : Attribute { }

    /// <summary>A member that is neither written nor read.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonSkipAttribute : Attribute { }

    public class Json
    {
        public JToken Token { get; }

        public Json() : this(new JObject()) { }
        public Json(JToken token) { Token = token ?? JValue.CreateNull(); }

        public Json this[string key]
        {
            get { return new Json(Token[key]); }
            set { Token[key] = value?.Token; }
        }

        public bool IsNull => Token.Type == JTokenType.Null;

        public bool Contains(string key) => Token is JObject o && o.ContainsKey(key);

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, Token.ToString());
        }

        /// <summary>The JSON of a file, or null when there is no such file.</summary>
        public static Json ReadFromFile(string path)
        {
            return File.Exists(path) ? new Json(JToken.Parse(File.ReadAllText(path))) : null;
        }

        public static implicit operator Json(double v) => new Json(new JValue(v));
        public static implicit operator Json(bool v) => new Json(new JValue(v));
        public static implicit operator Json(string v) => new Json(new JValue(v));

        public override string ToString() => Token.ToString();
    }

    public static class JsonUtils
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

        public static Json ToJson(object obj) => ToJson(obj, Members);

        public static Json ToJson(object obj, BindingFlags flags)
        {
            return new Json(JToken.FromObject(obj, Serializer(flags)));
        }

        public static T Read<T>(Json json)
        {
            return json == null || json.IsNull ? default(T) : json.Token.ToObject<T>(Serializer(Members));
        }

        static Newtonsoft.Json.JsonSerializer Serializer(BindingFlags flags)
        {
            var s = new Newtonsoft.Json.JsonSerializer { ContractResolver = new MemberResolver(flags), ObjectCreationHandling = ObjectCreationHandling.Replace };
            s.Converters.Add(new StringEnumConverter());
            return s;
        }

        /// <summary>Writes the members that the flags select, less those marked JsonSkip.</summary>
        class MemberResolver : DefaultContractResolver
        {
            readonly BindingFlags flags;
            public MemberResolver(BindingFlags flags) { this.flags = flags; }

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                return type.GetProperties(flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).Cast<MemberInfo>()
                    .Concat(type.GetFields(flags)).Where(m => !m.IsDefined(typeof(JsonSkipAttribute), true)).ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var p = base.CreateProperty(member, serialization);
                p.Readable = true;
                p.Writable = member is FieldInfo || ((PropertyInfo)member).SetMethod != null;
                return p;
            }
        }
    }
}
