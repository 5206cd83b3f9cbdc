// Stand-in for the CSharpTest.Net library's serializers (CSharpTest.Net.Serialization): the
// ISerializer<T> contract and the two primitive serializers ActionMan calls, writing and reading
// for real: a string as its length (-1 for null) and UTF-8 bytes, a DateTime as its binary form.
using System;
using System.IO;
using System.Text;

namespace CSharpTest.Net.Serialization
{
	public interface ISerializer<T>
	{
		void WriteTo(T value, Stream stream);
		T ReadFrom(Stream stream);
	}

	public static class PrimitiveSerializer
	{
		public static readonly ISerializer<string> String = new StringSerializer();
		public static readonly ISerializer<DateTime> DateTime = new DateTimeSerializer();

		static void WriteInt64(long value, Stream stream)
		{
			stream.Write(BitConverter.GetBytes(value), 0, 8);
		}

		static byte[] ReadBytes(Stream stream, int count)
		{
			var bytes = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(bytes, read, count - read)) <= 0)
					throw new EndOfStreamException();
			return bytes;
		}

		class StringSerializer : ISerializer<string>
		{
			public void WriteTo(string value, Stream stream)
			{
				var bytes = value == null ? null : Encoding.UTF8.GetBytes(value);
				stream.Write(BitConverter.GetBytes(bytes == null ? -1 : bytes.Length), 0, 4);
				if (bytes != null)
					stream.Write(bytes, 0, bytes.Length);
			}

			public string ReadFrom(Stream stream)
			{
				var length = BitConverter.ToInt32(ReadBytes(stream, 4), 0);
				return length < 0 ? null : Encoding.UTF8.GetString(ReadBytes(stream, length));
			}
		}

		class DateTimeSerializer : ISerializer<DateTime>
		{
			public void WriteTo(DateTime value, Stream stream)
			{
				WriteInt64(value.ToBinary(), stream);
			}

			public DateTime ReadFrom(Stream stream)
			{
				return System.DateTime.FromBinary(BitConverter.ToInt64(ReadBytes(stream, 8), 0));
			}
		}
	}
}
