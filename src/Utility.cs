/*
 * Writes a CallerID object graph to a stream with BinaryFormatter, reads it back, and supplies a
 * shared data folder. Serializing leaves the stream rewound to position 0, so the same stream can
 * be passed straight to BinaryDeserialize, which also rewinds before reading. While reading, a
 * binder resolves each type name and rejects any type whose assembly is not on a fixed list,
 * checking array element types and generic arguments recursively.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace CallerIDObjects
{
    public class Utility
    {
        #region 直列化処理

        /// <summary>
        /// Flushes and rewinds after writing so the stream can be read from its start; a stream
        /// that cannot seek throws at the Position assignment.
        /// </summary>
        public static void DoBinarySerialization(Stream stream, CallerID callerID)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Context = new StreamingContext(StreamingContextStates.CrossMachine);

            // 直列化
            formatter.Serialize(stream, callerID);
            stream.Flush();
            stream.Position = 0;
        }

        /// <summary>
        /// Reads from the start whatever the current position is; if the root object is not a
        /// CallerID, the cast throws InvalidCastException.
        /// </summary>
        public static CallerID BinaryDeserialize(Stream stream)
        {
            stream.Position = 0;
            IFormatter formatter = new BinaryFormatter();
            formatter.Context = new StreamingContext(StreamingContextStates.CrossMachine);
            formatter.Binder = new CallerIDBinder();
            return (CallerID)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Creates the CallerID folder under machine-wide application data on first use.
        /// </summary>
        public static string GetDirectory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            path = Path.Combine(path, "CallerID");

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        // 逆直列化で読み込める型を信頼できるアセンブリのものに限定する
        private sealed class CallerIDBinder : SerializationBinder
        {
            /// <summary>
            /// Entries are simple names compared exactly and case-sensitively, because
            /// AssemblyName.Name drops version, culture and key.
            /// </summary>
            private static readonly string[] allowedAssemblies =
            {
                "mscorlib",
                "System",
                "System.Drawing",
                typeof(CallerID).Assembly.GetName().Name
            };

            /// <summary>
            /// The type's own loaded assembly is checked again after loading, and a type that
            /// cannot be resolved throws instead of returning null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (!IsAllowedAssembly(new AssemblyName(assemblyName).Name))
                    throw new SerializationException("許可されていない型です: " + typeName);

                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("許可されていない型です: " + typeName);

                return type;
            }

            private static bool IsAllowedAssembly(string name)
            {
                return Array.IndexOf(allowedAssemblies, name) >= 0;
            }

            /// <summary>
            /// For example, List&lt;int&gt;[] is reduced to List&lt;int&gt;, which comes from
            /// mscorlib, and then to its argument int, also from mscorlib, so the type is allowed.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (!IsAllowedAssembly(type.Assembly.GetName().Name))
                    return false;

                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                            return false;
                    }
                }

                return true;
            }
        }

        #endregion // 直列化処理
    }
}
