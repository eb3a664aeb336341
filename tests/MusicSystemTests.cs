/*
 * Integration tests that create the program's AppContext in-process and drive it through its
 * windows, tray menu and command list, plus tests of the update download code and of TagValues
 * storage. FileServer serves a temporary folder on a free loopback port and points the UpdateUrl
 * setting at it, so update requests reach only that folder. xUnit constructs the class anew for
 * each test, which gives every test its own server, a cleared registry key and no hash files.
 * Dispose hides the tray icon and disposes the windows a test left open. Private fields are
 * reached through reflection, and waiting is done by pumping window messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using MusicSystem;
using UI;
using WelleRia;
using Xunit;
using AppContext = MusicSystem.AppContext;

/// <summary>
/// Serves the files of a folder over HTTP on this machine, as the update server does.
/// </summary>
sealed class FileServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// The folder name is unique per server, so separate servers do not share files.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "srv_" + Guid.NewGuid().ToString("N"));
    public readonly List<string> Requests = new List<string>();
    public readonly string Url;

    public FileServer()
    {
        Directory.CreateDirectory(Dir);
        // An empty Hash.txt exists from the start, so a request for it is answered even when a
        // test writes none.
        File.WriteAllText(Path.Combine(Dir, "Hash.txt"), "");
        // Port 0 makes the TcpListener take a free port. The port is read and released, so
        // HttpListener can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        // Requests are handled on a background thread, so the test thread can pump messages
        // meanwhile and the thread does not keep the process alive.
        new Thread(serve) { IsBackground = true }.Start();
        // The program's update URL points at this server for the rest of the test.
        MusicSystem.Properties.Settings.Default["UpdateUrl"] = Url;
    }

    void serve()
    {
        while (true)
        {
            HttpListenerContext c;
            // GetContext throws once Dispose closes the listener, which ends the loop and the
            // thread.
            try { c = listener.GetContext(); } catch { return; }
            var name = c.Request.Url.AbsolutePath.TrimStart('/');
            // Every requested name is recorded, whether found or not. The list is locked because
            // tests read it from their own thread.
            lock (Requests) Requests.Add(name);
            var path = Path.Combine(Dir, name);
            if (File.Exists(path))
            {
                var b = File.ReadAllBytes(path);
                c.Response.ContentLength64 = b.Length;
                c.Response.OutputStream.Write(b, 0, b.Length);
            }
            else c.Response.StatusCode = 404;
            // Closing the response sends it, with either the file's bytes or the 404 status.
            c.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}

public class MusicSystemTests : IDisposable
{
    /// <summary>
    /// Modules, hash files and downloaded files are read from and written to this folder.
    /// </summary>
    static readonly string appDir = Utils.GetCurrAppDir();
    readonly FileServer server = new FileServer();
    /// <summary>
    /// start sets this field. Dispose cleans up the program only when a test started it.
    /// </summary>
    AppContext app;

    public MusicSystemTests()
    {
        // The program's async continuations are posted to this context, so they run during pump's
        // DoEvents on the test thread.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        // Stored module options are removed so each test starts from the defaults. false means a
        // missing key raises no error.
        Registry.CurrentUser.DeleteSubKeyTree(DM.REG_KEY, false);
        foreach (var f in new[] { "Hash.txt", "HashFiles.txt" }) File.Delete(appDir + f);
    }

    public void Dispose()
    {
        if (app != null)
        {
            // Hides the tray icon, so it does not stay in the notification area after the test.
            privateField<NotifyIcon>(app, "trayIcon").Visible = false;
            foreach (var m in app.moduleList) m.Dispose();
            // ToArray copies the open forms first, because disposing a form removes it from
            // OpenForms while the loop reads it.
            foreach (var f in Application.OpenForms.Cast<Form>().ToArray())
                if (f is ModulesForm || f is OptionsForm) f.Dispose();
        }
        server.Dispose();
    }

    static void pump(Func<bool> done)
    {
        // The test fails after 20 seconds. DoEvents handles window messages and posted
        // continuations, and the sleep keeps the loop from spinning.
        var until = DateTime.Now.AddSeconds(20);
        while (!done())
        {
            Assert.True(DateTime.Now < until, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Waits for a task of the program while its window messages are handled, as on its UI thread.
    /// </summary>
    static T wait<T>(Task<T> task)
    {
        pump(() => task.IsCompleted);
        // The task has completed here, so Result does not block. A faulted task throws its
        // exception wrapped in an AggregateException.
        return task.Result;
    }

    /// <summary>
    /// Starts the program as Program.Main does and waits until it has loaded its modules.
    /// </summary>
    AppContext start()
    {
        app = new AppContext();
        // The program loads its modules after construction, so the test pumps messages until
        // moduleList has entries.
        pump(() => app.moduleList.Count > 0);
        return app;
    }

    static T privateField<T>(object o, string name)
    {
        // Looks only at fields declared on the object's own type, not on its base classes.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Items of the tray icon's menu, read from AppContext's private popupMenu field.
    /// </summary>
    ToolStripItemCollection trayMenu { get { return privateField<ContextMenuStrip>(app, "popupMenu").Items; } }

    /// <summary>
    /// Null when no Modules window is open. SingleOrDefault throws if more than one is open.
    /// </summary>
    static ModulesForm modulesWindow { get { return Application.OpenForms.OfType<ModulesForm>().SingleOrDefault(); } }

    UIBaseForm module(string title) { return app.moduleList.Single(m => m.Title == title); }

    static string md5(string file)
    {
        // Lowercase hex MD5 of the file's bytes, the form of the lines in the Web test's hash
        // lists.
        using (var m = MD5.Create())
            return string.Concat(m.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
    }

    [Fact]
    public void Startup_LoadsTheModulesOfTheProgramFolder()
    {
        start();
        // Three module files are found, but RadioModule, whose option is -1, gets no window.
        Assert.Equal(new[] { "PlayerModule", "RadioModule", "FilesModule" }, app.fileList.Select(f => f.Name));
        Assert.Equal(new[] { "Player", "Files" }, app.moduleList.Select(m => m.Title));
        Assert.Equal(1, AppContext.GetOptionsKey("PlayerModule"));
        Assert.Equal(1, AppContext.GetOptionsKey("FilesModule"));
        Assert.Equal(-1, AppContext.GetOptionsKey("RadioModule"));
        foreach (var m in app.moduleList)
        {
            Assert.True(m.Visible);
            Assert.True(m.IsMagnetForm);
            Assert.Same(app.moduleList, m.FormList);
        }
        var commands = privateField<List<Func<int, object[], Task<object>>>>(app, "commandList");
        // Each loaded module's OnCommand is in the list in load order, followed by the program's
        // own handler.
        Assert.Equal(new object[] { module("Player"), module("Files"), app }, commands.Select(c => c.Target));

        // A module that is off opens the Modules window at start.
        Assert.True(modulesWindow.Visible);
    }

    [Fact]
    public void ModulesWindow_LoadsAndHidesModulesAndStoresTheirState()
    {
        start();
        var tree = modulesWindow.Controls.OfType<UITree>().Single();
        Assert.Equal(new[] { "PlayerModule", "RadioModule", "FilesModule" }, tree.Nodes.Select(n => n.NodeName));
        Assert.Equal(new[] { true, false, true }, tree.Nodes.Select(n => n.Checked));

        // The tree's rows put RadioModule at y 30 and FilesModule at y 50. Each click flips that
        // module's stored option and its window.
        UITests.click(tree, 8, 30);
        Assert.Equal(1, AppContext.GetOptionsKey("RadioModule"));
        // Turning on a module that was off creates its window, which makes three modules by the
        // end.
        Assert.True(module("Radio").Visible);

        UITests.click(tree, 8, 50);
        Assert.Equal(0, AppContext.GetOptionsKey("FilesModule"));
        Assert.False(module("Files").Visible);

        UITests.click(tree, 8, 50);
        Assert.Equal(1, AppContext.GetOptionsKey("FilesModule"));
        Assert.True(module("Files").Visible);

        // A module window the user closes is only hidden; checking its module shows it again.
        var files = module("Files");
        files.Close();
        Assert.False(files.Visible);
        // The two clicks turn the module off and on again. This shows the hidden window instead of
        // loading a second one, as the count of 3 confirms.
        UITests.click(tree, 8, 50);
        UITests.click(tree, 8, 50);
        Assert.True(files.Visible);
        Assert.Equal(3, app.moduleList.Count);

        // The first tray item reopens the Modules window, and its tree now shows every module
        // checked.
        trayMenu[0].PerformClick();
        Assert.Equal(new[] { true, true, true }, modulesWindow.Controls.OfType<UITree>().Single().Nodes.Select(n => n.Checked));
    }

    [Fact]
    public void OptionsWindow_StoresThePickedLanguage()
    {
        start();
        // The second tray item opens the Options window.
        trayMenu[1].PerformClick();
        var options = Application.OpenForms.OfType<OptionsForm>().Single();
        var langBox = options.Controls.OfType<UIComboBox>().Single();
        Assert.Equal(new[] { "Русский", "English" }, langBox.Nodes.Select(n => n.NodeName));
        Assert.Equal("Русский", langBox.Node.NodeName);
        Assert.Equal("Настройки", options.Text);

        langBox.DropDown();
        // The click hits the second row of the combo popup's tree. Choosing English switches the
        // language at once: the open window is retitled and the tag strings change.
        UITests.click(langBox.TreeForm.Tree, 50, 30);
        Assert.Equal("English", langBox.Node.NodeName);
        Assert.Equal(2, AppContext.CurrLang);
        Assert.Equal("Options", options.Text);
        Assert.Equal("Language", options.Controls.OfType<UILabel>().Single().Text);
        Assert.Equal("Modules", Tags.AppPopup.Modules);
    }

    [Fact]
    public void Commands_ReachEveryModuleAndTheProgram()
    {
        start();
        var commands = privateField<List<Func<int, object[], Task<object>>>>(app, "commandList");
        var player = module("Player");

        // Handlers are asked in list order and the first non-null result answers. So request 5
        // gets the second added handler's answer and request 6 gets the third's.
        commands.Add((id, p) => Task.FromResult<object>(null));
        commands.Add((id, p) => Task.FromResult<object>(id == 5 ? "first " + p[0] : null));
        commands.Add((id, p) => Task.FromResult<object>("second"));
        Assert.Equal("first x", player.SendRequestProp(5, new object[] { "x" }).Result);
        Assert.Equal("second", player.SendRequestProp(6, new object[0]).Result);
        commands.RemoveRange(commands.Count - 3, 3);
        // With the added handlers removed, no handler answers and the request yields null.
        Assert.Null(player.SendRequestProp(5, new object[0]).Result);

        // Closing the Modules window removes it. The Player button sends APP_MODULES, which opens
        // the window again.
        modulesWindow.Close();
        Assert.Null(modulesWindow);
        UITests.click(player.Controls.OfType<UIButton>().Single(b => b.Text == Tags.Player.ModulesBut), 5, 5);
        Assert.True(modulesWindow.Visible);

        var received = new List<int>();
        // A recorder at the front of the list catches what the Exit item broadcasts.
        commands.Insert(0, (id, p) => { received.Add(id); return Task.FromResult<object>(null); });
        // Handles to the two static fields are looked up before Exit, so the finally block can
        // store fresh instances in them.
        var comboPopup = typeof(UIComboBox).GetField("treeForm", BindingFlags.NonPublic | BindingFlags.Static);
        var progress = typeof(Web).GetField("progressForm", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            // The third tray item exits: it sends only CLOSE_APP, hides the tray icon, disposes
            // the module windows and closes the Modules window.
            trayMenu[2].PerformClick();
            Assert.Equal(new[] { Com.CLOSE_APP }, received);
            Assert.False(privateField<NotifyIcon>(app, "trayIcon").Visible);
            Assert.True(player.IsDisposed);
            Assert.Null(modulesWindow);
        }
        finally
        {
            // Exit closes every window of the process, the shared ones of other tests too.
            comboPopup.SetValue(null, new UIComboBoxForm());
            progress.SetValue(null, new ProgressForm());
        }
    }

    [Fact]
    public void Web_DownloadsWhatIsMissingOrChanged()
    {
        // Both files are in the program folder, where Web reads and writes, and finally deletes
        // them.
        var local = appDir + "Notes.txt";
        var fresh = appDir + "NewModule.dat";
        try
        {
            File.WriteAllText(Path.Combine(server.Dir, "Notes.txt"), "new notes");
            File.WriteAllText(Path.Combine(server.Dir, "NewModule.dat"), "module data");
            File.WriteAllText(local, "old notes");
            // The list gives PlayerModule.dll its local hash, so that file is not fetched.
            // Notes.txt differs locally and NewModule.dat is missing.
            var hash = "PlayerModule.dll=" + md5(appDir + "PlayerModule.dll") + "\n"
                + "Notes.txt=" + md5(Path.Combine(server.Dir, "Notes.txt")) + "\n"
                + "NewModule.dat=" + md5(Path.Combine(server.Dir, "NewModule.dat")) + "\n";
            File.WriteAllText(Path.Combine(server.Dir, "Hash.txt"), hash);

            // Both checks report work on the first pass. Afterwards both files hold the server's
            // contents, the local Hash.txt equals the server's, and PlayerModule.dll was never
            // requested.
            Assert.True(wait(Web.CheckUpdate()));
            Assert.True(wait(Web.CheckFiles()));
            Assert.Equal("new notes", File.ReadAllText(local));
            Assert.Equal("module data", File.ReadAllText(fresh));
            Assert.Equal(hash, File.ReadAllText(appDir + "Hash.txt"));
            Assert.DoesNotContain("PlayerModule.dll", server.Requests);

            // A second pass finds nothing to do.
            Assert.False(wait(Web.CheckUpdate()));
            Assert.False(wait(Web.CheckFiles()));

            // CheckUpdate notices the edited file and restores the server copy, so CheckFiles then
            // has nothing left to do.
            File.WriteAllText(local, "edited");
            Assert.True(wait(Web.CheckUpdate()));
            Assert.False(wait(Web.CheckFiles()));
            Assert.Equal("new notes", File.ReadAllText(local));

            // CalcHashFile rewrites Hash.txt from the program folder's files. Notes.txt is left
            // out even though it is present.
            Web.CalcHashFile();
            var lines = File.ReadAllLines(appDir + "Hash.txt");
            Assert.Contains("PlayerModule.dll=" + md5(appDir + "PlayerModule.dll"), lines);
            Assert.Contains("WelleRia.dll=" + md5(appDir + "WelleRia.dll"), lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("Notes.txt"));
        }
        finally
        {
            File.Delete(local);
            File.Delete(fresh);
        }
    }

    [Fact]
    public void Web_ReportsNothingWithoutAServer()
    {
        // With the listener closed every request fails, and both checks return false instead of
        // throwing.
        server.Dispose();
        Assert.False(wait(Web.CheckFiles()));
        Assert.False(wait(Web.CheckUpdate()));
    }

    [Fact]
    public void TagValues_RoundTripsFilesAndData()
    {
        var tags = new TagValues();
        tags[1] = "one";
        // A value with a newline and an equals sign must stay one entry. The data round trip below
        // compares it exactly.
        tags[2] = "line\nnext=value";
        tags[3] = "Привет";

        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        tags.SaveToFile(file);
        // Of the appended lines, the one without a separator and the one with a non-numeric key
        // are skipped, and the repeated key 2 overrides the earlier value.
        File.AppendAllText(file, "no separator\nabc=skipped\n2=later wins\n");
        var fromFile = new TagValues();
        // LoadFromFile merges into existing values, so key 9 survives and the total is four keys.
        fromFile[9] = "kept";
        fromFile.LoadFromFile(file);
        Assert.Equal("one", fromFile[1]);
        Assert.Equal("later wins", fromFile[2]);
        Assert.Equal("Привет", fromFile[3]);
        Assert.Equal("kept", fromFile[9]);
        Assert.Equal(4, fromFile.Values.Count);

        var fromData = new TagValues();
        fromData.LoadFromData(tags.SaveToData());
        Assert.Equal(tags.Values, fromData.Values);
        fromData.LoadFromData(null);
        // Loading null must not throw. A missing key reads as an empty string, and Exists tells it
        // apart from a stored one.
        Assert.Equal("", fromData[7]);
        Assert.False(fromData.Exists(7));

        // A missing file is ignored without an exception.
        new TagValues().LoadFromFile(file + ".missing");
    }
}
