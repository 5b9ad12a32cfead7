using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using CoLISTools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoLISTools.Tests
{
  /// <summary>
  /// Opens the real MainForm and reaches its private parts the way the program joins them.
  /// </summary>
  internal static class FormHelper
  {
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    private static readonly ResourceManager resources = new ResourceManager("CoLISTools.Properties.Resources", typeof(MainForm).Assembly);

    private static string portalUrl;

    /// <summary>
    /// The portal stand-in, started once on a free localhost port with the sample data.
    /// </summary>
    public static string PortalUrl
    {
      get
      {
        if (portalUrl == null)
        {
          portalUrl = FreeUrl();
          string[] args = { "portal-data.xml", portalUrl };
          new System.Threading.Thread(() => Portal.Program.Main(args)) { IsBackground = true }.Start();
          for (int i = 0; i < 50 && !Listening(portalUrl); i++)
          {
            System.Threading.Thread.Sleep(100);
          }
        }
        return portalUrl;
      }
    }

    private static bool Listening(string url)
    {
      try
      {
        new System.Net.Sockets.TcpClient("localhost", new Uri(url).Port).Close();
        return true;
      }
      catch (System.Net.Sockets.SocketException)
      {
        return false;
      }
    }

    /// <summary>
    /// A localhost URL that nothing listens on.
    /// </summary>
    public static string FreeUrl()
    {
      System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return "http://localhost:" + port + "/";
    }

    public static string Res(string name)
    {
      return resources.GetString(name);
    }

    public static SettingsBase Settings
    {
      get { return (SettingsBase)typeof(MainForm).Assembly.GetType("CoLISTools.Properties.Settings").GetProperty("Default", All).GetValue(null); }
    }

    /// <summary>
    /// The folder MainForm keeps its XML tables in, as it computes it.
    /// </summary>
    private static string dataDir;

    public static string DataDir
    {
      get
      {
        if (dataDir == null)
        {
          using (MainForm form = new MainForm())
          {
            dataDir = (string)Call(form, "getUserConfigDirPath");
          }
        }
        return dataDir;
      }
    }

    public static void ClearTables()
    {
      foreach (string name in new[] { "authTbl", "reqTbl", "appDataTbl", "infoTbl", "tktTbl" })
      {
        File.Delete(DataDir + "\\" + name + ".xml");
      }
    }

    /// <summary>
    /// Saves one of MainForm's tables (key, value pairs) as a run of the program would.
    /// </summary>
    public static void WriteTable(string name, params string[] pairs)
    {
      SerializableDictionary<string, string> table = new SerializableDictionary<string, string>();
      for (int i = 0; i < pairs.Length; i += 2)
      {
        table.Add(pairs[i], pairs[i + 1]);
      }
      using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(DataDir + "\\" + name + ".xml"))
      {
        table.WriteXml(writer);
      }
    }

    public static SerializableDictionary<string, string> ReadTable(string name)
    {
      SerializableDictionary<string, string> table = new SerializableDictionary<string, string>();
      using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(DataDir + "\\" + name + ".xml"))
      {
        table.ReadXml(reader);
      }
      return table;
    }

    /// <summary>
    /// Shows the form and lets its Shown handler run, answering its message boxes (kept in
    /// StartBoxes) with OK. Settings are given as name, value pairs and
    /// set after the constructor, whose Upgrade reloads them.
    /// </summary>
    public static readonly List<string> StartBoxes = new List<string>();

    public static MainForm Open(params string[] settings)
    {
      // As on the program's UI thread, awaits in the form come back through the message loop.
      System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
      MainForm form = new MainForm();
      for (int i = 0; i < settings.Length; i += 2)
      {
        Settings[settings[i]] = settings[i + 1];
      }
      StartBoxes.Clear();
      using (Answer(DialogResult.OK, StartBoxes))
      {
        form.Show();
        Pump(300);
      }
      return form;
    }

    public static void Pump(int milliseconds)
    {
      DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
      do
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(10);
      } while (DateTime.Now < end);
    }

    public static T Get<T>(object target, string field)
    {
      return (T)target.GetType().GetField(field, All).GetValue(target);
    }

    public static object Call(object target, string method, params object[] args)
    {
      try
      {
        return target.GetType().GetMethod(method, All).Invoke(target, args);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
    }

    /// <summary>
    /// Raises the Click of a control or menu item through its own wiring.
    /// </summary>
    public static void Click(object target, string field)
    {
      object item = target.GetType().GetField(field, All).GetValue(target);
      Call(item, "OnClick", EventArgs.Empty);
    }

    public static string Message(MainForm form)
    {
      return Get<RichTextBox>(form, "richTextBoxMessage").Text;
    }

    /// <summary>
    /// Answers every message box that opens from now on with the given result and keeps their
    /// texts, until the returned timer is disposed.
    /// </summary>
    public static Timer Answer(DialogResult result, List<string> texts)
    {
      Timer timer = new Timer();
      timer.Interval = 100;
      timer.Tick += (sender, e) =>
      {
        foreach (Form box in Application.OpenForms)
        {
          FieldInfo text = box.GetType().GetField("msgbox_text", All);
          if (text != null && box.DialogResult == DialogResult.None)
          {
            texts.Add((string)text.GetValue(box));
            box.DialogResult = result;
            return;
          }
        }
      };
      timer.Start();
      return timer;
    }
  }
}
