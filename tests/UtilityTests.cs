/*
 * Tests that a CallerID survives a memory-stream round trip, that BinaryDeserialize rejects other
 * types, and that GetDirectory creates a CallerID folder under common application data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace CallerIDObjects.Tests
{
    [Serializable]
    public class Untrusted
    {
    }

    public class UtilityTests
    {
        [Fact]
        public void SavedCallerIDIsReadBack()
        {
            MemoryStream stream = new MemoryStream();
            Utility.DoBinarySerialization(stream, new CallerID());
            // DoBinarySerialization must leave the stream rewound, so the next call reads from the
            // start.
            Assert.Equal(0, stream.Position);
            Assert.IsType<CallerID>(Utility.BinaryDeserialize(stream));
        }

        [Fact]
        public void BinderRefusesUntrustedTypes()
        {
            // Untrusted is Serializable, so writing succeeds; reading must refuse it, both alone
            // and as a generic argument.
            foreach (object graph in new object[] { new Untrusted(), new List<Untrusted>() })
            {
                MemoryStream stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, graph);
                Assert.Throws<SerializationException>(() => Utility.BinaryDeserialize(stream));
            }
        }

        [Fact]
        public void GetDirectoryMakesCallerIDFolder()
        {
            // GetDirectory is expected to create the folder, not only build its path.
            string path = Utility.GetDirectory();
            Assert.True(Directory.Exists(path));
            Assert.EndsWith("CallerID", path);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallerID"), path);
        }
    }
}
