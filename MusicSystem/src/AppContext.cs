/*
 * Runs the program as a tray-only ApplicationContext. On startup it makes sure the per-user
 * registry key exists, picks the language table and, outside the debugger, syncs files with the
 * update server. It then loads module assemblies from the app directory and wires each one into a
 * shared command bus. Each module's enabled state is a DWORD flag in the registry named after its
 * file, where 1 means load. Modules reach each other and this class through commandList:
 * sendCommand broadcasts to every handler, and sendRequest returns the first non-null answer. An
 * hourly timer polls the server and broadcasts HAS_UPDATE once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using WelleRia;
using UI;

namespace MusicSystem
{
  public class AppContext : ApplicationContext
  {
    /// <summary>
    /// The language index is stored under HKCU. If the key or value is missing, the getter falls
    /// back to 1, and the setter does nothing when the key is absent. init uses the value to index
    /// Tags.Lang.
    /// </summary>
    public static int CurrLang
    {
      get
      {
        using (var rk = Registry.CurrentUser.OpenSubKey(REG_KEY))
          return rk != null ? (int)rk.GetValue(CURR_LANG, 1) : 1;
      }
      set
      {
        using (var rk = Registry.CurrentUser.OpenSubKey(REG_KEY, true))
          rk?.SetValue(CURR_LANG, value, RegistryValueKind.DWord);
      }
    }

    private NotifyIcon trayIcon;
    private OptionsForm optForm;
    private ModulesForm moduleForm;
    private const string REGISTRY_NAME = "MusicSystem";
    private const string REG_KEY = "Software\\MusicSystem";
    private const string CURR_LANG = "Language";
    private string modulePath;
    private bool hasUpdate;

    /// <summary>
    /// Returns the stored DWORD, or -1 when the value is absent, so the checks in this class treat
    /// anything but 1 as disabled. It relies on the key existing, which init ensures.
    /// </summary>
    public static int GetOptionsKey(string name)
    {
      using (RegistryKey regVal = Registry.CurrentUser.OpenSubKey(REG_KEY))
        return (int)regVal.GetValue(name, -1);
    }

    /// <summary>
    /// Opens the key writable and stores the value as a DWORD; callers pass 1 to enable a module
    /// and 0 to disable it.
    /// </summary>
    private static void SetOptionsKey(string name, int val)
    {
      using (RegistryKey regVal = Registry.CurrentUser.OpenSubKey(REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree))
        regVal.SetValue(name, val, RegistryValueKind.DWord);
    }

    /// <summary>
    /// Holds every *Module.dll found by loadModules, loaded or not, and is rebuilt on each call.
    /// </summary>
    internal List<FileItem> fileList = new List<FileItem>();
    /// <summary>
    /// Holds the forms created from loaded assemblies; this same list instance is handed to every
    /// module as FormList.
    /// </summary>
    internal List<UIBaseForm> moduleList = new List<UIBaseForm>();
    /// <summary>
    /// Handlers called in list order. Modules loaded at startup are added before onCommand, so they
    /// precede it; modules loaded later follow it.
    /// </summary>
    private List<Func<int, object[], Task<object>>> commandList = new List<Func<int, object[], Task<object>>>();
    private ContextMenuStrip popupMenu = new ContextMenuStrip();
    /// <summary>
    /// A System.Timers.Timer, so Elapsed is raised on a thread-pool thread rather than the UI
    /// thread.
    /// </summary>
    private System.Timers.Timer checkUpdateTimer = new System.Timers.Timer();

    public AppContext()
    {
      init();
    }

    /// <summary>
    /// Declared async void so the constructor can start it without waiting. Everything after the
    /// await on CheckFiles runs only once the server check finishes. Under a debugger, the local
    /// hash list is regenerated and the server check is skipped.
    /// </summary>
    private async void init()
    {
      // Creates the settings key if it is missing so that later reads and writes find it; the
      // handle is only needed for that and is disposed at once.
      var rk = Registry.CurrentUser.OpenSubKey(REG_KEY);
      if (rk == null)
        rk = Registry.CurrentUser.CreateSubKey(REG_KEY);
      if (rk != null)
        rk.Dispose();
      Tags.Values.Values = Tags.Lang[CurrLang];
      if (Debugger.IsAttached)
      {
        Web.CalcHashFile();
      }
      modulePath = Utils.GetCurrAppDir();
      popupMenu.Items.Add(new ToolStripMenuItem("Modules", null, onModules));
      popupMenu.Items.Add(new ToolStripMenuItem("Options", null, onOptions));
      popupMenu.Items.Add(new ToolStripMenuItem("Exit", null, onExit));

      // Captions are reapplied from Tags each time the menu opens, so a language change shows up
      // without rebuilding the menu. Indices 0 to 2 follow the Add order above.
      popupMenu.Opening += delegate (object sender, CancelEventArgs e)
      {
        popupMenu.Items[0].Text = Tags.AppPopup.Modules;
        popupMenu.Items[1].Text = Tags.AppPopup.Options;
        popupMenu.Items[2].Text = Tags.AppPopup.Close;
      };
      trayIcon = new NotifyIcon
      {
        Icon = MusicSystem.Properties.Resources.music2,
        ContextMenuStrip = popupMenu,
        Visible = true
      };
      // Any mouse button opens the menu at the cursor, not just a right click.
      trayIcon.MouseDown += delegate (object sender, MouseEventArgs e)
      {
        popupMenu.Show(Control.MousePosition);
      };

      var newModules = false;
      if (!Debugger.IsAttached)
      {
        newModules = await Web.CheckFiles();
      }
      loadModules();
      // CheckFiles returns true when it downloaded a missing Module file, so the modules window
      // opens to show it.
      if (newModules)
      {
        onModules(null, null);
      }
      using (Process p = Process.GetCurrentProcess())
        p.PriorityClass = ProcessPriorityClass.RealTime;

      commandList.Add(onCommand);

      // Opens the modules window when any module other than FoldersModule is not flagged 1. For
      // example, a new XModule.dll with no registry value reads -1 and triggers it; the modules
      // force-enabled in loadModules never do.
      foreach (var f in fileList)
      {
        if (AppContext.GetOptionsKey(f.Name) != 1 && f.Name != "FoldersModule")
        {
          onModules(null, null);
          break;
        }
      }

      checkUpdateTimer.Interval = 3600000; //1 hour
      // Once an update is found, the timer is disabled so HAS_UPDATE is broadcast only once; until
      // then it polls on every interval.
      checkUpdateTimer.Elapsed += async delegate (object sender, ElapsedEventArgs e)
      {
        hasUpdate = await Web.CheckUpdate();
        if (hasUpdate)
        {
          checkUpdateTimer.Enabled = false;
          sendCommand(Com.HAS_UPDATE);
        }
      };
      checkUpdateTimer.Enabled = true;
    }

    /// <summary>
    /// Hides the tray icon and disposes the menu if the object is finalized without going through
    /// onCloseApp.
    /// </summary>
    ~AppContext()
    {
      trayIcon.Visible = false;
      popupMenu.Dispose();
    }

    /// <summary>
    /// Keeps one ModulesForm while it is open. Init runs on every call, so the form's contents are
    /// refreshed even when it already exists.
    /// </summary>
    private void onModules(object sender, EventArgs e)
    {
      if (moduleForm == null)
      {
        moduleForm = new ModulesForm(this);
        moduleForm.Closed += onModuleFormClosed;
      }
      moduleForm.Init();
      moduleForm.Show();
      moduleForm.BringToFront();
    }

    /// <summary>
    /// Disposes the form and clears the reference, so the next onModules call builds a fresh one.
    /// </summary>
    private void onModuleFormClosed(object sender, EventArgs e)
    {
      moduleForm.Closed -= onModuleFormClosed;
      moduleForm.Dispose();
      moduleForm = null;
    }

    /// <summary>
    /// The returned tasks are not awaited, so results are discarded and the loop moves on as soon
    /// as each handler hands back its task.
    /// </summary>
    private void sendCommand(int id, params object[] param)
    {
      for (int i = 0; i < commandList.Count; i++)
        commandList[i](id, param);
    }

    /// <summary>
    /// Awaits the handlers one at a time in list order and returns the first non-null result, or
    /// null. onCommand returns null, so only module handlers can answer.
    /// </summary>
    private async Task<object> sendRequest(int id, params object[] param)
    {
      for (int i = 0; i < commandList.Count; i++)
      {
        var res = await commandList[i](id, param);
        if (res != null)
          return res;
      }
      return null;
    }

    /// <summary>
    /// PlayerModule is handled first so that its form and handler come before the others in both
    /// lists, and it is enabled on every run. The remaining files follow in descending path order;
    /// four named modules are force-enabled, and any other loads only if its flag is 1.
    /// </summary>
    private void loadModules()
    {
      if (!Directory.Exists(modulePath))
        Directory.CreateDirectory(modulePath);

      List<string> fileNames = Directory.EnumerateFiles(modulePath, "*Module.dll").OrderByDescending(o => o).ToList();

      fileList.Clear();
      foreach (string f in fileNames)
      {
        var name = Path.GetFileNameWithoutExtension(f);
        if (name == "PlayerModule")
        {
          fileList.Add(new FileItem {FileName = f, Name = name });
          // Setting the flag before reading it back makes the load check that follows pass for
          // PlayerModule.
          if (AppContext.GetOptionsKey(name) != 1)
            AppContext.SetOptionsKey(name, 1);
          if (AppContext.GetOptionsKey(name) == 1)
            loadFileModule(f);
          break;
        }
      }

      foreach (string f in fileNames)
      {
        var name = Path.GetFileNameWithoutExtension(f);
        if (name != "PlayerModule")
        {
          fileList.Add(new FileItem { FileName = f, Name = name });
          if (name == "FilesModule" && AppContext.GetOptionsKey(name) != 1)
            AppContext.SetOptionsKey(name, 1);
          if (name == "FoldersModule" && AppContext.GetOptionsKey(name) != 1)
          {
            AppContext.SetOptionsKey(name, 1);
          }
          if (name == "PhotoModule" && AppContext.GetOptionsKey(name) != 1)
            AppContext.SetOptionsKey(name, 1);
          if (name == "YaMusicModule" && AppContext.GetOptionsKey(name) != 1)
            AppContext.SetOptionsKey(name, 1);

          if (AppContext.GetOptionsKey(name) == 1)
            loadFileModule(f);
        }
      }

      // Init is looked up by reflection on each form's concrete type and skipped when the type has
      // none.
      foreach (UIBaseForm m in moduleList)
      {
        MethodInfo mi = m.GetType().GetMethod("Init");
        mi?.Invoke(m, null);
      }
    }

    /// <summary>
    /// Enables the flag, then finds the form title by cutting the name at "Module", so
    /// "PhotoModule" gives "Photo". A form already loaded with that title is shown again; otherwise
    /// the assembly is loaded now. Names come from *Module.dll files, so "Module" is present.
    /// </summary>
    internal void loadModule(FileItem file)
    {
      SetOptionsKey(file.Name, 1);
      var name = file.Name.Substring(0, file.Name.IndexOf("Module"));
      foreach (UIBaseForm m in moduleList)
      {
        if (m.Title == name)
        {
          m.ShowModule();
          return;
        }
      }
      var frm = loadFileModule(file.FileName);
      frm?.ShowModule();
    }

    /// <summary>
    /// Only clears the flag and hides the matching form. The assembly, its handler and its entry in
    /// moduleList stay in place, so a later loadModule just shows the form again.
    /// </summary>
    internal void unLoadModule(FileItem file)
    {
      SetOptionsKey(file.Name, 0);
      var name = file.Name.Substring(0, file.Name.IndexOf("Module"));
      foreach (UIBaseForm m in moduleList)
      {
        if (m.Title == name)
        {
        m.HideModule();
          return;
        }
      }
    }

    /// <summary>
    /// Loads the assembly from bytes held in memory rather than by path. Load errors are logged,
    /// while errors from reading the file are not caught here.
    /// </summary>
    private void loadFileLibrary(string fName)
    {
      if (fName != null)
      {
        byte[] bytes = File.ReadAllBytes(fName);
        try
        {
          Assembly.Load(bytes);
        }
        catch (Exception ex)
        {
          Error.AddError(ex);
        }
      }
    }
    
    /// <summary>
    /// Loads the assembly from bytes, then takes the first type that implements an interface named
    /// IFormModule and has UIBaseForm as its direct base. The search stops at that type even if no
    /// instance is created. Returns null on a load failure or when nothing matches.
    /// </summary>
    private UIBaseForm loadFileModule(string fName)
    {
      if(fName != null)
      {
        byte[] bytes = File.ReadAllBytes(fName);
        Assembly dll;
        try
        {
          dll = Assembly.Load(bytes);
        }
        catch (Exception ex)
        {
          Error.AddError(ex);
          return null;
        }

        foreach (Type t in dll.GetTypes())
        {
          Type i = t.GetInterface("IFormModule");
          // Because BaseType is compared directly, a class that derives from a subclass of
          // UIBaseForm does not match.
          if (i != null && t.BaseType == typeof(UIBaseForm))
          {
            if (t.FullName != null)
            {
              // CreateInstance needs a public parameterless constructor on the type.
              var frmObject = dll.CreateInstance(t.FullName);
              if (frmObject != null)
              {
                UIBaseForm frm = (UIBaseForm)frmObject;
                // Gives the module both bus entry points and registers its OnCommand so it
                // receives broadcasts from every module and from this class.
                frm.SendCommandProp = sendCommand;
                frm.SendRequestProp = sendRequest;
                commandList.Add(frm.OnCommand);
                moduleList.Add(frm);
                frm.FormList = moduleList;
                frm.IsMagnetForm = true;
                return frm;
              }
            }
            break;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Uses the same single-instance pattern as onModules, without the refresh or BringToFront.
    /// </summary>
    private void onOptions(object sender, EventArgs e)
    {
      if (optForm == null)
      {
        optForm = new OptionsForm(this);
        optForm.Closed += onOptFormClosed;
      }
      optForm.Show();
    }

    private void onOptFormClosed(object sender, EventArgs e)
    {
      optForm.Closed -= onOptFormClosed;
      optForm.Dispose();
      optForm = null;
    }

    /// <summary>
    /// Broadcasts CLOSE_APP so the modules can react. This class handles it too, through onCommand,
    /// which ends the app.
    /// </summary>
    private void onExit(object sender, EventArgs e)
    {
      trayIcon.Visible = false;
      sendCommand(Com.CLOSE_APP);
    }
    
    /// <summary>
    /// Handles only the two ids below and returns null, so it never answers a sendRequest.
    /// </summary>
    private async Task<object> onCommand(int id, params object[] param)
    {
      switch (id)
      {
        case Com.CLOSE_APP:
          onCloseApp();
          break;
        case Com.APP_MODULES:
          onAppModules();
          break;
      }
      return null;
    }

    private void onAppModules()
    {
      onModules(null, null);
    }

    /// <summary>
    /// Does the finalizer's cleanup directly and suppresses finalization so it does not run again,
    /// then Application.Exit ends the message loop.
    /// </summary>
    private void onCloseApp()
    {
      trayIcon.Visible = false;
      popupMenu.Dispose();
      GC.SuppressFinalize(this);
      Application.Exit();
    }
  }
}
