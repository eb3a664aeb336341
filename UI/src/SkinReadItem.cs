/*
 * Holds one node of a parsed skin tree: a named item with a text Value and, for objects, child
 * items kept both by name in Fields and in read order in FieldList. Items are recycled through a
 * static queue: Get takes one from the queue or allocates a new one, and Free clears it and
 * enqueues it. The instance Free first recurses into the children. The typed Read methods turn
 * text into values, falling back to defaults for missing or unparsable input and matching the
 * formats SkinStringWriter emits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UI
{
    public class SkinReadItem
    {
        /// <summary>
        /// Shared by every caller in the process; nodes only come back here through Free.
        /// </summary>
        public static Queue<SkinReadItem> Pool = new Queue<SkinReadItem>();

        /// <summary>
        /// An item from the pool keeps its old Name, because Free clears only Fields, FieldList
        /// and Value. Callers set Name again after Get.
        /// </summary>
        public static SkinReadItem Get(string dat)
        {
            SkinReadItem s;

            // A pooled item gets Value set even when dat is null, while a new item leaves Value
            // null in that case.
            if (Pool.Count > 0)
            {
                SkinReadItem oc = Pool.Dequeue();
                oc.Value = dat;
                return oc;
            }

            s = new SkinReadItem();

            if (dat != null)
            {
                s.Value = dat;
            }

            return s;
        }

        /// <summary>
        /// The dictionary and list are emptied but kept, so a reused item does not reallocate them,
        /// and IsObject reads false until fields are added again.
        /// </summary>
        public static void Free(SkinReadItem oc)
        {
            if (oc.Fields != null)
                oc.Fields.Clear();
            if (oc.FieldList != null)
                oc.FieldList.Clear();

            oc.Value = "";

            Pool.Enqueue(oc);
        }

        public void Free()
        {
            if (Fields != null)
            {
                // Children are freed before Free(this) clears the dictionary, since after the
                // clear this item no longer holds them.
                foreach (var o in Fields.Values)
                {
                    o.Free();
                }
            }

            Free(this);
        }

        public string Name;
        public string Value;
        public Dictionary<string, SkinReadItem> Fields;
        public List<SkinReadItem> FieldList;

        public bool IsObject { get { return Fields != null && (Fields.Count > 0); } }

        /// <summary>
        /// Picks the first non-empty choice: Name "Width" with Value "10" gives "Width (10)", Name
        /// alone gives "Width", Value alone gives "10", otherwise the ToString of a child field
        /// called "Name", else "".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Name))
                if (!String.IsNullOrEmpty(Value))
                    return Name + " (" + Value + ")";
                else
                    return Name;
            else if (!String.IsNullOrEmpty(Value))
                return Value;
            else if (Fields != null && Fields.ContainsKey("Name"))
                return Fields["Name"].ToString();
            else
                return "";
        }

        public SkinReadItem ReadObject(string name) { return Fields != null && Fields.ContainsKey(name) ? Fields[name] : null; }

        /// <summary>
        /// Indexes by read order in FieldList; an index at or past Count returns null.
        /// </summary>
        public SkinReadItem ReadObject(int num) { return FieldList != null && FieldList.Count > num ? FieldList[num] : null; }

        /// <summary>
        /// Field readers return the type's default (0, false) when Fields is null, the key is
        /// absent or TryParse fails; numbers are parsed with the current culture because no format
        /// provider is passed.
        /// </summary>
        public byte ReadByte(string s) { byte b = 0; if (Fields != null && Fields.ContainsKey(s)) byte.TryParse(Fields[s].Value, out b); return b; }

        public short ReadInt16(string s) { short b = 0; if (Fields != null && Fields.ContainsKey(s)) short.TryParse(Fields[s].Value, out b); return b; }

        public int ReadInt32(string s) { int b = 0; if (Fields != null && Fields.ContainsKey(s)) int.TryParse(Fields[s].Value, out b); return b; }

        public long ReadInt64(string s) { long b = 0; if (Fields != null && Fields.ContainsKey(s)) long.TryParse(Fields[s].Value, out b); return b; }

        public ushort ReadUInt16(string s) { ushort b = 0; if (Fields != null && Fields.ContainsKey(s)) ushort.TryParse(Fields[s].Value, out b); return b; }

        public uint ReadUInt32(string s) { uint b = 0; if (Fields != null && Fields.ContainsKey(s)) uint.TryParse(Fields[s].Value, out b); return b; }

        public ulong ReadUInt64(string s) { ulong b = 0; if (Fields != null && Fields.ContainsKey(s)) ulong.TryParse(Fields[s].Value, out b); return b; }

        public float ReadFloat(string s) { float b = 0; if (Fields != null && Fields.ContainsKey(s)) float.TryParse(Fields[s].Value, out b); return b; }

        public double ReadDouble(string s) { double b = 0; if (Fields != null && Fields.ContainsKey(s)) double.TryParse(Fields[s].Value, out b); return b; }

        public bool ReadBool(string s) { bool b = false; if (Fields != null && Fields.ContainsKey(s)) bool.TryParse(Fields[s].Value, out b); return b; }

        public DateTime ReadDateTime(string s)
        {
            // Only the exact "dd.MM.yyyy HH:mm:ss" pattern in the invariant culture is accepted,
            // the one the writer uses; anything else yields DateTime.MinValue.
            DateTime b = DateTime.MinValue; if (Fields != null && Fields.ContainsKey(s))
                DateTime.TryParseExact(Fields[s].Value, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                    out b); return b;
        }

        /// <summary>
        /// Turns the newline marker back into Environment.NewLine; a missing key gives "", not
        /// null.
        /// </summary>
        public string ReadString(string s) { string b = ""; if (Fields != null && Fields.ContainsKey(s)) b = String1310Decode(Fields[s].Value); return b; }

        /// <summary>
        /// Returns null for a missing key; a present value that is not valid Base64 makes
        /// Convert.FromBase64String throw.
        /// </summary>
        public byte[] ReadBytes(string s) { byte[] b = null; if (Fields != null && Fields.ContainsKey(s)) b = Convert.FromBase64String(Fields[s].Value); return b; }

        /// <summary>
        /// The parameterless readers parse this item's own Value with the same defaults; an empty
        /// or null Value skips parsing.
        /// </summary>
        public byte ReadByte() { byte b = 0; if (!String.IsNullOrEmpty(Value)) byte.TryParse(Value, out b); return b; }

        public short ReadInt16() { short b = 0; if (!String.IsNullOrEmpty(Value)) short.TryParse(Value, out b); return b; }

        public int ReadInt32() { int b = 0; if (!String.IsNullOrEmpty(Value)) Int32.TryParse(Value, out b); return b; }

        public long ReadInt64() { long b = 0; if (!String.IsNullOrEmpty(Value)) long.TryParse(Value, out b); return b; }

        public ushort ReadUInt16() { ushort b = 0; if (!String.IsNullOrEmpty(Value)) ushort.TryParse(Value, out b); return b; }

        public uint ReadUInt32() { uint b = 0; if (!String.IsNullOrEmpty(Value)) uint.TryParse(Value, out b); return b; }

        public ulong ReadUInt64() { ulong b = 0; if (!String.IsNullOrEmpty(Value)) ulong.TryParse(Value, out b); return b; }

        public float ReadFloat() { float b = 0; if (!String.IsNullOrEmpty(Value)) float.TryParse(Value, out b); return b; }

        public double ReadDouble() { double b = 0; if (!String.IsNullOrEmpty(Value)) double.TryParse(Value, out b); return b; }

        public bool ReadBool() { bool b = false; if (!String.IsNullOrEmpty(Value)) bool.TryParse(Value, out b); return b; }

        public DateTime ReadDateTime()
        {
            DateTime b = DateTime.MinValue; if (!String.IsNullOrEmpty(Value))
                DateTime.TryParseExact(Value, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None,
                    out b);
            return b;
        }

        public string ReadString() { string b = ""; if (!String.IsNullOrEmpty(Value)) b = String1310Decode(Value); return b; }

        public byte[] ReadBytes() { byte[] b = null; if (!String.IsNullOrEmpty(Value)) b = Convert.FromBase64String(Value); return b; }

        public bool Exists(string key)
        {
            return Fields != null && Fields.ContainsKey(key);
        }

        /// <summary>
        /// Reverses SkinStringWriter.String1310Encode; a null input throws inside Replace and is
        /// caught, giving "".
        /// </summary>
        public static string String1310Decode(string s)
        {
            try
            {
                return s.Replace("#&1310", Environment.NewLine);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
