/*
 * Serializes values into a memory stream in the layout GBufferReader reads. When the file
 * constructor is used, the stream is saved to that file on Dispose. A set of integer keys lets
 * callers mark objects already written.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleRia
{
	public class GBufferWriter : IDisposable
	{

		private HashSet<int> objSet = new HashSet<int>();

		private MemoryStream ms;

		private BinaryWriter bw;

		/// <summary>
		/// Stays empty unless the file constructor was used, and Dispose writes a file only when it
		/// is not empty.
		/// </summary>
		private string fileName = "";

		public int Position { get { return (int)ms.Position; } set { ms.Position = value; } }

		public bool ContainSavedObject(int key)
		{
			return objSet.Contains(key);
		}

		public void AddToSaveObject(int key)
		{
			objSet.Add(key);
		}

		public void Dispose()
		{
			objSet.Clear();
			objSet = null;
			// The file is written before the streams are disposed.
			if (fileName != "")
				File.WriteAllBytes(fileName, ms.ToArray());
			bw.Dispose();
			ms.Dispose();

		}

		public GBufferWriter(int size)
		{

			ms = new MemoryStream(size);
			bw = new BinaryWriter(ms);
		}

		public GBufferWriter()
		{
			ms = new MemoryStream();
			bw = new BinaryWriter(ms);
		}

		public GBufferWriter(byte[] buf, int pos)
		{
			// Writes go into the caller's array from pos onward. This stream cannot grow, so
			// writing past the end of buf throws.
			ms = new MemoryStream(buf, pos, buf.Length - pos);
			bw = new BinaryWriter(ms);
		}

		public GBufferWriter(string toFileName)
		{
			fileName = toFileName;
			ms = new MemoryStream();
			bw = new BinaryWriter(ms);
		}


		public void Write(long value)
		{
			bw.Write(value);
		}

		public void Write(ulong value)
		{
			bw.Write(value);
		}

		public void Write(Int32 value)
		{
			bw.Write(value);
		}


		public void Write(UInt32 value)
		{
			bw.Write(value);
		}

		public void Write(Int16 value)
		{
			bw.Write(value);
		}

		public void Write(UInt16 value)
		{
			bw.Write(value);
		}


		public void Write(float value)
		{
			bw.Write(value);
		}

		public void Write(double value)
		{
			bw.Write(value);
		}

		public void Write(DateTime value)
		{
			bw.Write(value.ToBinary());
		}

		/// <summary>
		/// A null array is written as count -1, so ReadBytes can return null.
		/// </summary>
		public void Write(byte[] n)
		{
			if (n == null)
				bw.Write(-1);
			else
			{
				bw.Write(n.Length);
				bw.Write(n);
			}
		}

		/// <summary>
		/// Uses the same count-prefixed layout as Write(byte[]) but covers only the first sz bytes.
		/// </summary>
		public void Write(byte[] n, int sz)
		{
			bw.Write(sz);
			bw.Write(n, 0, sz);
		}

		public void Write(string s)
		{
			// A null string is stored as empty, so it reads back as "".
			if (s == null) s = "";
			bw.Write(s);
		}

		public void Write(bool n)
		{
			bw.Write(n);
		}

		public void Write(byte n)
		{
			bw.Write(n);
		}

		public byte[] ToArray()
		{
			return ms.ToArray();
		}

		/// <summary>
		/// Null and empty arrays both become three zeros, which ReadBytes2 turns into null.
		/// </summary>
		public void Write(byte[,] n)
		{
			if (n != null && n.Length > 0)
			{
				bw.Write(n.GetLength(0));
				bw.Write(n.GetLength(1));
				bw.Write(n.Length);

				byte[] buf = new byte[n.Length];
				Buffer.BlockCopy(n, 0, buf, 0, n.Length);
				bw.Write(buf);
			}
			else
			{
				bw.Write(0);
				bw.Write(0);
				bw.Write(0);
			}
		}
	}
}
