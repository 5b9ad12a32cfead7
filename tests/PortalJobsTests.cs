/*
 * Checks the MainForm jobs that talk to the web portal, run against the local portal program that
 * FormHelper.PortalUrl starts with its sample data. The jobs covered are news, the ticket list,
 * picking tickets in the grid, the licence request and the licence file download. Each test starts
 * with the saved tables deleted and opens the form with SvrBaseUri set to the portal. It then
 * drives private handlers and controls by name. Network failures come from pointing SvrBaseUri at
 * FreeUrl, a port with no listener. Because that portal refuses every licence, the request and
 * download tests follow the refusal paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CoLISTools;
using Xunit;
using static CoLISTools.Tests.FormHelper;

namespace CoLISTools.Tests
{
  /// <summary>
  /// News, ticket list, ticket picking, licence request and download, against the portal stand-in.
  /// </summary>
  public class PortalJobsTests
  {
    /// <summary>
    /// Taken once in the machine's short date format, which is the text the form's last-update
    /// labels and saved date are expected to match.
    /// </summary>
    private static readonly string Today = DateTime.Now.ToShortDateString();

    public PortalJobsTests()
    {
      ClearTables();
    }

    [Fact]
    public void GetNewsListsNewestFirstAndFallsBackToTheSavedCopy()
    {
      using (MainForm form = Open("SvrBaseUri", PortalUrl))
      {
        Click(form, "buttonGetInfo");
        // News rows are expected newest first by publication date.
        Assert.Equal(new[] { "2026/12/10", "2026/11/20", "2026/10/01" }, Column(Get<DataGridView>(form, "dataGridViewInfo"), "COLNAM_INFOPUBDATE"));
        Assert.Equal(Today, Get<Label>(form, "labelLatestDateInfo").Text);
        Assert.Equal(Today, ReadTable("appDataTbl")["InfoLatestUpdDate"]);
      }

      // The news saved by the first form stays, since tables are cleared only in the constructor.
      // With this saved date, the failed fetch below is expected to show ERRMSG0014, keep the
      // three saved rows and show the saved date.
      WriteTable("appDataTbl", "InfoLatestUpdDate", "2026/01/02");
      using (MainForm form = Open("SvrBaseUri", FreeUrl()))
      {
        Click(form, "buttonGetInfo");
        Assert.Equal(Res("ERRMSG0014"), Message(form));
        Assert.Equal(3, Get<DataGridView>(form, "dataGridViewInfo").RowCount);
        Assert.Equal("2026/01/02", Get<Label>(form, "labelLatestDateInfo").Text);
      }
    }

    [Fact]
    public void OnlyHttpNewsLinksAreOpened()
    {
      using (MainForm form = Open("SvrBaseUri", PortalUrl))
      {
        DataGridView news = Get<DataGridView>(form, "dataGridViewInfo");
        // Row indexes of the news items with ID 1, which is expected to link over http, and ID 3,
        // which is expected not to.
        int http = Column(news, "COLNAM_INFOID").IndexOf("1");
        int file = Column(news, "COLNAM_INFOID").IndexOf("3");
        // Mono's Process.Start fails on every URL, so an attempt to open shows as that failure.
        Assert.Throws<Win32Exception>(() => Call(form, "dataGridViewInfo_CellContentClick", news, new DataGridViewCellEventArgs(1, http)));
        // Column 1 of the non-http row and column 0 of the http row must not throw, which shows
        // that nothing was started.
        Call(form, "dataGridViewInfo_CellContentClick", news, new DataGridViewCellEventArgs(1, file));
        Call(form, "dataGridViewInfo_CellContentClick", news, new DataGridViewCellEventArgs(0, http));
        LinkLabel link = Get<LinkLabel>(form, "linkLabelToLIS");
        Assert.Throws<Win32Exception>(() => Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])));
        // LinkVisited is true although the open threw, so the label is marked visited before the
        // open is tried.
        Assert.True(link.LinkVisited);
      }
    }

    [Fact]
    public void GetTicketListFillsBothLicenceTypesAndMarksRequests()
    {
      // An empty value marks P1001 as requested. P9001 is a full saved row that the portal does
      // not send, and it is still expected in the grid with 0 available.
      WriteTable("reqTbl", "P1001", "", "P9001", "Old plan\t1\t1\tORD9001\t2026/01/05\tP9001\tOLD\tODL");
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        Assert.Equal(new[] { "P1001", "P1002", "P1003", "P1004", "P9001" }, Column(grid, "COLNAM_ID").OrderBy(id => id));
        // Requested rows are expected to carry two spaces and O in the request column; other rows
        // stay null.
        Assert.Equal("  O", grid[Res("COLNAM_REQ"), Row(form, "P1001")].Value);
        Assert.Null(grid[Res("COLNAM_REQ"), Row(form, "P1002")].Value);
        Assert.Equal("0", grid[Res("COLNAM_TKTAVAINUM"), Row(form, "P9001")].Value);
        // A successful fetch is expected to store the web ID in the UserID user setting.
        Assert.Equal("user01", Settings["UserID"]);
        Assert.Equal(Today, Get<Label>(form, "labelLatestDateTicket").Text);
      }
    }

    [Fact]
    public void GetTicketListRefusesMissingOrWrongCredentials()
    {
      using (MainForm form = Open("SvrBaseUri", PortalUrl))
      {
        Get<MaskedTextBox>(form, "maskedTextBoxWebID").Text = string.Empty;
        Click(form, "buttonRefreshTicketInfo");
        // An empty ID and then an empty password each give ERRMSG0002, filled with the name of the
        // field's label. A wrong password gives ERRMSG0010.
        Assert.Equal(string.Format(Res("ERRMSG0002"), Res("LABEL_WEBID")), Message(form));
        Get<MaskedTextBox>(form, "maskedTextBoxWebID").Text = "user02";
        Click(form, "buttonRefreshTicketInfo");
        Assert.Equal(string.Format(Res("ERRMSG0002"), Res("LABEL_PASSWORD")), Message(form));
        Get<MaskedTextBox>(form, "maskedTextBoxPassword").Text = "p:ss";
        Click(form, "buttonRefreshTicketInfo");
        Assert.Equal(Res("ERRMSG0010"), Message(form));
        // A ':' and a space in the password pass through the URL-encoded Basic header.
        Get<MaskedTextBox>(form, "maskedTextBoxPassword").Text = "p:ss 02";
        Click(form, "buttonRefreshTicketInfo");
        Assert.Equal(new[] { "P2001" }, Column(Get<DataGridView>(form, "dataGridViewTicketInfo"), "COLNAM_ID"));
      }
    }

    [Fact]
    public void CheckingTicketsFixesThePlanSharesTheKeyAndSetsThePeriod()
    {
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        // Checking the first row is expected to fill in a count of 1, show the key column, hide
        // rows of other plans (P1003, P1004) and ask for the key.
        Check(form, "P1001", true);
        Assert.True(grid.Columns[Res("COLNAM_AUTHKEY")].Visible);
        Assert.Equal("1", grid[Res("COLNAM_TKTNUMINPUT"), Row(form, "P1001")].Value);
        Assert.False(grid.Rows[Row(form, "P1003")].Visible);
        Assert.False(grid.Rows[Row(form, "P1004")].Visible);
        Assert.Equal(string.Format(Res("ERRMSG0002"), Res("COLNAM_AUTHKEY")), Message(form));

        grid[Res("COLNAM_AUTHKEY"), Row(form, "P1001")].Value = "KEY1";
        // A key typed into one checked row is expected to be copied into a row checked later.
        Check(form, "P1002", true);
        Assert.Equal("KEY1", grid[Res("COLNAM_AUTHKEY"), Row(form, "P1002")].Value);
        DateTime from = Get<DateTimePicker>(form, "dateTimePickerFrom").Value;
        // Only the date part is compared, because the pickers may also hold a time of day.
        Assert.Equal(from.AddDays(1).Date, Get<DateTimePicker>(form, "dateTimePickerTo").Value.Date);

        // Unchecking every row is expected to undo all of it: every row shown and the key column
        // hidden again.
        Check(form, "P1002", false);
        Check(form, "P1001", false);
        Assert.True(grid.Rows.Cast<DataGridViewRow>().All(row => row.Visible));
        Assert.False(grid.Columns[Res("COLNAM_AUTHKEY")].Visible);
      }
    }

    [Fact]
    public void CheckingRulesSavedKeysOtherPlansAndPeriods()
    {
      // authTbl keeps a key per order number. P1004 is expected to belong to ORD1003, so checking
      // it fills in SAVED3.
      WriteTable("authTbl", "ORD1003", "SAVED3");
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        DateTimePicker from = Get<DateTimePicker>(form, "dateTimePickerFrom");
        DateTimePicker to = Get<DateTimePicker>(form, "dateTimePickerTo");

        // 3DA counts in years; the saved key of the order is filled in.
        Check(form, "P1004", true);
        Assert.Equal("SAVED3", grid[Res("COLNAM_AUTHKEY"), Row(form, "P1004")].Value);
        grid[Res("COLNAM_TKTNUMINPUT"), Row(form, "P1004")].Value = "2";
        Call(form, "recalPeriodTo");
        // For a 3DA start S and a count of 2, the expected end is S plus 2 years less one day, the
        // last day of the second year.
        Assert.Equal(from.Value.AddYears(2).AddDays(-1).Date, to.Value.Date);

        // A later start moves the end with it; a start in the past is moved to today.
        from.Value = DateTime.Now.AddDays(10);
        // No recalPeriodTo call comes before these checks, so the form is expected to react to the
        // start picker's value change by itself.
        Assert.Equal(DateTime.Now.AddDays(10).AddYears(2).AddDays(-1).Date, to.Value.Date);
        from.Value = DateTime.Now.AddDays(-5);
        Assert.Equal(DateTime.Now.Date, from.Value.Date);

        // A row of another plan can't join the checked one.
        Check(form, "P1003", true);
        Assert.Equal(Res("ERRMSG0001"), Message(form));
        // The refused row also carries the message as its row error.
        Assert.Equal(Res("ERRMSG0001"), grid.Rows[Row(form, "P1003")].ErrorText);
      }
    }

    [Fact]
    public void RowValidationRefusesBadKeysAndCounts()
    {
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        int row = Row(form, "P1001");
        Check(form, "P1001", true);

        // The cases in turn: no key, a key containing '-', a count with a leading zero, and a
        // count of 9 against the 8 available, where ERRMSG0005 is filled with 8.
        Assert.Equal(string.Format(Res("ERRMSG0002"), Res("COLNAM_AUTHKEY")), Validate(form, row, null, "1"));
        Assert.Equal(Res("ERRMSG0003"), Validate(form, row, "KEY-1", "1"));
        Assert.Equal(Res("ERRMSG0004"), Validate(form, row, "KEY1", "01"));
        Assert.Equal(string.Format(Res("ERRMSG0005"), "8"), Validate(form, row, "KEY1", "9"));
        // Spaces around the key are allowed and expected to be trimmed, and 8, equal to the
        // available count, passes.
        Assert.Equal(string.Empty, Validate(form, row, " KEY1 ", "8"));
        Assert.Equal("KEY1", grid[Res("COLNAM_AUTHKEY"), row].Value);
      }
    }

    [Fact]
    public void SortingOrdersByLicenceTypeFirst()
    {
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        // Compare runs the form's SortCompare handler on two rows; a negative result puts the
        // first row first.
        Assert.True(Compare(form, "COLNAM_CONTRACTDATE", "P1004", "P1001") < 0);   // 3DA before ODL, whatever the date
        Assert.True(Compare(form, "COLNAM_CONTRACTNO", "P1002", "P1001") > 0);     // same order: by product
        Assert.True(Compare(form, "COLNAM_CONTRACTNO", "P1003", "P1001") > 0);     // by order number
        Assert.True(Compare(form, "COLNAM_TKTAVAINUM", "P1001", "P1003") > 0);     // 8 > 3 as numbers
        Assert.True(Compare(form, "COLNAM_TKTTOTALNUM", "P1001", "P1002") > 0);    // 10 > 5 as numbers
      }
    }

    [Fact]
    public void RequestIsRefusedByThePortalForEachCheckedPurchase()
    {
      using (MainForm form = SignIn("user01", "pass01"))
      {
        DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
        Check(form, "P1001", true);
        grid[Res("COLNAM_AUTHKEY"), Row(form, "P1001")].Value = "KEY1";
        Check(form, "P1002", true);
        // A start 40 days away asks first whether that is meant.
        Get<DateTimePicker>(form, "dateTimePickerFrom").Value = DateTime.Now.AddDays(40);

        List<string> boxes = new List<string>();
        using (Answer(DialogResult.OK, boxes))
        {
          // Expected in order: the far-start warning with 30, the same as the LicFromWarnInterval
          // default, because 40 days exceeds it. Then MSGBOX0012. Then MSGBOX0007, listing one
          // portal error per checked purchase, each in angle brackets on its own line.
          Click(form, "buttonTicketRequest");
        }
        Assert.Equal(new[] {
          string.Format(Res("MSGBOX0009"), "30"),
          Res("MSGBOX0012"),
          string.Format(Res("MSGBOX0007"), "\n<purchase P1001: no license is issued here>\n<purchase P1002: no license is issued here>") }, boxes);
      }
    }

    [Fact]
    public void RequestChecksSelectionAndOverlappingPeriods()
    {
      using (MainForm form = SignIn("user01", "pass01"))
      {
        Click(form, "buttonTicketRequest");
        // With no row checked, the request is refused with ERRMSG0006.
        Assert.Equal(Res("ERRMSG0006"), Message(form));

        // A period of this plan already in the licence file overlaps today's start.
        SerializableDictionary<string, string> periods = Get<SerializableDictionary<string, string>>(form, "locTktTbl");
        // The entry goes straight into the form's own period table, so no licence file is needed.
        // Its value is a start-end pair in the picker's date format.
        periods.Add("x,DESIGN,", "2026/01/01-2099/12/31");
        Check(form, "P1001", true);
        Click(form, "buttonTicketRequest");
        Assert.Equal(Res("ERRMSG0007"), Message(form));

        // So does one lying wholly inside the new range.
        DateTimePicker from = Get<DateTimePicker>(form, "dateTimePickerFrom");
        string tomorrow = from.Value.AddDays(1).ToString(from.CustomFormat);
        periods["x,DESIGN,"] = tomorrow + "-" + tomorrow;
        // A count of 3 carries the end past tomorrow, so the tomorrow-only period falls inside the
        // new range.
        Get<DataGridView>(form, "dataGridViewTicketInfo")[Res("COLNAM_TKTNUMINPUT"), Row(form, "P1001")].Value = "3";
        Call(form, "recalPeriodTo");
        // Any box that opens is answered Cancel, so the request cannot go on past a confirmation.
        using (Answer(DialogResult.Cancel, new List<string>()))
        {
          Click(form, "buttonTicketRequest");
        }
        Assert.Equal(Res("ERRMSG0007"), Message(form));
      }
    }

    [Fact]
    public void DownloadRefusalClearsTheRequestsAndShowsThePortalMessage()
    {
      // P1001 is saved as requested. The download refusal is expected to empty reqTbl and clear
      // the row's mark.
      WriteTable("reqTbl", "P1001", "");
      using (MainForm form = SignIn("user01", "pass01"))
      {
        List<string> boxes = new List<string>();
        using (Answer(DialogResult.OK, boxes))
        {
          Click(form, "buttonTicketDownload");
        }
        Assert.Equal(new[] { Res("MSGBOX0003") }, boxes);
        // The message is the portal's own text, and the pci value the form sends is expected to
        // start with CID.
        Assert.StartsWith("No license file is issued here for CID", Message(form));
        Assert.Empty(ReadTable("reqTbl"));
        Assert.Null(Get<DataGridView>(form, "dataGridViewTicketInfo")[Res("COLNAM_REQ"), Row(form, "P1001")].Value);

        // The setting is read again for each call, so the open form's next download fails to
        // connect and reports ERRMSG0010.
        Settings["SvrBaseUri"] = FreeUrl();
        using (Answer(DialogResult.OK, boxes))
        {
          Click(form, "buttonTicketDownload");
        }
        Assert.Equal(Res("ERRMSG0010"), Message(form));
      }
    }

    /// <summary>
    /// Opens the form against the portal and presses the refresh button with these credentials. A
    /// failed sign-in only shows in the message area.
    /// </summary>
    private static MainForm SignIn(string id, string password)
    {
      MainForm form = Open("SvrBaseUri", PortalUrl);
      Get<MaskedTextBox>(form, "maskedTextBoxWebID").Text = id;
      Get<MaskedTextBox>(form, "maskedTextBoxPassword").Text = password;
      Click(form, "buttonRefreshTicketInfo");
      return form;
    }

    private static List<string> Column(DataGridView grid, string column)
    {
      // Reads cells in the grid's current row order and casts them to string, so this helper suits
      // only text columns; a check column would throw.
      return grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[Res(column)].Value).ToList();
    }

    private static int Row(MainForm form, string purchaseId)
    {
      // Gives -1 when the purchase is not in the grid, and any grid indexer then given that -1
      // throws.
      return Column(Get<DataGridView>(form, "dataGridViewTicketInfo"), "COLNAM_ID").IndexOf(purchaseId);
    }

    private static void Check(MainForm form, string purchaseId, bool check)
    {
      // Sets the check cell's value directly, with no mouse click.
      Get<DataGridView>(form, "dataGridViewTicketInfo")[Res("COLNAM_SELECT"), Row(form, purchaseId)].Value = check;
    }

    private static string Validate(MainForm form, int row, string key, string count)
    {
      DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
      grid[Res("COLNAM_AUTHKEY"), row].Value = key;
      grid[Res("COLNAM_TKTNUMINPUT"), row].Value = count;
      DataGridViewCellCancelEventArgs e = new DataGridViewCellCancelEventArgs(0, row);
      // Runs the row validation handler directly. The next assert requires Cancel exactly when the
      // row has an error, so each result checks both.
      Call(form, "dataGridViewTicketInfo_RowValidating", grid, e);
      Assert.Equal(grid.Rows[row].ErrorText != string.Empty, e.Cancel);
      return grid.Rows[row].ErrorText;
    }

    private static int Compare(MainForm form, string column, string purchaseId1, string purchaseId2)
    {
      DataGridView grid = Get<DataGridView>(form, "dataGridViewTicketInfo");
      int row1 = Row(form, purchaseId1);
      int row2 = Row(form, purchaseId2);
      DataGridViewColumn col = grid.Columns[Res(column)];
      // Builds the event the grid would raise for these two cells and requires that the form
      // handles it instead of leaving the grid's default comparison.
      DataGridViewSortCompareEventArgs e = new DataGridViewSortCompareEventArgs(col, grid[col.Index, row1].Value, grid[col.Index, row2].Value, row1, row2);
      Call(form, "dataGridViewTicketInfo_SortCompare", grid, e);
      Assert.True(e.Handled);
      return e.SortResult;
    }
  }
}
