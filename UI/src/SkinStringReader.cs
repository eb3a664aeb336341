/*
 * Splits text into lines and walks them once, recursing on each object line so that nested objects
 * become child SkinReadItems of the item being filled. The tree hangs off a pooled root from
 * SkinReadItem.Get, exposed as RootObject, which stays null when the input is null or empty.
 */
using System;

namespace UI
{
    /// <summary>
    /// Builds a SkinReadItem tree from the lines written by SkinStringWriter. Indentation is
    /// trimmed and ignored, and a value keeps its trailing spaces; only the O/E markers give the
    /// nesting.
    /// </summary>
    public class SkinStringReader : IDisposable
    {
        private const string OBJECT = "O";
        private const string FIELD = "P";
        private const string END = "E";
        private const string VALUE = "=";

        private string[] buf;
        private SkinReadItem obj;

        public SkinReadItem RootObject { get { return obj; } }

        public void Dispose()
        {
            buf = null;
        }

        public SkinStringReader(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // When Environment.NewLine has two characters, splitting on each one separately
                // leaves empty pieces between them; these fail the length check in readObj and are
                // skipped.
                buf = data.Split(Environment.NewLine.ToCharArray());
                readAll();
            }
        }

        public SkinStringReader(string[] data)
        {
            buf = data;
            readAll();
        }

        private void readAll()
        {
            if (buf != null && buf.Length > 0)
            {
                obj = SkinReadItem.Get(null);
                readObj(0, obj);
            }
        }

        /// <summary>
        /// Returns the index of the E line that closed o, or buf.Length at the end of input; the
        /// caller's i++ then steps past that E line.
        /// </summary>
        private int readObj(int idx, SkinReadItem o)
        {
            int i = idx;

            while (i < buf.Length)
            {
                string s = buf[i].TrimStart();

                // Lines of one or two characters carry no name and are ignored; the character at
                // index 1 is skipped unchecked as the separator.
                if (s.Length > 2)
                {
                    string t = s.Substring(0, 1);

                    if (t == FIELD)
                    {
                        if (s.Contains(VALUE))
                        {
                            // For "P.Width=10" IndexOf finds '=' at 7, so name is "Width" and
                            // value is "10"; any later '=' stays in the value.
                            string name = s.Substring(2, s.IndexOf(VALUE) - 2);
                            string value = s.Substring(s.IndexOf(VALUE) + 1);

                            if (name != "")
                            {
                                if (o.Fields == null)
                                    o.Fields = new System.Collections.Generic.Dictionary<string, SkinReadItem>();

                                // A repeated name replaces the dictionary entry, but both items
                                // are appended to FieldList.
                                o.Fields[name] = SkinReadItem.Get(value);
                                o.Fields[name].Name = name;


                                if (o.FieldList == null)
                                    o.FieldList = new System.Collections.Generic.List<SkinReadItem>();

                                o.FieldList.Add(o.Fields[name]);
                            }
                        }
                    }
                    else if (t == OBJECT)
                    {
                        string name = s.Substring(2);

                        if (name != "")
                        {
                            if (o.Fields == null)
                                o.Fields = new System.Collections.Generic.Dictionary<string, SkinReadItem>();

                            o.Fields[name] = SkinReadItem.Get(null);
                            o.Fields[name].Name = name;

                            if (o.FieldList == null)
                                o.FieldList = new System.Collections.Generic.List<SkinReadItem>();

                            o.FieldList.Add(o.Fields[name]);

                            // The child is filled from the next line up to its own E line.
                            i++;
                            i = readObj(i, o.Fields[name]);
                        }
                    }
                    else if (t == END)
                    {
                        return i;
                    }
                }

                i++;
            }

            return i;
        }
    }
}
