// Stand-in for UnityEngine.JsonUtility (Unity engine), handed on to Newtonsoft.Json with Unity's field rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            DateParseHandling = DateParseHandling.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Culture = CultureInfo.InvariantCulture
        });

        /// <summary>
        /// T is not checked in this stub. Unity throws ArgumentException when T derives from
        /// UnityEngine.Object, such as MonoBehaviour or ScriptableObject.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }

                    var result = Serializer.Deserialize<T>(reader);
                    while (reader.Read())
                    {
                    }

                    return result;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }

            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                Serializer.Serialize(writer, obj);
            }

            return text.ToString();
        }

        private sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(IsSerializedField);
                    members.InsertRange(0, fields);
                }

                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }

                return contract;
            }

            private static bool IsSerializedField(FieldInfo field)
            {
                if (field.IsInitOnly || field.IsNotSerialized)
                {
                    return false;
                }

                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                {
                    return false;
                }

                var type = field.FieldType;
                if (type.IsArray)
                {
                    return type.GetArrayRank() == 1 && IsSerializedElement(type.GetElementType());
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsSerializedElement(type.GetGenericArguments()[0]);
                }

                return IsSerializedType(type);
            }

            private static bool IsSerializedElement(Type type)
            {
                return !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializedType(type);
            }

            private static bool IsSerializedType(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }

                if (type.IsValueType && type.Namespace == "UnityEngine")
                {
                    return true;
                }

                return !type.IsAbstract && !type.IsGenericType && (type.Attributes & TypeAttributes.Serializable) != 0
                    && !typeof(Object).IsAssignableFrom(type);
            }
        }
    }
}
