// Stand-in for Unity's JsonUtility and SerializeField: Unity's serialization rules (public fields
// and [SerializeField] private fields of [Serializable] types, no properties, enums as numbers,
// nested serializable classes, List<T> and arrays of them) applied through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            // A value of the wrong type leaves the field as it was, as Unity does; bad JSON still throws.
            Error = (sender, e) =>
            {
                if (!(e.ErrorContext.Error is JsonReaderException) && e.ErrorContext.Member != null)
                {
                    e.ErrorContext.Handled = true;
                }
            },
        };

        public static T FromJson<T>(string json)
        {
            object o = FromJson(json, typeof(T));
            return o == null ? default(T) : (T)o;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                // Newtonsoft creates an instance of any requested type here, including
                // MonoBehaviour subclasses, with no type check in this stub; Unity's
                // JsonUtility.FromJson throws ArgumentException for MonoBehaviour and
                // ScriptableObject types, which must be filled with FromJsonOverwrite instead.
                return JsonConvert.DeserializeObject(json, type, s_Settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(SerializationRules.Fields(objectType, false));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                p.PropertyName = member.Name;
                p.ValueProvider = new NoNullValueProvider(p.ValueProvider, p.PropertyType);
                return p;
            }
        }

        /// <summary>Unity writes a null string as "" and a null list or array as [].</summary>
        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            internal NoNullValueProvider(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public object GetValue(object target)
            {
                object v = m_Inner.GetValue(target);
                if (v != null)
                {
                    return v;
                }
                if (m_Type == typeof(string))
                {
                    return "";
                }
                if (m_Type.IsArray)
                {
                    return Array.CreateInstance(m_Type.GetElementType(), 0);
                }
                // A null field of a nested serializable class is written as JSON null in this
                // stub; Unity's serializer does not keep null for such classes and writes an
                // object holding the class's default field values instead.
                return typeof(IList).IsAssignableFrom(m_Type) ? Activator.CreateInstance(m_Type) : null;
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }
        }
    }

    /// <summary>Which fields Unity serializes (JsonUtility, and copying on Instantiate).</summary>
    internal static class SerializationRules
    {
        /// <summary>
        /// Public or [SerializeField] instance fields of serializable types, most-derived first, up to
        /// (not including) the stand-in's own MonoBehaviour / Behaviour / Component / Object bases.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type, bool objectReferences)
        {
            var seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || !IsSerializable(f.FieldType, objectReferences, true) || !seen.Add(f.Name))
                    {
                        continue;
                    }
                    yield return f;
                }
            }
        }

        private static bool IsSerializable(Type t, bool objectReferences, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return objectReferences;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), objectReferences, false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], objectReferences, false);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return objectReferences;
            }
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System"))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
