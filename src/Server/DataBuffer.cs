// Packet body encoding, shared by the clients and the session server stand-in (DataReader reads it back):
//   int, uint, float  4 bytes, little-endian (float as IEEE 754 single)
//   byte              1 byte
//   bool              1 byte, 1 = true, 0 = false (the reader takes any non-zero byte as true)
//   AddUnicode        int byte count (2 per UTF-16 code unit), then the UTF-16LE bytes; null is written like ""
//   AddArray          the raw bytes, no length (the reader must know the count)
//   AddLargeArray     uint byte count, then the bytes
//   AddData           uint byte count of the nested buffer, then its bytes
//   AddStickerInfo    (DataBufferSticker.cs) id, isStudent, isEdited, isOverlapping, text, author,
//                     pos x/y/z, color r/g/b/a: the order StickerIn.Analyse reads
// This file and DataReader.cs use no engine types: the server stand-in links them as source files.
using System;
using System.Buffers.Binary;
using System.Text;

namespace Assets.Server
{
	public partial class DataBuffer
	{
		/// <summary>
		/// Out packet types that MessagesQueue.ResetUpload drops on upload cancel; values are the
		/// TestsSession.OUT_* codes.
		/// </summary>
		public enum MESSAGE_TYPE
		{
			GET_FILE_OUT = 7,
			UPLOAD_FILE_PART_OUT = 25,
			// No OUT packet sends a fullscreen image: 44 is the first code above the highest OUT_* in use
			// (43) and below the handshake (254), so it never matches a queued packet.
			FULLSCREEN_IMAGE_OUT = 44
		}

		private byte[] m_buffer;
		private int m_size;

		public DataBuffer() : this(64)
		{
		}

		/// <summary>
		/// The capacity is a hint only: the buffer grows as needed.
		/// </summary>
		public DataBuffer(int initialCapacity)
		{
			m_buffer = new byte[Math.Max(initialCapacity, 16)];
			m_size = 0;
		}

		private Span<byte> Reserve(int count)
		{
			if (m_size + count > m_buffer.Length)
			{
				byte[] grown = new byte[Math.Max(m_buffer.Length * 2, m_size + count)];
				Array.Copy(m_buffer, grown, m_size);
				m_buffer = grown;
			}
			Span<byte> span = new Span<byte>(m_buffer, m_size, count);
			m_size += count;
			return span;
		}

		public void Add(int value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), value);
		}

		public void Add(uint value)
		{
			BinaryPrimitives.WriteUInt32LittleEndian(Reserve(4), value);
		}

		public void Add(float value)
		{
			BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), value);
		}

		public void Add(byte value)
		{
			Reserve(1)[0] = value;
		}

		public void Add(bool value)
		{
			Reserve(1)[0] = value ? (byte)1 : (byte)0;
		}

		public void AddUnicode(string value)
		{
			byte[] bytes = Encoding.Unicode.GetBytes(value ?? string.Empty);
			Add(bytes.Length);
			bytes.CopyTo(Reserve(bytes.Length));
		}

		public void AddArray(byte[] data)
		{
			data.CopyTo(Reserve(data.Length));
		}

		public void AddLargeArray(byte[] data, int offset, uint count)
		{
			Add(count);
			if (count > 0)
				new ReadOnlySpan<byte>(data, offset, (int)count).CopyTo(Reserve((int)count));
		}

		public void AddData(DataBuffer other)
		{
			AddLargeArray(other.m_buffer, 0, other.GetBufferSize());
		}

		/// <summary>
		/// A copy of exactly GetBufferSize() bytes.
		/// </summary>
		public byte[] GetBuffer()
		{
			byte[] result = new byte[m_size];
			Array.Copy(m_buffer, result, m_size);
			return result;
		}

		public UInt32 GetBufferSize()
		{
			return (UInt32)m_size;
		}

		public void Clear()
		{
			m_size = 0;
		}
	}
}
