/*
 * Drives a real MainForm through FormHelper to check the jobs that need no web portal: loading
 * saved requests at start, dropped licence files, the tool buttons and the version box. The
 * constructor deletes the saved tables so each test starts from empty data. Tests reach private
 * controls by field name and compare messages with resource strings instead of literal text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CoLISTools;
using Microsoft.Win32;
using Xunit;
using static CoLISTools.Tests.FormHelper;

namespace CoLISTools.Tests
{
  /// <summary>
  /// Start, licence file drop, tools tab and version box: the jobs that need no web portal.
  /// </summary>
  public class LocalJobsTests
  {
    public LocalJobsTests()
    {
      ClearTables();
    }

    [Fact]
    public void StartLoadsSavedRequestsShowsHintAndHidesToolsTab()
    {
      // A request history saved by an earlier run: the pending-licence note and picture follow.
      WriteTable("reqTbl", "P001", "Plan A\t5\t10\tORD1\t2026/01/01\tP001\tplanA\tODL");

      using (MainForm form = Open())
      {
        // Open answers start-up boxes and collects their texts, so exactly one box is expected for
        // the one saved request.
        Assert.Equal(new[] { Res("MSGBOX0010") }, StartBoxes);
        Assert.Equal(Res("ERRMSG0019"), Message(form));
        Assert.True(Get<PictureBox>(form, "pictureBoxAdaptLic").Visible);
        TabControl tabs = Get<TabControl>(form, "tabControlMain");
        // Assert.Single checks that only one tab page remains, the one titled TABCTL_MAIN0001.
        Assert.Equal(Res("TABCTL_MAIN0001"), Assert.Single(tabs.TabPages.Cast<TabPage>()).Text);
      }
    }

    [Fact]
    public void DropRefusesManyFilesAndFilesThatAreNotLicencesForThisPc()
    {
      // Three files that should each be refused. The first has only two lines. The second names
      // another machine. The third has XYZ where an accepted file has ODP on its fourth line.
      string shortFile = Path.GetTempFileName();
      File.WriteAllLines(shortFile, new[] { "header", "for " + Environment.MachineName });
      string otherPc = Path.GetTempFileName();
      File.WriteAllLines(otherPc, new[] { "header", "for OTHERPC", "x", "1 ODP 2 3", "x", "row" });
      string badType = Path.GetTempFileName();
      File.WriteAllLines(badType, new[] { "header", "for " + Environment.MachineName, "x", "1 XYZ 2 3", "x", "row" });

      // An ImageChangeInterval of 1 second lets the picture reset within the 1500 ms pump further
      // down.
      using (MainForm form = Open("ImageChangeInterval", "1"))
      {
        // Two files in one drop are refused as a whole with ERRMSG0009.
        Drop(form, shortFile, otherPc);
        Assert.Equal(Res("ERRMSG0009"), Message(form));

        foreach (string file in new[] { shortFile, otherPc, badType })
        {
          Drop(form, file);
          Assert.Equal(Res("ERRMSG0008"), Message(form));
          Assert.True(Get<PictureBox>(form, "pictureBoxLicNotAdapted").Visible);
        }

        // The "not adapted" picture goes back after ImageChangeInterval seconds.
        Pump(1500);
        Assert.False(Get<PictureBox>(form, "pictureBoxLicNotAdapted").Visible);
        Assert.True(Get<PictureBox>(form, "pictureBoxOrdinary").Visible);
      }
    }

    [Fact]
    public void ToolButtonsStartTheServiceToolsOrSayTheyAreMissing()
    {
      using (MainForm form = Open())
      {
        // This runs before the LicManSvc key is written, so both buttons report ERRMSG0015.
        Click(form, "buttonStartLMTools");
        Assert.Equal(Res("ERRMSG0015"), Message(form));
        Click(form, "buttonStartCIDGenerator");
        Assert.Equal(Res("ERRMSG0015"), Message(form));

        // A service installed in a folder with spaces has a quoted image path.
        string folder = Path.Combine(Path.GetTempPath(), "License Manager");
        Directory.CreateDirectory(folder);
        // A copy of /bin/true runs and exits at once, so starting it succeeds and leaves the
        // message area empty.
        File.Copy("/bin/true", Path.Combine(folder, "LMTools.exe"), true);
        // The image path is written in Windows form, quoted and with backslashes. The form is
        // expected to look for LMTools.exe in the folder of the service executable.
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\LicManSvc", "ImagePath", "\"" + folder.Replace('/', '\\') + "\\LicManSvc.exe\"");
        try
        {
          Click(form, "buttonStartLMTools");
          Assert.Equal(string.Empty, Message(form));
        }
        finally
        {
          // The key is removed even when an assert fails, so later runs start without the service.
          Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\LicManSvc");
        }
      }
    }

    [Fact]
    public void VersionMenuShowsTheVersionBox()
    {
      List<string> boxes = new List<string>();
      using (MainForm form = Open())
      using (Answer(DialogResult.OK, boxes))
      {
        Click(form, "toolStripMenuItemVersion");
        Assert.Equal(new[] { Res("MSGBOX0011") }, boxes);
      }
    }

    private static void Drop(MainForm form, params string[] files)
    {
      // Calls the form's OnDragDrop directly with a FileDrop data object holding the given paths,
      // with no real drag needed.
      DataObject data = new DataObject(DataFormats.FileDrop, files);
      Call(form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
    }
  }
}
