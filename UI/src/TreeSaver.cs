/*
 * Reads and writes a line-per-item tree format through TreeIOItem, which parses one line into
 * mode, name, optional id and value, or rebuilds a line from those parts. TreeSaver writes items
 * either as text lines to a file or as length-prefixed UTF-8 records in memory, indenting two
 * spaces per open object; ToArray then fills in the record count and compresses. TreeLoader reads
 * either form back one item at a time, returning an item with Mode 0 once the data is exhausted.
 */
using WelleRia;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
namespace UI
{
    public struct TreeIOItem
    {
        private const char NAME_SEPARATOR = '.';
        public const char OBJECT = 'O';
        public const char PROP = 'P';
        public const char END = 'E';
        private const char VALUE = '=';
        private const char IDOLD = '_';
        private const char ID = '-';

        public char Mode;
        public string Name;
        public string PropID;
        public string Value;
        public string Data;

        /// <summary>
        /// If the current culture uses ".", commas become "."; otherwise dots become the culture's
        /// separator, so "1.5" becomes "1,5" under a comma culture before TryParse, which uses the
        /// current culture.
        /// </summary>
        private string checkSeparator(string str)
        {
            // при сохранении сепаратор машинный, но при загрузке
            // загружается сепаратор из панели управления - они могут
            // отличаться, поэтому делаем проверку и правим сепаратор.

            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                return str.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            else
                return str.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }

        public byte ReadByte() { byte b = 0; if (!String.IsNullOrEmpty(Value)) Byte.TryParse(Value, out b); return b; }

        public short ReadInt16() { short b = 0; if (!String.IsNullOrEmpty(Value)) Int16.TryParse(Value, out b); return b; }

        public int ReadInt32() { int b = 0; if (!String.IsNullOrEmpty(Value)) Int32.TryParse(Value, out b); return b; }

        public long ReadInt64() { long b = 0; if (!String.IsNullOrEmpty(Value)) Int64.TryParse(Value, out b); return b; }

        public ushort ReadUInt16() { ushort b = 0; if (!String.IsNullOrEmpty(Value)) UInt16.TryParse(Value, out b); return b; }

        public uint ReadUInt32() { uint b = 0; if (!String.IsNullOrEmpty(Value)) UInt32.TryParse(Value, out b); return b; }

        public ulong ReadUInt64() { ulong b = 0; if (!String.IsNullOrEmpty(Value)) UInt64.TryParse(Value, out b); return b; }

        public float ReadFloat()
        {
            float b = 0;
            if (!String.IsNullOrEmpty(Value))
            {
                var v = checkSeparator(Value);
                Single.TryParse(v, out b);
            }
            return b;
        }

        public double ReadDouble()
        {
            double b = 0;
            if (!String.IsNullOrEmpty(Value))
            {
                var v = checkSeparator(Value);
                Double.TryParse(v, out b);
            }
            return b;
        }

        public bool ReadBool() { bool b = false; if (!String.IsNullOrEmpty(Value)) Boolean.TryParse(Value, out b); return b; }

        public DateTime ReadDateTime()
        {
            DateTime b = DateTime.MinValue;

            if (!String.IsNullOrEmpty(Value))
                DateTime.TryParseExact(Value, "dd.MM.yyyy HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out b);

            return b;
        }

        /// <summary>
        /// Returns Value as stored; decoding of the newline marker and of compressed values already
        /// happened in the constructor.
        /// </summary>
        public string ReadString() { string b = ""; if (!String.IsNullOrEmpty(Value)) b = Value; return b; }

        public TreeIOItem(string data)
        {
            // The line is trimmed, so saved indentation is dropped; a null line throws here,
            // outside the try.
            Data = data.Trim();
            Mode = (char)0;
            Name = "";
            Value = "";
            PropID = "";

            try
            {
                if (!string.IsNullOrEmpty(Data))
                {
                    Mode = Data[0];
                    int separatorTypeObj = -1;

                    // Object lines longer than 17 characters look for an id marker within their
                    // last 17 characters, a '-' first and then a '_': "O.MainPanel-" followed by a
                    // 16-character id has length 28, the search starts at 11 and finds '-' there,
                    // giving Name "MainPanel" and the id as PropID.
                    if (Mode == OBJECT && Data.Length > 17)
                    {
                        separatorTypeObj = Data.IndexOf(ID, Data.Length - 17);

                        // OLD
                        if (separatorTypeObj == -1)
                            separatorTypeObj = Data.IndexOf(IDOLD, Data.Length - 17);
                    }

                    int index = Data.IndexOf(VALUE);

                    // separatorTypeObj > 1 needs an id marker after the mode and separator;
                    // otherwise the first '=' splits name and value, and a line with neither takes
                    // everything after index 2 as the name.
                    if (separatorTypeObj > 1)
                    {
                        Name = Data.Substring(2, separatorTypeObj - 2);
                        PropID = Data.Substring(separatorTypeObj + 1);
                    }
                    else if (index > 1)
                    {
                        Name = Data.Substring(2, index - 2);
                        Value = Data.Substring(index + 1);

                        if (Value.Length > 0)
                        {
                            // A leading '#' not followed by the newline marker marks a value that
                            // Build stored as Base64 of Utils.Compress output, and it is decoded
                            // back to UTF-8 text; a leading '@' is dropped before marker decoding.
                            if (Value[0] == '#' && Value.Substring(0, 6) != "#&1310")
                            {
                                string val = Value.Substring(1);
                                Value = Encoding.UTF8.GetString(WelleRia.Utils.Decompress(Convert.FromBase64String(val)));
                            }
                            else if (Value[0] == '@')
                            {
                                string val = Value.Substring(1);
                                Value = SkinReadItem.String1310Decode(val);
                            }
                            else
                                Value = SkinReadItem.String1310Decode(Value);
                        }
                    }
                    else
                        Name = Data.Substring(2);
                }
            }
            catch (Exception ex)
            {
                // Any parse failure is handed to Error.AddError and keeps the fields set so far,
                // so an item is still returned.
                Error.AddError(ex);
            }
        }

        /// <summary>
        /// True only for a non-empty string made of ASCII letters, digits and underscores.
        /// </summary>
        public static bool CheckUTF8(string str)
        {
            return Regex.IsMatch(str, @"^[a-zA-Z0-9_]+$");
        }

        public string Build()
        {
            // Data already set, whether parsed in the constructor or from an earlier Build, is
            // returned as is, so later changes to the other fields are ignored.
            if (String.IsNullOrEmpty(Data))
            {
                Data = Mode.ToString();
                Data += NAME_SEPARATOR + Name;

                if (!String.IsNullOrEmpty(PropID))
                    Data += ID + PropID;

                if (!String.IsNullOrEmpty(Value))
                {
                    // Values over 4000 characters are compressed and Base64-encoded behind '#',
                    // which the constructor recognises; shorter ones only have newlines replaced
                    // by the marker, so Mode 'P', Name "Width", Value "10" builds "P.Width=10".
                    if (Value.Length > 4000)
                    {
                        Value = "#" + Convert.ToBase64String(Utils.Compress(Encoding.UTF8.GetBytes(Value), 1));
                    }
                    else
                        Value = SkinStringWriter.String1310Encode(Value);

                    Data += VALUE + Value;
                }
            }

            return Data;
        }

        public override string ToString()
        {
            return Mode + NAME_SEPARATOR.ToString() + Name;
        }
    }

    public class TreeSaver : IDisposable
    {
        private FileStream fs;
        private TextWriter tw;

        private bool useBin;
        /// <summary>
        /// Counts every written item, end lines included; ToArray stores it in the leading Int32.
        /// </summary>
        private int saveCount;

        public MemoryStream ms;
        private System.IO.BinaryWriter bw;

        private string space = "";

        public TreeSaver(string fileName)
        {
            fs = System.IO.File.Create(fileName);
            tw = new System.IO.StreamWriter(fs);
        }

        public TreeSaver()
        {
            useBin = true;
            ms = new MemoryStream();
            bw = new System.IO.BinaryWriter(ms);
            // Reserves the first four bytes for the item count that ToArray writes over.
            bw.Write(0);
        }

        /// <summary>
        /// Call only after the last Write and only on an instance from the parameterless
        /// constructor: it rewinds to offset 0 to overwrite the placeholder, leaving the position
        /// at 4.
        /// </summary>
        public byte[] ToArray()
        {
            ms.Position = 0;

            // пишем количество объектов
            bw.Write(saveCount);

            return WelleRia.Utils.Compress(ms.ToArray(), 1);
        }

        public void Dispose()
        {
            if (tw != null)
            {
                tw.Dispose();
                tw = null;
            }

            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }

            if (bw != null)
            {
                bw.Dispose();
                bw = null;
            }

            if (ms != null)
            {
                ms.Dispose();
                ms = null;
            }
        }

        public void Write(TreeIOItem item)
        {
            // end
            if (item.Mode == TreeIOItem.END)
                space = space.Substring(0, space.Length - 2);

            if (!useBin)
                tw.WriteLine(space + item.Build());
            else
            {
                // Each record is an Int32 byte length followed by the UTF-8 bytes, indentation
                // included.
                byte[] bytes = Encoding.UTF8.GetBytes(space + item.Build());
                bw.Write(bytes.Length);
                bw.Write(bytes, 0, bytes.Length);
            }

            saveCount++;

            // object
            if (item.Mode == TreeIOItem.OBJECT)
                space += "  ";
        }
    }

    public class TreeLoader : IDisposable
    {
        private FileStream fs;
        private System.IO.StreamReader sr;

        private bool useBin;

        private MemoryStream ms;
        private BinaryReader br;

        /// <summary>
        /// In memory mode, reports the end once at most one byte remains.
        /// </summary>
        public bool EndFile
        {
            get
            {
                if (!useBin)
                    return sr.EndOfStream;
                else
                    return ms.Position >= ms.Length - 1;
            }
        }

        /// <summary>
        /// The item count at the start is skipped; reading stops at the end of the data.
        /// </summary>
        public TreeLoader(byte[] b)
        {
            // Expects the output of TreeSaver.ToArray.
            byte[] data = WelleRia.Utils.Decompress(b);
            ms = new MemoryStream(data);
            br = new BinaryReader(ms);
            br.ReadInt32();
            useBin = true;
        }

        /// <summary>
        /// The whole file is loaded into memory and read back as text lines.
        /// </summary>
        public TreeLoader(string fileName)
        {
            byte[] b = File.ReadAllBytes(fileName);
            ms = new MemoryStream(b);
            sr = new System.IO.StreamReader(ms);
        }

        public void Dispose()
        {
            if (sr != null)
            {
                sr.Dispose();
                sr = null;
            }
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }

            if (br != null)
            {
                br.Dispose();
                br = null;
            }

            if (ms != null)
            {
                ms.Dispose();
                ms = null;
            }
        }

        public TreeIOItem Read()
        {
            if (!useBin)
            {
                if (!sr.EndOfStream)
                    return new TreeIOItem(sr.ReadLine());
            }
            else
            {
                // A record is read only when more than four bytes remain, that is, more than a
                // bare length prefix.
                if (ms.Position < ms.Length - 4)
                {
                    int len = br.ReadInt32();
                    byte[] data = br.ReadBytes(len);
                    string str = System.Text.Encoding.UTF8.GetString(data);
                    return new TreeIOItem(str);
                }
            }

            return new TreeIOItem("");
        }
    }
}
