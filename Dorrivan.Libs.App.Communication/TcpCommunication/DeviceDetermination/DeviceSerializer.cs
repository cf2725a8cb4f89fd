/*
 * Turns a byte buffer received from a remote sender into a list of Device objects with
 * BinaryFormatter. Each type name in the stream goes through the nested binder, which maps the
 * sender's device types onto the local ones and rejects anything outside an allow list. One
 * unresolved or disallowed type aborts the whole deserialization with a SerializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication.TcpCommunication.DeviceDetermination
{
    public static class DeviceSerializer
    {
        public static List<Device> DeserializeDevices(byte[] buffer)
        {
            // A null or empty buffer yields an empty list instead of an exception.
            if (buffer == null || buffer.Length == 0)
            {
                return new List<Device>();
            }
            
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(buffer, 0, buffer.Length);
                // Writing leaves the position at the end, so it is rewound for Deserialize to read
                // from the first byte.
                memoryStream.Position = 0;
                BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new DeviceSerializationBinder() };
                // Because of "as", an allowed root of another type, such as a single Device, gives
                // null rather than an exception.
                return binaryFormatter.Deserialize(memoryStream) as List<Device>;
            }
        }

        private sealed class DeviceSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The sender names its own assembly, which does not exist here: its device list is
                // mapped to the contracts' Device by type name.
                Type type = typeName == typeof(Device).FullName ? typeof(Device)
                    : typeName.StartsWith($"{typeof(List<>).FullName}[[{typeof(Device).FullName},") ? typeof(List<Device>)
                    : Type.GetType($"{typeName}, {assemblyName}", false);
                // Type.GetType is called with throwOnError false, so an unknown assembly yields
                // null and lands here as "not allowed".
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException($"Type not allowed: {typeName}");
                }

                return type;
            }

            /// <summary>
            /// Checks recursively: an array by its element type, and a generic only if it is
            /// List&lt;&gt; or Nullable&lt;&gt; and all its arguments pass. For example,
            /// List&lt;int?&gt; passes through List&lt;&gt;, then Nullable&lt;&gt;, then primitive
            /// int, while Dictionary&lt;string, Device&gt; fails at the definition check.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    return (definition == typeof(List<>) || definition == typeof(Nullable<>)) &&
                           type.GetGenericArguments().All(IsAllowed);
                }

                // Any type from the contracts assembly that holds Device is accepted as a whole.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                       type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) ||
                       type == typeof(IPAddress) || type.Assembly == typeof(Device).Assembly;
            }
        }
    }
}
