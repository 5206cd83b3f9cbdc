/*
 * Holds a path and deployment time, copyable through Clone and persisted by one shared serializer.
 * WriteTo stores Path then DeployedDate, and ReadFrom reads them back in that same order into a
 * new instance, so both methods must change together.
 */
using System;
using System.IO;
using CSharpTest.Net.Serialization;

namespace ActionMan
{
    class SmtsCacheEntry : ICloneable
    {
        internal string Path;
        internal DateTime DeployedDate;

        #region Implementation of ICloneable

        public object Clone()
        {
            // A shallow copy suffices here because string is immutable and DateTime is a value
            // type.
            return MemberwiseClone();
        }

        #endregion

        internal static ISerializer<SmtsCacheEntry> Serializer = new SmtsCacheEntrySerializer();

        private class SmtsCacheEntrySerializer : ISerializer<SmtsCacheEntry>
        {
            #region ISerializer Members

            public void WriteTo(SmtsCacheEntry value, Stream stream)
            {
                PrimitiveSerializer.String.WriteTo(value.Path, stream);
                // The field order here fixes the stream layout that ReadFrom expects.
                PrimitiveSerializer.DateTime.WriteTo(value.DeployedDate, stream);
            }

            public SmtsCacheEntry ReadFrom(Stream stream)
            {
                return new SmtsCacheEntry
                {
                    Path = PrimitiveSerializer.String.ReadFrom(stream),
                    DeployedDate = PrimitiveSerializer.DateTime.ReadFrom(stream)
                };
            }

            #endregion
        }
    }
}
