/*
 * Reads values back from a byte buffer or file in the layout GBufferWriter produces. Values must
 * be read in the same order and with the same types they were written. A map from integer key to
 * already-read object lasts until Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleRia
{
	public class GBufferReader : IDisposable
	{

		private Dictionary<int, object> objects = new Dictionary<int, object>();

		private MemoryStream ms;

		private BinaryReader br;

		public int Position { get { return (int)ms.Position; } set { ms.Position = value; } }

		public GBufferReader()
		{
			ms = new MemoryStream();
			br = new BinaryReader(ms);
		}

		public GBufferReader(byte[] buf, int pos = 0)
		{

			// Reading starts at pos, and Position counts from pos.
			ms = new MemoryStream(buf, pos, buf.Length - pos);
			br = new BinaryReader(ms);

		}

		public GBufferReader(string fileName)
		{
			// A missing file gives an empty stream, so the first read throws EndOfStreamException.
			if (File.Exists(fileName))
			{
				byte[] buf = File.ReadAllBytes(fileName);
				ms = new MemoryStream(buf);
				br = new BinaryReader(ms);
			}
			else
			{
				ms = new MemoryStream();
				br = new BinaryReader(ms);
			}
		}

		#region IDisposable Members

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				objects.Clear();
				objects = null;
				br.Dispose();
				ms.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public bool ContainReadObject(int key)
		{
			return objects.ContainsKey(key);
		}

		public void AddToReadObject(int key, object value)
		{
			objects[key] = value;
		}

		public object GetReadObject(int key)
		{
			// Throws KeyNotFoundException for an unknown key, so check ContainReadObject first.
			return objects[key];
		}

		#endregion

		public int ReadInt32()
		{
			return br.ReadInt32();
		}

		public uint ReadUInt32()
		{
			return br.ReadUInt32();
		}

		public Int16 ReadInt16()
		{
			return br.ReadInt16();
		}

		public UInt16 ReadUInt16()
		{
			return br.ReadUInt16();
		}

		public long ReadInt64()
		{
			return br.ReadInt64();
		}

		public ulong ReadUInt64()
		{
			return br.ReadUInt64();
		}

		public float ReadFloat()
		{
			return br.ReadSingle();
		}

		public double ReadDouble()
		{
			return br.ReadDouble();
		}

		public string ReadString()
		{
			return br.ReadString();
		}

		public byte[] ReadBytes()
		{
			// A count of -1, which is written for a null array, gives null. A count of 0 gives an
			// empty array.
			int cnt = br.ReadInt32();
			return cnt >= 0 ? br.ReadBytes(cnt) : null;
		}

		public DateTime ReadDateTime()
		{
			// Restores the Int64 from DateTime.ToBinary, which keeps the Kind.
			return DateTime.FromBinary(br.ReadInt64());
		}



		public bool ReadBoolean()
		{
			return br.ReadBoolean();
		}

		public byte ReadByte()
		{
			return br.ReadByte();
		}

		/// <summary>
		/// Reads width, height and byte count, then block-copies the bytes into a new array. A 2 by
		/// 3 array arrives as 2, 3, 6 and six bytes. A length of 0 returns null.
		/// </summary>
		public byte[,] ReadBytes2()
		{
			int w = br.ReadInt32();
			int h = br.ReadInt32();
			int len = br.ReadInt32();
			if (len > 0)
			{
				byte[] buf = br.ReadBytes(len);
				byte[,] d = new byte[w, h];
				Buffer.BlockCopy(buf, 0, d, 0, len);
				return d;
			}
			else return null;
		}
	}
}
