/*
 * Builds the text that SkinStringReader parses, one line per call, made of caller-given
 * indentation, a mark, a dot and a name, plus "=" and the value for fields. Values equal to the
 * type's default (zero, false, MinValue, empty or null) are not written, so the reader's defaults
 * for a missing field restore them. Object and end lines must be paired by the caller, since
 * nothing here checks nesting.
 */
using System;
using System.Text;

namespace UI
{
    public class SkinStringWriter : IDisposable
    {
        /// <summary>
        /// Replaces every Environment.NewLine with a marker so a multi-line string fits on one
        /// line; a null string throws inside Replace and is caught, giving "".
        /// </summary>
        public static string String1310Encode(string s)
        {
            try
            {
                return s.Replace(Environment.NewLine, "#&1310");
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The separator sits at index 1, which SkinStringReader skips when it takes the name from
        /// index 2.
        /// </summary>
        string separator = ".";

        string objectMark = "O";
        string fieldMark = "P";
        string endMark = "E";
        string valueMark = "=";

        private StringBuilder buffer = new StringBuilder();

        /// <summary>
        /// ws is only prefixed; the reader trims it and nests by O and E lines instead.
        /// </summary>
        public void WriteObject(string ws, string name) { buffer.AppendLine(ws + objectMark + separator + name); }

        public void WriteEndObject(string ws, string name) { buffer.AppendLine(ws + endMark + separator + name); }

        public void WriteField(string ws, string name, byte value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, short value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, int value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, long value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, sbyte value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, ushort value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, uint value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, ulong value) { if (value != 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        /// <summary>
        /// "value &gt; 0 || value &lt; 0" is false for both zero and NaN, so neither is written;
        /// the number is formatted with the current culture.
        /// </summary>
        public void WriteField(string ws, string name, float value) { if (value > 0 || value < 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, double value) { if (value > 0 || value < 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        public void WriteField(string ws, string name, bool value) { if (value == true)/*пишем только true*/buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString()); }

        /// <summary>
        /// Uses the same exact pattern and invariant culture that SkinReadItem.ReadDateTime
        /// expects.
        /// </summary>
        public void WriteField(string ws, string name, DateTime value) { if (value != DateTime.MinValue) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + value.ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)); }

        public void WriteField(string ws, string name, string value) { if (!String.IsNullOrEmpty(value)) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + String1310Encode(value)); }

        /// <summary>
        /// Stored as Base64 so arbitrary bytes stay on one line.
        /// </summary>
        public void WriteField(string ws, string name, byte[] value) { if (value != null && value.Length > 0) buffer.AppendLine(ws + fieldMark + separator + name + valueMark + Convert.ToBase64String(value)); }

        public override string ToString()
        {
            return buffer.ToString();
        }

        /// <summary>
        /// Splits on the newline characters and drops the empty pieces, so blank lines vanish as
        /// well.
        /// </summary>
        public string[] GetLines()
        {
            string str = buffer.ToString();
            string[] lines = str.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return lines;
        }

        /// <summary>
        /// The buffer is set to null, so any later write or ToString throws.
        /// </summary>
        public void Dispose()
        {
            buffer.Clear();
            buffer = null;
        }
    }
}
