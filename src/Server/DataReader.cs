using System;
using System.Buffers.Binary;
using System.Text;

namespace Assets.Server
{
	/// <summary>
	/// Reads a packet body in the encoding written down at the top of DataBuffer.cs. Every Read
	/// returns false, without moving on, when too few bytes remain.
	/// </summary>
	public class DataReader
	{
		private readonly byte[] m_data;
		private int m_pos;

		public DataReader() : this(new byte[0])
		{
		}

		public DataReader(byte[] aData)
		{
			m_data = aData ?? new byte[0];
			m_pos = 0;
		}

		private bool Take(int count, out ReadOnlySpan<byte> span)
		{
			if (count < 0 || count > m_data.Length - m_pos)
			{
				span = default;
				return false;
			}
			span = new ReadOnlySpan<byte>(m_data, m_pos, count);
			m_pos += count;
			return true;
		}

		public bool Read(ref int value)
		{
			if (!Take(4, out ReadOnlySpan<byte> span)) return false;
			value = BinaryPrimitives.ReadInt32LittleEndian(span);
			return true;
		}

		public bool Read(ref uint value)
		{
			if (!Take(4, out ReadOnlySpan<byte> span)) return false;
			value = BinaryPrimitives.ReadUInt32LittleEndian(span);
			return true;
		}

		public bool Read(ref float value)
		{
			if (!Take(4, out ReadOnlySpan<byte> span)) return false;
			value = BinaryPrimitives.ReadSingleLittleEndian(span);
			return true;
		}

		public bool Read(ref byte value)
		{
			if (!Take(1, out ReadOnlySpan<byte> span)) return false;
			value = span[0];
			return true;
		}

		public bool Read(ref bool value)
		{
			if (!Take(1, out ReadOnlySpan<byte> span)) return false;
			value = span[0] != 0;
			return true;
		}

		/// <summary>
		/// Mirrors AddUnicode: an int byte count, then UTF-16LE. An odd or negative count fails.
		/// </summary>
		public bool ReadUnicode(ref string value)
		{
			int start = m_pos;
			int count = 0;
			if (!Read(ref count) || count % 2 != 0 || !Take(count, out ReadOnlySpan<byte> span))
			{
				m_pos = start;
				return false;
			}
			value = Encoding.Unicode.GetString(span);
			return true;
		}

		/// <summary>
		/// Mirrors AddLargeArray and AddData: a uint byte count, then the bytes.
		/// </summary>
		public bool ReadArrayLarge(ref byte[] value)
		{
			int start = m_pos;
			uint count = 0;
			if (!Read(ref count) || count > int.MaxValue || !Take((int)count, out ReadOnlySpan<byte> span))
			{
				m_pos = start;
				return false;
			}
			value = span.ToArray();
			return true;
		}

		public bool EndOfData()
		{
			return m_pos >= m_data.Length;
		}

		public int GetDataSize()
		{
			return m_data.Length;
		}
	}
}
