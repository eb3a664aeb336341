using System;
using System.IO;
using System.Threading;
using WelleRia;
using Xunit;

/// <summary>
/// xUnit tests that pin down the observable behavior of the WelleRia types; each Fact builds its
/// own input, mostly under fresh temp folders, so the tests share no files.
/// </summary>
public class WelleRiaTests
{
    /// <summary>
    /// Makes a new empty folder under the system temp path, named from a 32-hex-digit Guid, so each
    /// call gets its own place to write.
    /// </summary>
    static string tempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "wr_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void IniFile_LoadsSavesAndReadsValues()
    {
        var file = Path.Combine(tempDir(), "a.ini");
        // The first line has two '=' signs, so the value must be split at the first one only. The
        // last line has no '=' at all, and the Single check at the end shows it is not kept as an
        // entry.
        File.WriteAllText(file, "Name=x=y\nCount=12\nbad line\n");
        var ini = new IniFile(file);
        Assert.Equal("x=y", ini["Name"]);
        Assert.Equal(12, ini.GetIntValue("Count"));
        // GetIntValue gives 0 both for text that is not a number and for a key that is absent.
        Assert.Equal(0, ini.GetIntValue("Name"));
        Assert.Equal(0, ini.GetIntValue("Missing"));
        Assert.Equal("", ini["Missing"]);

        ini["Count"] = "13";
        // The static read of the file sees the new value, so setting through the indexer writes
        // the file at once. The lower-case key still matches "Count".
        Assert.Equal("13", IniFile.GetValue(file, "count"));
        Assert.Equal("", IniFile.GetValue(file + ".none", "count"));

        ini.Remove("Name");
        Assert.False(ini.Exists("Name"));

        var copy = new IniFile();
        // Serialize and Deserialize carry the entries from one object to the other without a file.
        copy.Deserialize(ini.Serialize());
        Assert.Equal("13", copy["Count"]);
        Assert.Single(copy.Data);
    }

    [Fact]
    public void GBuffer_RoundTripsEveryType()
    {
        var date = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        var grid = new byte[,] { { 1, 2, 3 }, { 4, 5, 6 } };
        byte[] data;
        using (var w = new GBufferWriter())
        {
            w.Write(-5L); w.Write(5UL); w.Write(-6); w.Write(6U); w.Write((short)-7); w.Write((ushort)7);
            // A null array and an empty array are written apart and read back apart, as null and
            // as empty.
            w.Write(1.5f); w.Write(2.25); w.Write(date); w.Write(new byte[] { 9, 8 }); w.Write((byte[])null);
            // A null string is read back as an empty string, not as null.
            w.Write(new byte[0]); w.Write((string)null); w.Write("text"); w.Write(true); w.Write((byte)200);
            w.Write(grid); w.Write((byte[,])null);
            data = w.ToArray();
        }
        using (var r = new GBufferReader(data))
        {
            Assert.Equal(-5L, r.ReadInt64()); Assert.Equal(5UL, r.ReadUInt64());
            Assert.Equal(-6, r.ReadInt32()); Assert.Equal(6U, r.ReadUInt32());
            Assert.Equal((short)-7, r.ReadInt16()); Assert.Equal((ushort)7, r.ReadUInt16());
            Assert.Equal(1.5f, r.ReadFloat()); Assert.Equal(2.25, r.ReadDouble());
            Assert.Equal(date, r.ReadDateTime());
            Assert.Equal(new byte[] { 9, 8 }, r.ReadBytes());
            Assert.Null(r.ReadBytes());
            Assert.Empty(r.ReadBytes());
            Assert.Equal("", r.ReadString()); Assert.Equal("text", r.ReadString());
            Assert.True(r.ReadBoolean()); Assert.Equal(200, r.ReadByte());
            Assert.Equal(grid, r.ReadBytes2());
            Assert.Null(r.ReadBytes2());
            // After reading every value back, the reader must stand exactly at the end of the
            // data.
            Assert.Equal(data.Length, r.Position);
        }

        // A part of an array, a reader starting at an offset, and a file written on Dispose.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
        using (var w = new GBufferWriter(file))
        {
            // The second argument limits the write to the first 2 bytes, giving { 1, 2 }. The file
            // is only read after the using block ends.
            w.Write(new byte[] { 1, 2, 3, 4, 5 }, 2); w.Write(777);
        }
        using (var r = new GBufferReader(file))
        {
            Assert.Equal(new byte[] { 1, 2 }, r.ReadBytes()); Assert.Equal(777, r.ReadInt32());
        }
        File.Delete(file);
        // The reader starts at offset 4 and skips the four filler bytes; 42, 0, 0, 0 is read as
        // the Int32 42.
        using (var r = new GBufferReader(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD, 42, 0, 0, 0 }, 4))
            Assert.Equal(42, r.ReadInt32());

        // A size is where the buffer starts: it holds what was written, and more fits.
        using (var w = new GBufferWriter(8))
        {
            w.Write(5);
            Assert.Equal(4, w.ToArray().Length);
            w.Write(1L); w.Write(2L);
            // 4 bytes for the int plus 8 for each long gives 20. That is more than the starting
            // size of 8, and ToArray returns only the bytes written.
            Assert.Equal(20, w.ToArray().Length);
        }
    }

    /// <summary>
    /// Three levels deep, with ID 100 under ID 10. Only item 10 carries Data, so the two save
    /// formats can be told apart.
    /// </summary>
    static TreeItem sampleTree()
    {
        var root = new TreeItem { ID = 1, Name = "root", Info = "info", Type = 2, State = 3 };
        var a = new TreeItem { ID = 10, Name = "a", Info = "", IsObject = true, Data = new byte[] { 1, 2 } };
        a.Add(new TreeItem { ID = 100, Name = "deep", Info = "" });
        root.Add(a);
        root.Add(new TreeItem { ID = 11, Name = "b", Info = "" });
        return root;
    }

    [Fact]
    public void TreeItem_SavesAndLoadsTextAndBinary()
    {
        var dir = tempDir();
        var root = sampleTree();
        root.SaveStr(Path.Combine(dir, "t.txt"));
        root.Save(Path.Combine(dir, "t.bin"));

        var text = new TreeItem();
        text.LoadStr(Path.Combine(dir, "t.txt"));
        var bin = new TreeItem();
        bin.Load(Path.Combine(dir, "t.bin"));

        foreach (var t in new[] { text, bin })
        {
            Assert.Equal(1, t.ID);
            Assert.Equal("root", t.Name);
            Assert.Equal("info", t.Info);
            Assert.Equal(3, t.State);
            Assert.Equal(2, t.Count);
            Assert.True(t.GetItemByID(10).IsObject);
            Assert.Equal("deep", t.GetItemByID(100).Name);
        }
        // The text format does not keep Data, so it is null after LoadStr; the binary format keeps
        // it.
        Assert.Null(text.GetItemByID(10).Data);
        Assert.Equal(new byte[] { 1, 2 }, bin.GetItemByID(10).Data);

        var missing = new TreeItem { Name = "kept" };
        // Loading from a file that does not exist, in either format, leaves the item's fields as
        // they were.
        missing.LoadStr(Path.Combine(dir, "none.txt"));
        missing.Load(Path.Combine(dir, "none.bin"));
        Assert.Equal("kept", missing.Name);
    }

    [Fact]
    public void TreeItem_AddReplacesSameIdAndRemoveDropsEmptyList()
    {
        var root = sampleTree();
        // GetItemByID searches the children at any depth, as the lookup of 100 shows, but does not
        // match the item it is called on.
        Assert.Null(root.GetItemByID(1));
        var b2 = new TreeItem { ID = 11, Name = "b2" };
        root.Add(b2);
        Assert.Equal(2, root.Count);
        // An item added with an ID already present replaces the old one at the same index, so the
        // count stays 2.
        Assert.Equal("b2", root.Items[1].Name);

        // A different object with the same ID is not removed, so Remove matches by reference and
        // not by ID.
        root.Remove(new TreeItem { ID = 11 });
        Assert.Equal(2, root.Count);
        root.Remove(b2);
        root.Remove(root.Items[0]);
        // Removing the last child sets Items back to null, not to an empty list.
        Assert.Null(root.Items);
        Assert.Equal(0, root.Count);
    }

    [Fact]
    public void Uin_MakesAndFormatsIds()
    {
        long a = Uin.NewUin, b = Uin.NewUin;
        Assert.True(a > 0 && b > 0);
        Assert.NotEqual(a, b);

        // Add overwrites the top 16 bits with its second argument and keeps the lower 48:
        // 0x0007…0001 with 5 becomes 0x0005…0001, and 42 with 0 stays 42.
        Assert.Equal(0x0005_0000_0000_0001L, Uin.Add(0x0007_0000_0000_0001L, 5));
        Assert.Equal(0x0001_0000_0000_0001L, Uin.Add(0x0000_0000_0000_0001L, 1));
        Assert.Equal(42L, Uin.Add(42L, 0));

        long p = Uin.NewPropID(0x1234);
        Assert.Equal(0x1234, p & 0x7FFF);
        Assert.NotEqual(Uin.NewPropID(1) >> 15, Uin.NewPropID(1) >> 15);

        Assert.Equal("00000000000000FF", 255L.AsString());
        Assert.Equal(255L.AsString(), 255L.HexString());
        // FromString reads 16-digit strings as hex, in either case. A shorter string of digits
        // such as "255" is read as decimal. Text that is not a number, or null, gives 0.
        Assert.Equal(0x7FFF_FFFF_FFFF_FFFAL, Uin.FromString("7FFFFFFFFFFFFFFA"));
        Assert.Equal(0x255L, Uin.FromString(0x255L.AsString()));
        Assert.Equal(0xABCL, Uin.FromString("0000000000000abc"));
        Assert.Equal(255L, Uin.FromString("255"));
        Assert.Equal(0L, Uin.FromString("zz"));
        Assert.Equal(0L, Uin.FromString(null));

        // NewUin counts up to 0xFFFE: NewPropID then starts its 13-bit count again and leaves
        // the milliseconds alone.
        while ((Uin.NewUin & 0xFFFF) < 0xE000) { }
        long before = msOfYear();
        long id = Uin.NewPropID(0);
        // Bits 15 to 27 hold the count, expected to be 0 here. Bits from 28 up hold milliseconds
        // since the start of the year, which must fall between the readings taken before and
        // after.
        Assert.Equal(0, (id >> 15) & 0x1FFF);
        Assert.InRange(id >> 28, before, msOfYear());

        // Threads at once get different ids.
        var ids = new System.Collections.Concurrent.ConcurrentBag<long>();
        var threads = new Thread[4];
        for (int t = 0; t < threads.Length; t++)
        {
            threads[t] = new Thread(() => { for (int i = 0; i < 20000; i++) ids.Add(Uin.NewPropID(1)); });
            threads[t].Start();
        }
        foreach (var t in threads) t.Join();
        // 80000 ids from four threads put into a set keep the same count, so no id was made twice.
        Assert.Equal(ids.Count, new System.Collections.Generic.HashSet<long>(ids).Count);
    }

    static long msOfYear()
    {
        var now = DateTime.UtcNow;
        // Moving the date to year 1 keeps month, day and time, so the ticks divided by 10000 give
        // milliseconds since the start of the year; one second past midnight on 1 January gives
        // 1000.
        return now.AddYears(1 - now.Year).Ticks / 10000;
    }

    [Fact]
    public void CodecRijnd_EncryptsAndDecrypts()
    {
        var enc = CodecRijnd.Encrypt("secret text");
        Assert.NotEqual("secret text", System.Text.Encoding.UTF8.GetString(enc));
        Assert.Equal("secret text", CodecRijnd.Decrypt(enc));
        // An empty or null text gives null rather than an empty array. Decrypting null or empty
        // gives an empty string.
        Assert.Null(CodecRijnd.Encrypt(""));
        Assert.Null(CodecRijnd.Encrypt(null));
        Assert.Equal("", CodecRijnd.Decrypt(null));
        Assert.Equal("", CodecRijnd.Decrypt(new byte[0]));
    }

    class Item : PoolObject { }

    [Fact]
    public void ObjectPool_HandsOutFreedObjectAgain()
    {
        var pool = new ObjectPool<Item>();
        var a = pool.GetObject(null);
        var b = pool.GetObject(null);
        Assert.NotSame(a, b);
        a.Free();
        // A freed object is not handed out again at once. After the half-second sleep the pool
        // returns that same object.
        Assert.NotSame(a, pool.GetObject(null));
        Thread.Sleep(500);
        Assert.Same(a, pool.GetObject(null));
    }

    [Fact]
    public void StrBuilder_EndsEachLineOnce()
    {
        using (var sb = new StrBuilder())
        {
            sb.AppendLine("a\nb");
            sb.AppendLine("c" + Environment.NewLine);
            sb.AppendLine("");
            sb.Add("d", "e");
            sb.Add((string)null);
            sb.AppendLine("f", "g");
            var nl = Environment.NewLine;
            // A line that already ends with NewLine is not ended again. The "\n" inside "a\nb"
            // does not count as an ending. Add joins its parts with no line end and skips null,
            // and AppendLine ends each of its arguments.
            Assert.Equal("a\nb" + nl + "c" + nl + nl + "de" + "f" + nl + "g" + nl, sb.ToString());
        }
    }

    [Fact]
    public void ErrorAndLog_ReachTheirHandlers()
    {
        string err = null, log = null, log2 = null;
        Error.OnError = s => err = s;
        Error.OnLog = s => log = s;
        Log.OnLog = s => log2 = s;
        try
        {
            Error.AddError("plain");
            Assert.Equal("plain", err);
            Error.AddError(new InvalidOperationException("boom"));
            // For an exception, the text passed on contains its message.
            Assert.Contains("boom", err);
            Error.AddLog("note");
            Assert.Equal("note", log);
            Log.AddLog("line");
            Assert.Equal("line", log2);
        }
        finally
        {
            // The handlers are static, so they are reset even when an assert fails; otherwise
            // later tests would call into this test's variables.
            Error.OnError = null; Error.OnLog = null; Log.OnLog = null;
        }
        // With no handler set, AddError must return without throwing.
        Error.AddError("nobody listens");
    }

    [Fact]
    public void Sender_PassesTreesThroughDelegates()
    {
        object enumTree = null, classTree = null;
        var s = new GEngine.Sender
        {
            GetEnumTree = () => enumTree, SetEnumTree = v => enumTree = v,
            GetClassTree = () => classTree, SetClassTree = v => classTree = v
        };
        s.EnumTree = "enums";
        s.ClassTree = "classes";
        Assert.Equal("enums", s.EnumTree);
        Assert.Equal("classes", s.ClassTree);
        // The properties only call the delegates, so a Sender whose delegates are unset throws
        // when a property is read.
        Assert.Throws<NullReferenceException>(() => new GEngine.Sender().EnumTree);
    }

    [Fact]
    public void Utils_CompressesAndDeletesFolders()
    {
        var data = new byte[5000];
        for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 7);
        foreach (var level in new[] { 0, 1, 9 })
            Assert.Equal(data, Utils.Decompress(Utils.Compress(data, level)));
        // Bytes that repeat every 7 compress to fewer than 5000 at level 9.
        Assert.True(Utils.Compress(data, 9).Length < data.Length);
        // Non-ASCII text, CR LF and '=' survive the string round trip.
        Assert.Equal("Привет\r\n=x", Utils.DecompressString(Utils.CompressString("Привет\r\n=x")));

        var dir = tempDir();
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "sub", "f.txt"), "x");
        Utils.DeleteDir(dir);
        Assert.False(Directory.Exists(dir));
        // Deleting a folder that is already gone must not throw.
        Utils.DeleteDir(dir);

        Assert.True(Utils.GetCurrAppDir().EndsWith(Path.DirectorySeparatorChar.ToString()));
        // The returned folder ends with a separator, so a file name can be added straight on; the
        // library's own dll is found there.
        Assert.True(File.Exists(Utils.GetCurrAppDir() + "WelleRia.dll"));
    }
}
