using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Configuration;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing;
using System.Web;
using CoLISTools.Properties;

namespace CoLISTools
{
  /// <summary>
  /// MainFormクラス
  /// </summary>
  public class MainForm : Form
  {
    /// <summary>
    /// Sum of the requested counts of all checked rows, recomputed by recalPeriodTo;
    /// dateTimePickerFrom_ValueChanged reuses the stored value without summing again, so it
    /// reflects the last recalculation.
    /// </summary>
    private int tktNum = 0; // 選択したライセンスのライセンス数
    /// <summary>
    /// Auth keys keyed by order number (the COLNAM_CONTRACTNO cell), loaded from authTbl.xml; a
    /// checked row takes its key from here, and a successful request stores each non-empty key
    /// typed in.
    /// </summary>
    private SerializableDictionary<string, string> authKeyTbl;
    /// <summary>
    /// Each value is eight tab-separated fields in grid column order from plan through license
    /// type. refreshTktInfo blanks the value of every ID the server still returns, so values left
    /// non-empty are purchases the server no longer lists, shown as requested rows with 0
    /// remaining.
    /// </summary>
    private SerializableDictionary<string, string> reqIDTbl; // キー：購入ID、値：購入情報（タブ区切り）
    /// <summary>
    /// Keys are built in initLocTktTbl as "period,plan," with an empty third field, so
    /// Split(',')[1] yields the plan; values are "from-to" strings that other methods split on '-'.
    /// </summary>
    private SerializableDictionary<string, string> locTktTbl; // キー：契約有効期間＋プラン名、値：契約有効期間
    /// <summary>
    /// Last-update dates stored as short date strings under CommonConstants.AppDataKey keys and
    /// shown in the two latest-date labels.
    /// </summary>
    private SerializableDictionary<string, string> appDataTbl; // キー：データ種別、値：データ
    /// <summary>
    /// Each path is set by its init method from getUserConfigDirPath and used by the matching write
    /// method, so the init must run before the first write.
    /// </summary>
    private string authKeyFilePath = string.Empty;
    private string reqIDFilePath = string.Empty;
    private string appDataFilePath = string.Empty;
    /// <summary>
    /// Web form opened by the request flow; the drag handlers return early while it exists and is
    /// not disposed.
    /// </summary>
    private WebForm wf = null;
    /// <summary>
    /// Updated by the Sorted event and reapplied by refreshTktInfo so a reload keeps the user's
    /// last sort; the constructor starts it at the order-date column, ascending.
    /// </summary>
    private DataGridViewColumn tktInfoSortedColumn = null; // ティケット情報テーブルでソートされた時の列
    private SortOrder tktInfoSortOrder = SortOrder.None; // ティケット情報テーブルでソートされた時の順番（昇順 or 降順）
    /// <summary>
    /// Backing field of paramSessionTimeout; after the first web form closes the request handler
    /// tests it and, when true, clears it and opens the same URL a second time.
    /// </summary>
    private bool _paramSessionTimeout = false;
    /// <summary>
    /// Empty means no row is checked; the first checked row fixes it and hides rows of another plan
    /// or license type, and unchecking the last checked row empties it again.
    /// </summary>
    private string selPlan = string.Empty; // 選択中のプラン名

    /// <summary>
    /// Reads one ini key into the buffer, giving the default string when the key or file is
    /// missing; used for the license folder and the service domain.
    /// </summary>
    [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileString")]
    private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

    /// <summary>
    /// Writes the Domain key of the service ini file before the service is started again.
    /// </summary>
    [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileString")]
    private static extern uint WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

    /// <summary>
    /// Native export returning a pointer to an ANSI string, read with PtrToStringAnsi and sent as
    /// pcinfo in the request XML and as pci in the download query.
    /// </summary>
    [DllImport("LicitManCrypto.dll", EntryPoint = "GenerateCID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern IntPtr GenerateCID();

    /// <summary>
    /// MainFormコンストラクタ
    /// </summary>
    public MainForm()
    {
      // Must run first: every following line configures controls that InitializeComponent creates.
      InitializeComponent();

      // ShowRowErrors makes the row ErrorText set by the validation handlers appear as an icon in
      // the row header, which CellValueChanged shows once a row is checked; EditOnEnter puts a
      // cell into edit mode as soon as it becomes current.
      dataGridViewTicketInfo.EnableHeadersVisualStyles = false;
      dataGridViewTicketInfo.ShowRowErrors = true;
      dataGridViewTicketInfo.EditMode = DataGridViewEditMode.EditOnEnter;
      dataGridViewTicketInfo.ShowEditingIcon = true;
      dataGridViewTicketInfo.RowTemplate.Height = 20;
      dataGridViewTicketInfo.ColumnHeadersHeight = 30;

      // お知らせ一覧テーブル定義
      dataGridViewInfo.Font = new Font(dataGridViewInfo.Font.Name, 10);
      // Five columns are added in this order, the last three hidden; refreshInfo adds each row as
      // an object array in exactly this order (publish date, title, id, category, url).
      dataGridViewInfo.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

      DataGridViewTextBoxColumn colInfoPubDate = new DataGridViewTextBoxColumn();
      colInfoPubDate.Name = Properties.Resources.COLNAM_INFOPUBDATE;
      colInfoPubDate.HeaderText = Properties.Resources.COLNAM_INFOPUBDATE;
      colInfoPubDate.Width = 86;
      colInfoPubDate.ReadOnly = true;
      colInfoPubDate.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewInfo.Columns.Add(colInfoPubDate);

      // Title cells render as links; dataGridViewInfo_CellContentClick reacts to clicks in column
      // index 1, which is this column.
      DataGridViewLinkColumn colInfoTitle = new DataGridViewLinkColumn();
      colInfoTitle.Name = Properties.Resources.COLNAM_INFOTITLE;
      colInfoTitle.HeaderText = Properties.Resources.COLNAM_INFOTITLE;
      colInfoTitle.Width = 400;
      colInfoTitle.ReadOnly = true;
      colInfoTitle.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      colInfoTitle.TrackVisitedState = true;
      dataGridViewInfo.Columns.Add(colInfoTitle);
      colInfoTitle.LinkBehavior = LinkBehavior.HoverUnderline;

      // Hidden id column, the tie-break for equal publish dates in dataGridViewInfo_SortCompare.
      DataGridViewTextBoxColumn colInfoId = new DataGridViewTextBoxColumn();
      colInfoId.Name = Properties.Resources.COLNAM_INFOID;
      colInfoId.HeaderText = Properties.Resources.COLNAM_INFOID;
      colInfoId.Width = 30;
      colInfoId.ReadOnly = true;
      colInfoId.Visible = false;
      colInfoId.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewInfo.Columns.Add(colInfoId);

      DataGridViewTextBoxColumn colInfoCat = new DataGridViewTextBoxColumn();
      colInfoCat.Name = Properties.Resources.COLNAM_INFOTYPE;
      colInfoCat.HeaderText = Properties.Resources.COLNAM_INFOTYPE;
      colInfoCat.Width = 30;
      colInfoCat.ReadOnly = true;
      colInfoCat.Visible = false;
      colInfoCat.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewInfo.Columns.Add(colInfoCat);

      // Hidden URL column; its value is opened when the title link of the same row is clicked.
      DataGridViewTextBoxColumn colInfoUrl = new DataGridViewTextBoxColumn();
      colInfoUrl.Name = Properties.Resources.COLNAM_INFOURL;
      colInfoUrl.HeaderText = Properties.Resources.COLNAM_INFOURL;
      colInfoUrl.Width = 90;
      colInfoUrl.ReadOnly = true;
      colInfoUrl.Visible = false;
      colInfoUrl.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewInfo.Columns.Add(colInfoUrl);

      // チケットテーブル定義
      dataGridViewTicketInfo.Font = new Font(dataGridViewInfo.Font.Name, 9.25f, FontStyle.Bold);
      // The columns below are added in a fixed order that the twelve-value row arrays in
      // refreshTktInfo and the index checks in the cell handlers rely on: 0 select, 1 auth key, 2
      // requested count, 3 requested mark, then plan, remaining, total, order number, order date,
      // purchase ID, license plan name and license type.
      dataGridViewTicketInfo.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

      // Index 0 checkbox; CurrentCellDirtyStateChanged commits each click so CellValueChanged runs
      // at once. The three frozen columns lead because a grid's frozen columns must be contiguous
      // from the left.
      DataGridViewCheckBoxColumn selectColumn = new DataGridViewCheckBoxColumn();
      selectColumn.Name = Properties.Resources.COLNAM_SELECT;
      selectColumn.Frozen = true;
      selectColumn.HeaderText = "";
      selectColumn.Width = 20;
      selectColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewTicketInfo.Columns.Add(selectColumn);

      // 認証キー
      DataGridViewTextBoxColumn authKeyColumn = new DataGridViewTextBoxColumn();
      authKeyColumn.Name = Properties.Resources.COLNAM_AUTHKEY;
      authKeyColumn.HeaderText = Properties.Resources.COLNAM_AUTHKEY;
      authKeyColumn.Frozen = true;
      authKeyColumn.Width = 100;
      authKeyColumn.ReadOnly = true;
      authKeyColumn.Visible = false;
      authKeyColumn.HeaderCell.Style.ForeColor = Color.SeaGreen;
      authKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewTicketInfo.Columns.Add(authKeyColumn);

      // 利用ライセンス数
      DataGridViewNumTextBoxColumn tktNumInputColumn = new DataGridViewNumTextBoxColumn();
      tktNumInputColumn.Name = Properties.Resources.COLNAM_TKTNUMINPUT;
      tktNumInputColumn.HeaderText = Properties.Resources.COLNAM_TKTNUMINPUT;
      tktNumInputColumn.Frozen = true;
      tktNumInputColumn.Width = 48;
      tktNumInputColumn.HeaderCell.Style.ForeColor = Color.SeaGreen;
      tktNumInputColumn.ReadOnly = true;
      tktNumInputColumn.Visible = false;
      tktNumInputColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      tktNumInputColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
      tktNumInputColumn.ToolTipText = string.Empty;
      dataGridViewTicketInfo.Columns.Add(tktNumInputColumn);

      // 要求済み
      DataGridViewTextBoxColumn reqColumn = new DataGridViewTextBoxColumn();
      reqColumn.Name = Properties.Resources.COLNAM_REQ;
      reqColumn.HeaderText = Properties.Resources.COLNAM_REQ;
      reqColumn.Width = 41;
      reqColumn.ReadOnly = true;
      reqColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewTicketInfo.Columns.Add(reqColumn);

      // 契約製品
      DataGridViewTextBoxColumn planColumn = new DataGridViewTextBoxColumn();
      planColumn.Name = Properties.Resources.COLNAM_CONTRACTPLAN;
      planColumn.HeaderText = Properties.Resources.COLNAM_CONTRACTPLAN;
      planColumn.Width = 180;
      planColumn.ReadOnly = true;
      planColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewTicketInfo.Columns.Add(planColumn);

      // 未払出数
      DataGridViewTextBoxColumn tktAvaiColumn = new DataGridViewTextBoxColumn();
      tktAvaiColumn.Name = Properties.Resources.COLNAM_TKTAVAINUM;
      tktAvaiColumn.HeaderText = Properties.Resources.COLNAM_TKTAVAINUM;
      tktAvaiColumn.Width = 41;
      tktAvaiColumn.ReadOnly = true;
      tktAvaiColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      tktAvaiColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
      dataGridViewTicketInfo.Columns.Add(tktAvaiColumn);

      // 発行数
      DataGridViewTextBoxColumn totalNumColumn = new DataGridViewTextBoxColumn();
      totalNumColumn.Name = Properties.Resources.COLNAM_TKTTOTALNUM;
      totalNumColumn.HeaderText = Properties.Resources.COLNAM_TKTTOTALNUM;
      totalNumColumn.Width = 41;
      totalNumColumn.ReadOnly = true;
      totalNumColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      totalNumColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
      dataGridViewTicketInfo.Columns.Add(totalNumColumn);

      // 注文番号
      DataGridViewTextBoxColumn orderNoColumn = new DataGridViewTextBoxColumn();
      orderNoColumn.Name = Properties.Resources.COLNAM_CONTRACTNO;
      orderNoColumn.HeaderText = Properties.Resources.COLNAM_CONTRACTNO;
      orderNoColumn.Width = 73;
      orderNoColumn.ReadOnly = true;
      orderNoColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewTicketInfo.Columns.Add(orderNoColumn);

      // 注文日
      DataGridViewTextBoxColumn orderDateColumn = new DataGridViewTextBoxColumn();
      orderDateColumn.Name = Properties.Resources.COLNAM_CONTRACTDATE;
      orderDateColumn.HeaderText = Properties.Resources.COLNAM_CONTRACTDATE;
      orderDateColumn.Width = 90;
      orderDateColumn.ReadOnly = true;
      orderDateColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      dataGridViewTicketInfo.Columns.Add(orderDateColumn);

      // 購入ID
      DataGridViewTextBoxColumn idColumn = new DataGridViewTextBoxColumn();
      idColumn.Name = Properties.Resources.COLNAM_ID;
      idColumn.HeaderText = Properties.Resources.COLNAM_ID;
      idColumn.Width = 70;
      idColumn.ReadOnly = true;
      idColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      idColumn.Visible = false;
      dataGridViewTicketInfo.Columns.Add(idColumn);

      // プラン名
      DataGridViewTextBoxColumn pNameColumn = new DataGridViewTextBoxColumn();
      pNameColumn.Name = Properties.Resources.COLNAM_PLAN;
      pNameColumn.HeaderText = Properties.Resources.COLNAM_PLAN;
      pNameColumn.Width = 120;
      pNameColumn.ReadOnly = true;
      pNameColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      pNameColumn.Visible = false;
      dataGridViewTicketInfo.Columns.Add(pNameColumn);

      // ライセンス種別
      DataGridViewTextBoxColumn licenseTypeColumn = new DataGridViewTextBoxColumn();
      licenseTypeColumn.Name = Properties.Resources.COLNAM_LICENSETYPE;
      licenseTypeColumn.HeaderText = Properties.Resources.COLNAM_LICENSETYPE;
      licenseTypeColumn.Width = 50;
      licenseTypeColumn.ReadOnly = true;
      licenseTypeColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;
      licenseTypeColumn.Visible = false;
      dataGridViewTicketInfo.Columns.Add(licenseTypeColumn);

      // 画面内容設定
      tabControlMain.TabPages[0].Text = Properties.Resources.TABCTL_MAIN0001;
      tabControlMain.TabPages[1].Text = Properties.Resources.TABCTL_MAIN0003;
      TabPageManager tabPageManager = new TabPageManager(tabControlMain);
      tabPageManager.ChangeTabPageVisible(1, false);
      groupBoxInfo.Text = Properties.Resources.GRPBOX_INFORMATION;
      string compName = Environment.MachineName;
      groupBoxUseStatus.Text = string.Format(Properties.Resources.GRPBOX_USESTATUS, compName);
      groupBoxTktInfo.Text = Properties.Resources.GRPBOX_TKTINFO;
      buttonGetInfo.Text = Properties.Resources.BUTTON_GETINFO;
      buttonRefreshTicketInfo.Text = Properties.Resources.BUTTON_GETTKTINFO;
      buttonTicketRequest.Text = Properties.Resources.BUTTON_REQTKT;
      buttonTicketDownload.Text = Properties.Resources.BUTTON_DOWNLOADTKT;
      buttonStartLMTools.Text = Properties.Resources.BUTTON_STARTLMTOOLS;
      buttonStartCIDGenerator.Text = Properties.Resources.BUTTON_STARTCIDGENERATOR;
      labelTktMngInfo.Text = Properties.Resources.LABEL_TKTMNGINFO;
      linkLabelToLIS.Text = Properties.Resources.LINKLABEL_TOLIS;
      labelLatestDateInfoTitle.Text = Properties.Resources.LABEL_LATESTUPDDATE;
      labelLatestTktInfoTitle.Text = Properties.Resources.LABEL_LATESTUPDDATE;
      labelUserInfo.Text = Properties.Resources.LABEL_USERINFO;
      labelWebID.Text = Properties.Resources.LABEL_WEBID;
      labelPassword.Text = Properties.Resources.LABEL_PASSWORD;
      labelTktValidPriod.Text = Properties.Resources.LABEL_TKTVALIDPRIOD;
      labelFrom.Text = Properties.Resources.LABEL_FROM;
      labelTo.Text = Properties.Resources.LABEL_TO;
      labelLMTools.Text = Properties.Resources.LABEL_LMTOOLS;
      labelCIDGenerator.Text = Properties.Resources.LABEL_CIDGENERATOR;
      toolStripMenuItemHelp.Text = Properties.Resources.MENU_HELP;
      toolStripMenuItemVersion.Text = Properties.Resources.MENU_VERSION;

      // ライセンスアダプトフラグOFF
      pictureBoxOrdinary.Visible = true;
      pictureBoxAdaptLic.Visible = false;
      pictureBoxLicAdapted.Visible = false;
      pictureBoxLicNotAdapted.Visible = false;

      // フォーム起動時の表示位置をコードで上書きする
      StartPosition = FormStartPosition.CenterScreen;
      // Enables MainForm_DragEnter and MainForm_DragDrop for dropping a license file onto the
      // window.
      AllowDrop = true;

      // グローバルの初期化
      authKeyTbl = new SerializableDictionary<string, string>();
      locTktTbl = new SerializableDictionary<string, string>();
      reqIDTbl = new SerializableDictionary<string, string>();
      appDataTbl = new SerializableDictionary<string, string>();

      // Upgrade carries user settings over from an earlier installation of the application;
      // assigning Dummy and saving writes the per-user config file, whose folder
      // getUserConfigDirPath uses as the base for the table files.
      Properties.Settings.Default.Upgrade();
      Properties.Settings.Default.Dummy = "INIT";
      Properties.Settings.Default.Save();

      // The Web ID is prefilled from the value saved after the last successful web call; the
      // password field starts empty.
      maskedTextBoxWebID.Text = Properties.Settings.Default.UserID;
      labelLatestDateInfo.Text = string.Empty;
      labelLatestDateTicket.Text = string.Empty;
      richTextBoxUseStatus.Text = string.Empty;
      richTextBoxUseStatus.Font = new Font(richTextBoxUseStatus.Font.FontFamily.Name, 10, FontStyle.Regular);
      richTextBoxMessage.Font = new Font(richTextBoxUseStatus.Font.FontFamily.Name, 10, FontStyle.Bold);
      toolTipCOLiS.InitialDelay = 100;

      // Default ticket sort is order date ascending, applied by every refreshTktInfo until the
      // user sorts another column.
      tktInfoSortedColumn = dataGridViewTicketInfo.Columns[Resources.COLNAM_CONTRACTDATE];
      tktInfoSortOrder = SortOrder.Ascending;
    }

    /// <summary>
    /// パラメタSessionTimeoutのSet・Getプロパティ
    /// </summary>
    public bool paramSessionTimeout
    {
      // The request handler reads and clears the backing field directly instead of going through
      // this property.
      get { return _paramSessionTimeout; }
      set { _paramSessionTimeout = value; }
    }

    /// <summary>
    /// MainFormShownイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_Shown(object sender, EventArgs e)
    {
      // DoEvents lets the form finish painting before the blocking calls below; the wait cursor
      // then covers the whole load.
      Application.DoEvents();
      Cursor.Current = Cursors.WaitCursor;

      // Tables load before the refreshes because refreshTktInfo reads reqIDTbl and appDataTbl and
      // refreshUseStatus reads locTktTbl; the loads also set the file paths used by the write
      // methods.
      initAuthKeyTbl();
      initLocTktTbl();
      initReqIDTbl();
      initAppDataTbl();

      refreshInfo();
      // false keeps startup off the network for tickets and shows the list saved by the last web
      // refresh, since no password has been entered yet.
      refreshTktInfo(false);
      // Replaces any message the two refreshes left, including a notice load error and the
      // ERRMSG0006 that refreshTktInfo sets when rows exist.
      richTextBoxMessage.Text = Properties.Resources.ERRMSG0019;
      refreshUseStatus();
      dataGridViewInfo.CurrentCell = null;
      dataGridViewTicketInfo.CurrentCell = null;

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// linkLabelToLIS_LinkClickedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void linkLabelToLIS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Opens the configured CStarLisUri with the shell's default handler.
      linkLabelToLIS.LinkVisited = true;
      Process.Start(Properties.Settings.Default.CStarLisUri);
    }

    /// <summary>
    /// buttonGetInfo_Clickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonGetInfo_Click(object sender, EventArgs e)
    {
      richTextBoxMessage.Text = string.Empty;

      Cursor.Current = Cursors.WaitCursor;

      // Reloads notices; when the web call fails, refreshInfo falls back to the saved infoTbl.xml.
      refreshInfo();

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// buttonRefreshTicketInfo_Clickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonRefreshTicketInfo_Click(object sender, EventArgs e)
    {
      // Confirm message box
      if (dataGridViewTicketInfo.Columns[Resources.COLNAM_AUTHKEY].Visible == true)
      {
        // The auth-key column is visible exactly while some row is checked, so reloading would
        // discard the selection; the dialog defaults to Cancel.
        if (MessageBox.Show(Properties.Resources.MSGBOX0001,
          "Confirm", MessageBoxButtons.OKCancel,
          MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
        {
          return;
        }
      }

      // Unchecks every row before reloading; each change raises CellValueChanged, which clears
      // that row's inputs and, once no row is checked, shows all rows again and empties selPlan.
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value = false;
      }

      richTextBoxMessage.Text = string.Empty;
      // Both credentials are needed because the ticket list call uses Basic authentication; input
      // that is empty after trimming stops here with focus on that field.
      if (maskedTextBoxWebID.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_WEBID);
        maskedTextBoxWebID.Focus();
        return;
      }
      if (maskedTextBoxPassword.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_PASSWORD);
        maskedTextBoxPassword.Focus();
        return;
      }

      Cursor.Current = Cursors.WaitCursor;

      // true forces the web call; a failure clears the grid rather than falling back to the saved
      // copy.
      refreshTktInfo(true);

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// buttonTicketRequest_Clickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonTicketRequest_Click(object sender, EventArgs e)
    {
      richTextBoxMessage.Text = string.Empty;
      if (maskedTextBoxWebID.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_WEBID);
        maskedTextBoxWebID.Focus();
        return;
      }
      if (maskedTextBoxPassword.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_PASSWORD);
        maskedTextBoxPassword.Focus();
        return;
      }
      // Hidden auth-key column means no row is checked, so there is nothing to request.
      if (!dataGridViewTicketInfo.Columns[Resources.COLNAM_AUTHKEY].Visible)
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0006;
        return;
      }

      // licenseType and planName are taken from the first checked row; the selection rules in
      // CellValueChanged keep all checked rows on one plan.
      bool errFlg = false;
      string licenseType = string.Empty;
      string planName = string.Empty;

      // ODL/3DA重複期間チェック
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
        {
          licenseType = (string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, i].Value;
          planName = (string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, i].Value;
          break;
        }
      }
      string fromDate = dateTimePickerFrom.Text;
      string toDate = dateTimePickerTo.Text;
      // Only the two license types in CommonConstants are tested for overlap with periods already
      // in the installed license file; other types go straight to the start-date warning.
      if (licenseType == CommonConstants.LICENSETYPE_ODL || licenseType == CommonConstants.LICENSETYPE_3DA)
      {
        foreach (KeyValuePair<string, string> locTktItem in locTktTbl)
        {
          // Installed periods are matched by plan: the second comma field of a locTktTbl key is
          // the plan name taken from the license file.
          if (locTktItem.Key.Split(',')[1].Equals(planName))
          {
            // contPeriod[0] and contPeriod[1] are the installed start and end; the condition below
            // flags a requested start inside that range, a requested end inside it, or an
            // installed range lying wholly within the request.
            string[] contPeriod = locTktItem.Value.Split('-');
            // Overlap is found by string comparison of the stored "from-to" period against the
            // picker text, so the stored dates and the picker's custom format must share one
            // zero-padded year-first layout.
            if ((contPeriod[0].CompareTo(fromDate) <= 0 && contPeriod[1].CompareTo(fromDate) >= 0) ||
                (contPeriod[0].CompareTo(toDate) <= 0 && contPeriod[1].CompareTo(toDate) >= 0) ||
                (contPeriod[0].CompareTo(fromDate) >= 0 && contPeriod[1].CompareTo(toDate) <= 0))
            {
              errFlg = true;
              break;
            }
          }
        }
        if (errFlg)
        {
          richTextBoxMessage.Text = Properties.Resources.ERRMSG0007;
          dateTimePickerFrom.Focus();
          return;
        }
      }

      // Confirm message box（開始日が"ライセンス開始日警告期間"以降の場合のみ表示）
      DateTime fromD = dateTimePickerFrom.Value;
      // ts runs from now, so a start LicFromWarnInterval days or more ahead asks for confirmation;
      // a non-numeric setting falls back to 30. With 30, a start 31 days away gives TotalDays near
      // 31 and shows the warning, while 29 days goes straight to the final confirmation.
      TimeSpan ts = fromD.Subtract(DateTime.Now);
      int ldWarnMaxInt;
      if (!Int32.TryParse(Properties.Settings.Default.LicFromWarnInterval, out ldWarnMaxInt))
      {
        ldWarnMaxInt = 30;
      }
      if (ts.TotalDays >= ldWarnMaxInt)
      {
        if (MessageBox.Show(string.Format(Properties.Resources.MSGBOX0009, ldWarnMaxInt.ToString()),
          "Confirm", MessageBoxButtons.OKCancel,
          MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
        {
          return;
        }
      }

      // Confirm message box
      if (MessageBox.Show(Properties.Resources.MSGBOX0012,
        "Confirm", MessageBoxButtons.OKCancel,
        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
      {
        return;
      }

      Cursor.Current = Cursors.WaitCursor;

      // CID生成
      string pci = Marshal.PtrToStringAnsi(GenerateCID());

      // XML作成
      XDocument reqDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                          new XElement("licRequest",
                                          new XElement("license_type", licenseType),
                                          new XElement("start_at", dateTimePickerFrom.Text),
                                          new XElement("end_at", dateTimePickerTo.Text),
                                          new XElement("pcinfo", pci)
                                      )
                                  );
      // One detail element per checked row carries purchase ID, auth key and requested count; the
      // start and end sent above are the pickers' text in their custom format, not their DateTime
      // values.
      XElement elmReq = reqDocument.Element("licRequest");
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
        {
          elmReq.Add(new XElement("detail",
                           new XElement("purchase_id", dataGridViewTicketInfo[Resources.COLNAM_ID, i].Value.ToString()),
                           new XElement("auth_key", dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value.ToString()),
                           new XElement("request_qty", dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, i].Value.ToString())
                       )
                     );
        }
      }

      // errFlg is reused here; an exception, a timeout or a non-success status all end in the same
      // ERRMSG0010 message.
      errFlg = false;
      XmlDocument apiResult = new XmlDocument();
      try
      {
        // ID and password are each URL-encoded before joining, so a colon typed in the ID becomes
        // %3A and the one literal colon separates the two; the pair is then UTF-8 encoded and
        // Base64 wrapped into the Basic header.
        string authInfo = HttpUtility.UrlEncode(maskedTextBoxWebID.Text.Trim()) + ":" +
                          HttpUtility.UrlEncode(maskedTextBoxPassword.Text.Trim());
        using (HttpClient client = new HttpClient())
        {
          // Ten-second timeout; .Result blocks the UI thread until the POST finishes, and a
          // timeout surfaces as an exception that the catch turns into errFlg.
          client.Timeout = new TimeSpan(0, 0, 10);
          byte[] byteAuthInfo = Encoding.UTF8.GetBytes(authInfo);
          AuthenticationHeaderValue authHeader = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteAuthInfo));
          client.DefaultRequestHeaders.Authorization = authHeader;
          string requestUri = Properties.Settings.Default.SvrBaseUri + CommonConstants.WebApi.REQUESTODPLIC;
          HttpContent contentSnd = new StringContent(reqDocument.ToString(), Encoding.UTF8, @"application/xml");
          HttpResponseMessage response = client.PostAsync(requestUri, contentSnd).Result;
          if (response.IsSuccessStatusCode)
          {
            string strRes = response.Content.ReadAsStringAsync().Result;
            apiResult = new XmlDocument();
            apiResult.LoadXml(strRes);
          }
          else
          {
            errFlg = true;
          }
        }
      }
      catch (Exception)
      {
        errFlg = true;
      }
      if (errFlg)
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0010;

        Cursor.Current = Cursors.Default;

        return;
      }

      string selectNodesPath;
      XmlNodeList xmlNodes;

      // Status "0" with a url element opens that URL in WebForm; status "0" without url goes on to
      // saving state as a success. Any other status lists every error element in MSGBOX0007 and
      // stops.
      selectNodesPath = "//response/status";
      xmlNodes = apiResult.SelectNodes(selectNodesPath);
      if (xmlNodes.Count > 0)
      {
        if (xmlNodes[0].InnerText.Equals("0"))
        {
          selectNodesPath = "//response/url";
          xmlNodes = apiResult.SelectNodes(selectNodesPath);
          if (xmlNodes.Count > 0)
          {
            richTextBoxMessage.Text = Properties.Resources.ERRMSG0011;
            // ShowDialog blocks until the web form closes; wf stays referenced after Dispose, so
            // IsDisposed is what the drag handlers test.
            wf = new WebForm();
            wf.paramUrl = xmlNodes[0].InnerText;
            wf.ShowDialog(this);
            wf.Dispose();
            /*
             * SessionTimeOut対応 C*Star withの再表示対応
             * トークンを取得した場合は、最初の画面立ち上げ時にtokenを送信してるので再度実施しなくてよし。
             */
            if (_paramSessionTimeout)
            {
              _paramSessionTimeout = false;
              wf = new WebForm();
              wf.paramUrl = xmlNodes[0].InnerText;
              wf.ShowDialog(this);
              wf.Dispose();
            }
          }
        }
        else
        {
          // Each error element becomes "\n<text>", so errors X and Y give "\n<X>\n<Y>" inside
          // MSGBOX0007.
          StringBuilder strBldr = new StringBuilder();
          selectNodesPath = "//response/error";
          xmlNodes = apiResult.SelectNodes(selectNodesPath);
          if (xmlNodes.Count > 0)
          {
            foreach (XmlNode xn in xmlNodes)
            {
              strBldr.Append("\n");
              strBldr.Append("<");
              strBldr.Append(xn.InnerText);
              strBldr.Append(">");
            }
          }

          MessageBox.Show(
            string.Format(Properties.Resources.MSGBOX0007, strBldr.ToString()),
            "Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);

          Cursor.Current = Cursors.Default;

          return;
        }
      }
      else
      {
        // A reply with no status element is treated as unreadable and stops the request flow.
        MessageBox.Show(
          Properties.Resources.MSGBOX0002,
          "Error",
          MessageBoxButtons.OK,
          MessageBoxIcon.Error);

        Cursor.Current = Cursors.Default;

        return;
      }

      // WebID更新
      Properties.Settings.Default.UserID = maskedTextBoxWebID.Text.Trim();
      Properties.Settings.Default.Save();

      // 認証キー情報保存
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
        {
          if (authKeyTbl.ContainsKey((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value))
          {
            if (dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value != null &&
                (string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value != string.Empty)
            {
              authKeyTbl[(string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value] = (string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value;
            }
          }
          else if (dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value != null &&
                   (string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value != string.Empty)
          {
            authKeyTbl.Add((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value, (string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value);
          }

          // 発行済み購入情報保存
          StringBuilder reqVal = new StringBuilder();
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTPLAN, i].Value); // 契約製品
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_TKTAVAINUM, i].Value); // 残数
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_TKTTOTALNUM, i].Value); // 発行数
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value); // 注文番号
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTDATE, i].Value); // 注文日
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_ID, i].Value); // 購入ID
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, i].Value); // プラン名
          reqVal.Append("\t");
          reqVal.Append((string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, i].Value); // ライセンス種別
          if (!reqIDTbl.ContainsKey((string)dataGridViewTicketInfo[Resources.COLNAM_ID, i].Value))
          {
            reqIDTbl.Add((string)dataGridViewTicketInfo[Resources.COLNAM_ID, i].Value, reqVal.ToString());
          }
          else
          {
            reqIDTbl[(string)dataGridViewTicketInfo[Resources.COLNAM_ID, i].Value] = reqVal.ToString();
          }
        }
      }
      // Both tables are written to disk here so the saved keys and request marks survive closing
      // the application.
      writeAuthKeyTbl();
      writeReqIDTbl();

      refreshUseStatus();
      // Reloads from the server: just-requested purchase IDs return with the requested mark, and
      // reqIDTbl entries the server no longer lists appear as rows with 0 remaining.
      refreshTktInfo(true);

      // Set last because refreshTktInfo ends by writing ERRMSG0006 whenever the grid has rows.
      richTextBoxMessage.Text = Properties.Resources.ERRMSG0012;

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// buttonTicketDownloadClickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonTicketDownload_Click(object sender, EventArgs e)
    {
      richTextBoxMessage.Text = string.Empty;
      if (maskedTextBoxWebID.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_WEBID);
        maskedTextBoxWebID.Focus();
        return;
      }
      if (maskedTextBoxPassword.Text.Trim() == string.Empty)
      {
        richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.LABEL_PASSWORD);
        maskedTextBoxPassword.Focus();
        return;
      }

      // Confirm message box
      if (MessageBox.Show(Properties.Resources.MSGBOX0003,
        "Confirm", MessageBoxButtons.OKCancel,
        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
      {
        return;
      }

      Cursor.Current = Cursors.WaitCursor;

      string licFileData = string.Empty;
      XDocument licFileInfo = new XDocument();

      // webAPIリクエスト
      bool errFlg = false;
      try
      {
        string authInfo = HttpUtility.UrlEncode(maskedTextBoxWebID.Text.Trim()) + ":" +
                          HttpUtility.UrlEncode(maskedTextBoxPassword.Text.Trim());
        using (HttpClient client = new HttpClient())
        {
          client.Timeout = new TimeSpan(0, 0, 10);
          client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
          client.MaxResponseContentBufferSize = Int32.MaxValue;
          byte[] byteAuthInfo = Encoding.UTF8.GetBytes(authInfo);
          AuthenticationHeaderValue authHeader = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteAuthInfo));
          client.DefaultRequestHeaders.Authorization = authHeader;

          // The query names both license types and adds the machine ID from GenerateCID as pci.
          string pci = Marshal.PtrToStringAnsi(GenerateCID());  // CID生成
          string requestUri = Properties.Settings.Default.SvrBaseUri + CommonConstants.WebApi.GETODPLICFILE
                              + "?licenseType=" + CommonConstants.LICENSETYPE_ODL
                              + "&licenseType=" + CommonConstants.LICENSETYPE_3DA
                              + "&pci=" + pci;
          // GetStringAsync throws on a non-success status, so HTTP errors reach the catch; an
          // empty body is flagged separately.
          string resStr = client.GetStringAsync(requestUri).Result;
          if (resStr != null && !resStr.Equals(string.Empty))
          {
            licFileInfo = XDocument.Parse(resStr);
            Properties.Settings.Default.UserID = maskedTextBoxWebID.Text.Trim();
            Properties.Settings.Default.Save();
          }
          else
          {
            errFlg = true;
          }
        }
      }
      catch (Exception)
      {
        errFlg = true;
      }
      if (errFlg)
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0010;

        Cursor.Current = Cursors.Default;

        return;
      }

      //-------------------------------------------
      // parse XML formatted data
      //-------------------------------------------
      XElement xele_reslist = licFileInfo.Element("response");
      if (xele_reslist != null)
      {
        // Status "0" with non-empty fileinfo carries the license text to write; status "0" without
        // it shows the server message, if there is one, and stops.
        if (xele_reslist.Element("status") != null && xele_reslist.Element("status").Value.Equals("0"))
        {
          if (xele_reslist.Element("fileinfo") != null && xele_reslist.Element("fileinfo").Value.Trim().Length > 0)
          {
            // download file
            licFileData = xele_reslist.Element("fileinfo").Value;
          }
          else
          {
            if (xele_reslist.Element("message") != null && xele_reslist.Element("message").Value.Trim().Length > 0)
            {
              richTextBoxMessage.Text = xele_reslist.Element("message").Value;
            }

            Cursor.Current = Cursors.Default;

            return;
          }
        }
        else
        {
          // A non-zero status with a message clears and saves the request history, reloads tickets
          // and resets the indicator before showing the message; without a message it just stops.
          if (xele_reslist.Element("message") != null && xele_reslist.Element("message").Value.Trim().Length > 0)
          {
            // 購入ID要求履歴情報の消去
            reqIDTbl.Clear();
            writeReqIDTbl();

            refreshTktInfo(true);

            // ライセンスアダプトフラグOFF
            pictureBoxOrdinary.Visible = true;
            pictureBoxAdaptLic.Visible = false;
            pictureBoxLicAdapted.Visible = false;
            pictureBoxLicNotAdapted.Visible = false;

            richTextBoxMessage.Text = xele_reslist.Element("message").Value;
          }

          Cursor.Current = Cursors.Default;
          return;
        }
      }

      // The service folder from getServiceDirPath ends in a backslash or is empty, so the ini file
      // name is appended directly.
      string servicePath = getServiceDirPath("LicManSvc");
      string licsvcCfgFile = servicePath + "LicManCfg.ini";

      if (!File.Exists(licsvcCfgFile))
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0013;
      }
      else
      {
        // 1024-character buffer; LicensePath defaults to the LicenseFiles folder under the service
        // folder, and a blank value in the ini falls back to the same folder.
        StringBuilder licPath = new StringBuilder(1024);
        GetPrivateProfileString("ODP", "LicensePath", servicePath + "LicenseFiles\\", licPath, Convert.ToUInt32(licPath.Capacity), licsvcCfgFile);

        // A non-blank ini value is used as written, so it must end with a backslash for the file
        // name appended below to land inside that folder.
        string licPathValid = (licPath.ToString().Trim().Length == 0) ? servicePath + "LicenseFiles\\" : licPath.ToString();
        if (!Directory.Exists(licPathValid))
        {
          richTextBoxMessage.Text = String.Format(Properties.Resources.ERRMSG0020, "<" + licPathValid + ">");
        }
        else
        {
          /*
           * ライセンスファイル格納パス取得成功したら、そこに置いてLM再起動する
           */
          Encoding enc = Encoding.GetEncoding("Shift_JIS");
          StreamWriter writer = new StreamWriter(licPathValid + Properties.Settings.Default.LicFileNameODP, false, enc);
          writer.Write(licFileData);
          writer.Close();

          // 契約期間テーブルとライセンス使用状態の再表示
          initLocTktTbl();
          refreshUseStatus();

          // 購入ID要求履歴情報の消去
          reqIDTbl.Clear();
          writeReqIDTbl();

          refreshTktInfo(true);

          // ライセンスアダプトフラグON
          pictureBoxOrdinary.Visible = false;
          pictureBoxAdaptLic.Visible = false;
          pictureBoxLicAdapted.Visible = true;
          pictureBoxLicNotAdapted.Visible = false;

          // メッセージ表示
          richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0016, "<" + licPathValid + ">");

          // restartLicManSvc may ask for confirmation and leave the service as it is on Cancel;
          // the indicator reset below is scheduled either way.
          restartLicManSvc();

          // x秒後にライセンスアダプトフラグOFF
          sleepAsyncChgImage();
        }
      }

      // Reached after the install step whether it succeeded or stopped on a missing ini file or
      // folder.
      changeCMLicMode();

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// buttonStartLMTools_Clickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonStartLMTools_Click(object sender, EventArgs e)
    {
      richTextBoxMessage.Text = string.Empty;

      // The tool is looked up beside the service executable; with no service registered the folder
      // is empty and the name resolves against the current directory.
      string servicePath = getServiceDirPath("LicManSvc");

      if (File.Exists(servicePath + "LMTools.exe"))
      {
        Process.Start(servicePath + "LMTools.exe");
      }
      else
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0015;
      }
    }

    /// <summary>
    /// buttonStartCIDGenerator_Clickイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void buttonStartCIDGenerator_Click(object sender, EventArgs e)
    {
      richTextBoxMessage.Text = string.Empty;

      string servicePath = getServiceDirPath("LicManSvc");

      if (File.Exists(servicePath + "CIDGenerator.exe"))
      {
        Process.Start(servicePath + "CIDGenerator.exe");
      }
      else
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0015;
      }
    }

    /// <summary>
    /// お知らせテーブルをクリアして再表示
    /// </summary>
    private void refreshInfo()
    {
      // Rows are cleared first, so a failed load with no saved copy leaves the notice list empty.
      dataGridViewInfo.Rows.Clear();

      // webAPIリクエスト
      XDocument infoTbl = new XDocument();
      bool errFlg = false;
      try
      {
        string authInfo = HttpUtility.UrlEncode(maskedTextBoxWebID.Text.Trim()) + ":" +
                          HttpUtility.UrlEncode(maskedTextBoxPassword.Text.Trim());
        using (HttpClient client = new HttpClient())
        {
          client.Timeout = new TimeSpan(0, 0, 10);
          client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
          client.MaxResponseContentBufferSize = Int32.MaxValue;
          string requestUri = Properties.Settings.Default.SvrBaseUri + CommonConstants.WebApi.GETINFOLIST;
          string response = client.GetStringAsync(requestUri).Result;
          if (response != null && !response.Equals(string.Empty))
          {
            infoTbl = XDocument.Parse(response);
          }
          else
          {
            errFlg = true;
          }
        }
      }
      catch (Exception)
      {
        errFlg = true;
      }

      // A failed fetch shows ERRMSG0014 and then parses the last saved infoTbl.xml, if present, so
      // notices still appear while offline.
      if (errFlg)
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0014;
      }

      if (errFlg && File.Exists(getUserConfigDirPath() + "\\infoTbl.xml"))
      {
        infoTbl = XDocument.Load(getUserConfigDirPath() + "\\infoTbl.xml");
      }

      //-------------------------------------------
      // parse XML formatted data, judge
      //-------------------------------------------
      XElement xele_reslist = infoTbl.Element("response");
      if (xele_reslist != null)
      {
        if (xele_reslist.Element("status") != null && xele_reslist.Element("status").Value.Equals("0"))
        {
          // Only info children whose category is "0", "1" or "2" become rows; other categories are
          // dropped.
          var infoElements = from ele in xele_reslist.Elements()
                             where ele.Name.ToString().Equals("info")
                               && (ele.Element("category").Value.Equals("0")
                                  || ele.Element("category").Value.Equals("1")
                                  || ele.Element("category").Value.Equals("2"))
                             select ele;
          if (infoElements.Count() > 0)
          {
            foreach (XElement currEle in infoElements)
            {
              dataGridViewInfo.Rows.Add(new object[] {currEle.Element("publishdate").Value,
                                                    currEle.Element("title").Value,
                                                    currEle.Element("id").Value,
                                                    currEle.Element("category").Value,
                                                    currEle.Element("url").Value});
            }
          }

          /*
           * インターネット経由で取得成功したらお知らせ情報最終更新日を当日にして記録
           */
          if (!errFlg)
          {
            // Only a live fetch updates the last-update date; a reload from the saved file keeps
            // the date recorded when that file was fetched.
            if (appDataTbl.ContainsKey(CommonConstants.AppDataKey.INFOLATESTUPDDATE))
            {
              appDataTbl[CommonConstants.AppDataKey.INFOLATESTUPDDATE] = DateTime.Now.ToShortDateString();
            }
            else
            {
              appDataTbl.Add(CommonConstants.AppDataKey.INFOLATESTUPDDATE, DateTime.Now.ToShortDateString());
            }
            writeAppDataTbl();
          }

          // お知らせ情報最終更新日の画面表出
          if (appDataTbl.ContainsKey(CommonConstants.AppDataKey.INFOLATESTUPDDATE) &&
              appDataTbl[CommonConstants.AppDataKey.INFOLATESTUPDDATE] != null)
          {
            labelLatestDateInfo.Text = appDataTbl[CommonConstants.AppDataKey.INFOLATESTUPDDATE];
          }

          // ソート処理追加（公開日時を降順（新しい順））
          dataGridViewInfo.Sort(dataGridViewInfo.Columns[Resources.COLNAM_INFOPUBDATE], ListSortDirection.Descending);

          // 成功した場合、ファイルに保存
          infoTbl.Save(getUserConfigDirPath() + "\\infoTbl.xml");
        }
        else
        {
          // A non-zero status shows the server message and leaves the saved file and last-update
          // date as they were.
          richTextBoxMessage.Text = xele_reslist.Element("message").Value;
        }
      }

      // Clears the current cell so no row shows as selected after the reload.
      dataGridViewInfo.CurrentCell = null;
    }

    /// <summary>
    /// ライセンス使用状況テーブル再表示
    /// </summary>
    private void refreshUseStatus()
    {
      // 期限切れの契約期間テーブルを削除
      foreach (var locTktItem in locTktTbl.ToArray())
      {
        // Iterating a ToArray snapshot lets entries be removed inside the loop; an entry whose end
        // date, compared as a string, sorts before today's short date is dropped from memory only,
        // and initLocTktTbl rebuilds it from the file.
        if (locTktItem.Value.Split('-')[1].CompareTo(DateTime.Now.ToShortDateString()) < 0)
        {
          locTktTbl.Remove(locTktItem.Key);
        }
      }

      // ソートしたテーブル作成
      List<KeyValuePair<string, string>> myList = sortByKey(locTktTbl);

      // Entries are printed sorted by key, which starts with the period, one "period<TAB>plan"
      // line each; keys "A,P1," and "B,P2," with values A and B give "A\tP1\nB\tP2".
      StringBuilder strBldr = new StringBuilder();
      foreach (KeyValuePair<string, string> kvp in myList)
      {
        if (!strBldr.ToString().Equals(string.Empty))
        {
          strBldr.Append("\n");
        }
        strBldr.Append(kvp.Value);
        strBldr.Append("\t");
        strBldr.Append(kvp.Key.Split(',')[1]);
      }
      richTextBoxUseStatus.Text = strBldr.ToString();
    }

    /// <summary>
    /// ライセンス情報テーブル再表示
    /// </summary>
    /// <param name="webAccess"></param>
    private void refreshTktInfo(bool webAccess)
    {
      // true fetches the ticket list for both license types with the entered credentials; false
      // skips the network and loads tktTbl.xml if it exists. Either way the grid is rebuilt from
      // nothing and the selection state is reset at the end.
      XDocument tktTbl = new XDocument();
      bool errFlg = false;
      if (webAccess)
      {
        try
        {
          string authInfo = HttpUtility.UrlEncode(maskedTextBoxWebID.Text.Trim()) + ":" +
                            HttpUtility.UrlEncode(maskedTextBoxPassword.Text.Trim());
          using (HttpClient client = new HttpClient())
          {
            client.Timeout = new TimeSpan(0, 0, 10);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            client.MaxResponseContentBufferSize = Int32.MaxValue;
            byte[] byteAuthInfo = Encoding.UTF8.GetBytes(authInfo);
            AuthenticationHeaderValue authHeader = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteAuthInfo));
            client.DefaultRequestHeaders.Authorization = authHeader;
            string requestUri = Properties.Settings.Default.SvrBaseUri + CommonConstants.WebApi.GETODPLIST
                                + "?licenseType=" + CommonConstants.LICENSETYPE_ODL
                                + "&licenseType=" + CommonConstants.LICENSETYPE_3DA;
            string response = client.GetStringAsync(requestUri).Result;
            if (response != null && !response.Equals(string.Empty))
            {
              tktTbl = XDocument.Parse(response);
              // The Web ID is saved whenever a live ticket list loads.
              Properties.Settings.Default.UserID = maskedTextBoxWebID.Text.Trim();
              Properties.Settings.Default.Save();
            }
            else
            {
              errFlg = true;
            }
          }
        }
        catch (Exception)
        {
          errFlg = true;
        }
      }

      // A failed web call empties the grid and returns before the history rows, the indicator, the
      // last-update date or the saved file are touched.
      if (errFlg)
      {
        dataGridViewTicketInfo.Rows.Clear();
        dataGridViewTicketInfo.RowHeadersVisible = false;
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0010;
        return;
      }
      // Offline, the list is built from the copy saved by the last web refresh.
      if (!webAccess && File.Exists(getUserConfigDirPath() + "\\tktTbl.xml") && !errFlg)
      {
        tktTbl = XDocument.Load(getUserConfigDirPath() + "\\tktTbl.xml");
      }

      dataGridViewTicketInfo.Rows.Clear();
      dataGridViewTicketInfo.RowHeadersVisible = false;

      //-------------------------------------------
      // parse XML formatted data, judge
      //-------------------------------------------
      XElement xele_reslist = tktTbl.Element("response");
      if (xele_reslist != null)
      {
        if (xele_reslist.Element("status") != null && xele_reslist.Element("status").Value.Equals("0"))
        {
          // Each tickets child of response becomes one purchase row.
          var tktElements = from ele in xele_reslist.Elements()
                            where ele.Name.ToString().Equals("tickets")
                            select ele;
          // cntRow counts the rows added so far and is used as the index of the row just added.
          int cntRow = 0;
          if (tktElements.Count() > 0)
          {
            foreach (XElement currEle in tktElements)
            {
              //-------------------------------------------
              // 購入情報一覧
              //-------------------------------------------
              if (reqIDTbl.ContainsKey(currEle.Element("purchase_id").Value))
              {
                // A purchase already in reqIDTbl gets the requested mark, and its reqIDTbl value
                // is blanked so the history pass below does not add it again; the entry itself
                // stays, which keeps the pending indicator on.
                dataGridViewTicketInfo.Rows.Add(new object[] { false,
                                                           null,
                                                           null,
                                                           "  O",
                                                           currEle.Element("plan_name").Value,
                                                           currEle.Element("rest_ticket_qty").Value,
                                                           currEle.Element("total_ticket_qty").Value,
                                                           currEle.Element("store_order_id").Value,
                                                           currEle.Element("csv_order_at").Value,
                                                           currEle.Element("purchase_id").Value,
                                                           currEle.Element("plan_name_for_license").Value,
                                                           currEle.Element("license_type").Value});
                // The color is set on the whole column, so every mark in it shows red.
                dataGridViewTicketInfo.Columns[Resources.COLNAM_REQ].DefaultCellStyle.ForeColor = Color.Red;
                dataGridViewTicketInfo[Resources.COLNAM_REQ, cntRow].ToolTipText = Resources.TOOLTIPMSG0001;

                reqIDTbl[currEle.Element("purchase_id").Value] = string.Empty; // 処理したものは削除対象にセット
              }
              else
              {
                dataGridViewTicketInfo.Rows.Add(new object[] { false,
                                                           null,
                                                           null,
                                                           null,
                                                           currEle.Element("plan_name").Value,
                                                           currEle.Element("rest_ticket_qty").Value,
                                                           currEle.Element("total_ticket_qty").Value,
                                                           currEle.Element("store_order_id").Value,
                                                           currEle.Element("csv_order_at").Value,
                                                           currEle.Element("purchase_id").Value,
                                                           currEle.Element("plan_name_for_license").Value,
                                                           currEle.Element("license_type").Value});
              }
              // Auth key and count cells start empty and read-only; CellValueChanged unlocks them
              // when the row is checked.
              dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, cntRow].Value = string.Empty;
              dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, cntRow].ReadOnly = true;
              dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, cntRow].Value = "";
              dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, cntRow].ReadOnly = true;

              cntRow++;
            }
          }

          //-------------------------------------------
          // [発行済み]及び[付与済み]で表示する購入情報一覧
          //-------------------------------------------
          foreach (KeyValuePair<string, string> kvp in reqIDTbl)
          {
            // Entries still non-empty are purchases the server did not return; each is rebuilt
            // from its eight stored fields with remaining forced to "0" and its checkbox locked so
            // it cannot be requested again. Values without exactly eight fields are skipped.
            if (kvp.Value != string.Empty)
            {
              string[] reqVals = kvp.Value.Split('\t');
              if (reqVals.Length == 8)
              {
                dataGridViewTicketInfo.Rows.Add(new object[] { false,
                                                           null,
                                                           null,
                                                           "  O",
                                                           reqVals[0],
                                                           "0",
                                                           reqVals[2],
                                                           reqVals[3],
                                                           reqVals[4],
                                                           reqVals[5],
                                                           reqVals[6],
                                                           reqVals[7]});
                dataGridViewTicketInfo.Columns[Resources.COLNAM_REQ].DefaultCellStyle.ForeColor = Color.Red;
                dataGridViewTicketInfo[Resources.COLNAM_REQ, cntRow].ToolTipText = Resources.TOOLTIPMSG0001;
                dataGridViewTicketInfo[Resources.COLNAM_SELECT, cntRow].ReadOnly = true;

                cntRow++;
              }
            }
          }

          // cntRow counts both server rows and history rows, so ERRMSG0018 appears only when a
          // live fetch produced neither.
          if (webAccess && cntRow == 0)
          {
            richTextBoxMessage.Text = Properties.Resources.ERRMSG0018;
          }

          /*
           * インターネット経由で取得成功したらライセンス情報最終更新日を当日にして記録
           */
          if (webAccess && !errFlg)
          {
            // Same rule as for notices: only a live fetch updates the ticket last-update date.
            if (appDataTbl.ContainsKey(CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE))
            {
              appDataTbl[CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE] = DateTime.Now.ToShortDateString();
            }
            else
            {
              appDataTbl.Add(CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE, DateTime.Now.ToShortDateString());
            }
            writeAppDataTbl();
          }

          // チケット情報最終更新日の画面表出
          if (appDataTbl.ContainsKey(CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE) &&
              appDataTbl[CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE] != null)
          {
            labelLatestDateTicket.Text = appDataTbl[CommonConstants.AppDataKey.TKTINFOLATESTUPDDATE];
          }

          // ソートして再表示（ソート前にソートした列をソートしておくことで直前のソートを保持）
          dataGridViewTicketInfo.Sort(tktInfoSortedColumn, tktInfoSortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);

          // 成功した場合、ファイルに保存
          tktTbl.Save(getUserConfigDirPath() + "\\tktTbl.xml");
        }
        else
        {
          // On a non-zero status the grid stays empty, the server message is shown and the saved
          // copy is kept.
          richTextBoxMessage.Text = xele_reslist.Element("message").Value;
        }
      }

      // Any reqIDTbl entry, blanked or not, switches the indicator to the pending picture; an
      // offline load also shows MSGBOX0010.
      if (reqIDTbl.Count() > 0)
      {
        // ライセンスアダプトフラグON
        pictureBoxOrdinary.Visible = false;
        pictureBoxAdaptLic.Visible = true;
        pictureBoxLicAdapted.Visible = false;
        pictureBoxLicNotAdapted.Visible = false;

        if (!webAccess)
        {
          MessageBox.Show(
            Properties.Resources.MSGBOX0010,
            "Information",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        }
      }
      else
      {
        // ライセンスアダプトフラグOFF
        pictureBoxOrdinary.Visible = true;
        pictureBoxAdaptLic.Visible = false;
        pictureBoxLicAdapted.Visible = false;
        pictureBoxLicNotAdapted.Visible = false;
      }
      // Ends with no row checked: both input columns hidden, selPlan empty and both picker texts
      // cleared, so the next check starts a fresh selection.
      dataGridViewTicketInfo.Columns[Resources.COLNAM_AUTHKEY].Visible = false;
      dataGridViewTicketInfo.Columns[Resources.COLNAM_TKTNUMINPUT].Visible = false;
      selPlan = string.Empty;
      dateTimePickerFrom.Text = string.Empty;
      dateTimePickerTo.Text = string.Empty;

      dataGridViewTicketInfo.CurrentCell = null;

      // ERRMSG0006 replaces any earlier message whenever the grid has rows.
      if (dataGridViewTicketInfo.RowCount > 0)
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0006;
      }
    }

    /// <summary>
    /// Windowsサービスのイメージパス取得
    /// </summary>
    /// <param name="serviceName"></param>
    /// <returns></returns>
    private string getServiceDirPath(string serviceName)
    {
      // ImagePath is cut back to its last backslash, so the result always ends with "\". It is
      // empty when the service or value is missing. The leading quote of a quoted ImagePath is
      // dropped.
      string dirPath = (string)Registry.GetValue(
        @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + serviceName + @"\",
        "ImagePath", string.Empty);

      // Registry.GetValue gives null when the key is absent and the empty default when only the
      // value is missing; both yield an empty string. An ImagePath of "X:\dir\svc.exe" in quotes
      // yields X:\dir\.
      if (dirPath != null)
      {
        dirPath = dirPath.Substring(0, dirPath.LastIndexOf(@"\") + 1).TrimStart('"');
      }
      else
      {
        dirPath = string.Empty;
      }

      return dirPath;
    }

    /// <summary>
    /// CMのインストールパス取得
    /// </summary>
    /// <returns></returns>
    private string getCMInstDirPath()
    {
      // INSTDIR is cut after its last backslash, so a value ending in a backslash is kept whole
      // and one without loses its final segment; an absent key or value gives an empty string.
      string dirPath = (string)Registry.GetValue(
        @"HKEY_LOCAL_MACHINE\SOFTWARE\OBMENIX Corporation\CADMEISTER\",
        "INSTDIR", string.Empty);

      if (dirPath != null)
      {
        dirPath = dirPath.Substring(0, dirPath.LastIndexOf(@"\") + 1);
      }
      else
      {
        dirPath = string.Empty;
      }

      return dirPath;
    }

    /// <summary>
    /// ユーザ設定情報用ファイルの格納パス取得
    /// </summary>
    /// <returns></returns>
    private string getUserConfigDirPath()
    {
      Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
      return config.FilePath.Substring(0, config.FilePath.LastIndexOf(@"\") + 1) + @"..\..";
    }

    /// <summary>
    /// 認証キーテーブル初期化
    /// </summary>
    private void initAuthKeyTbl()
    {
      // Clearing first means a missing file leaves the table empty; the path is set even then so
      // the first write creates the file.
      authKeyTbl.Clear();

      authKeyFilePath = getUserConfigDirPath() + "\\authTbl.xml";

      if (File.Exists(authKeyFilePath))
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = ConformanceLevel.Auto;
        XmlReader reader = XmlReader.Create(authKeyFilePath, settings);

        // ConformanceLevel.Auto lets the reader accept whatever the table's ReadXml expects at the
        // start of the file.
        authKeyTbl.ReadXml(reader);

        reader.Close();
      }
    }

    /// <summary>
    /// 認証キーテーブル書込
    /// </summary>
    private void writeAuthKeyTbl()
    {
      // Overwrites authKeyFilePath with the whole table, indented with one attribute per line; the
      // path comes from initAuthKeyTbl, which MainForm_Shown runs first.
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.NewLineOnAttributes = true;
      settings.OmitXmlDeclaration = false;
      settings.ConformanceLevel = ConformanceLevel.Auto;
      settings.CloseOutput = false;

      XmlWriter writer = XmlWriter.Create(authKeyFilePath, settings);

      authKeyTbl.WriteXml(writer);
      writer.Close();
    }

    /// <summary>
    /// 要求中の購入情報テーブル初期化
    /// </summary>
    private void initReqIDTbl()
    {
      // Same load pattern as initAuthKeyTbl, for reqTbl.xml.
      reqIDTbl.Clear();

      reqIDFilePath = getUserConfigDirPath() + "\\reqTbl.xml";

      if (File.Exists(reqIDFilePath))
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = ConformanceLevel.Auto;
        XmlReader reader = XmlReader.Create(reqIDFilePath, settings);

        reqIDTbl.ReadXml(reader);

        reader.Close();
      }
    }

    /// <summary>
    /// 要求中の購入情報テーブル書込
    /// </summary>
    private void writeReqIDTbl()
    {
      // Called after a request adds entries and after a license install or a server error clears
      // the table.
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.NewLineOnAttributes = true;
      settings.OmitXmlDeclaration = false;
      settings.ConformanceLevel = ConformanceLevel.Auto;
      settings.CloseOutput = false;

      XmlWriter writer = XmlWriter.Create(reqIDFilePath, settings);

      reqIDTbl.WriteXml(writer);
      writer.Close();
    }

    /// <summary>
    /// アプリケーション制御用テーブル初期化
    /// </summary>
    private void initAppDataTbl()
    {
      // Same load pattern as initAuthKeyTbl, for appDataTbl.xml.
      appDataTbl.Clear();

      appDataFilePath = getUserConfigDirPath() + "\\appDataTbl.xml";

      if (File.Exists(appDataFilePath))
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = ConformanceLevel.Auto;
        XmlReader reader = XmlReader.Create(appDataFilePath, settings);

        appDataTbl.ReadXml(reader);

        reader.Close();
      }
    }

    /// <summary>
    /// アプリケーション制御用テーブル書込
    /// </summary>
    private void writeAppDataTbl()
    {
      // Called whenever a live fetch records a new last-update date.
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.NewLineOnAttributes = true;
      settings.OmitXmlDeclaration = false;
      settings.ConformanceLevel = ConformanceLevel.Auto;
      settings.CloseOutput = false;

      XmlWriter writer = XmlWriter.Create(appDataFilePath, settings);
      appDataTbl.WriteXml(writer);
      writer.Close();
    }

    /// <summary>
    /// ライセンス契約期間テーブル初期化（ライセンスファイルの情報に基づき、現在有効な契約期間）
    /// </summary>
    private void initLocTktTbl()
    {
      // Rebuilds the period table from the installed license file named by LicFileNameODP in the
      // ini's LicensePath; a missing file leaves the table empty without a message.
      locTktTbl.Clear();

      string servicePath = getServiceDirPath("LicManSvc");
      string licsvcCfgFile = servicePath + "LicManCfg.ini";

      StringBuilder licPath = new StringBuilder(1024);
      GetPrivateProfileString("ODP", "LicensePath", servicePath + "\\LicenseFiles\\", licPath, Convert.ToUInt32(licPath.Capacity), licsvcCfgFile);

      string licPathValid = (licPath.ToString().Trim().Length == 0) ? servicePath + "\\LicenseFiles\\" : licPath.ToString();
      if (File.Exists(licPathValid + Properties.Settings.Default.LicFileNameODP))
      {
        Encoding enc = Encoding.GetEncoding("Shift_JIS");
        StreamReader reader = new StreamReader(licPathValid + Properties.Settings.Default.LicFileNameODP, enc, false);
        string buffer;

        // READMEよりフォーマットチェック
        for (int j = 0; j < 5; j++)
        {
          buffer = reader.ReadLine();
          if (reader.EndOfStream == true)
          {
            reader.Close();

            richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;

            // ライセンス取り込み失敗表示
            pictureBoxOrdinary.Visible = false;
            pictureBoxAdaptLic.Visible = false;
            pictureBoxLicAdapted.Visible = false;
            pictureBoxLicNotAdapted.Visible = true;
            // x秒後にライセンスアダプトフラグOFF
            sleepAsyncChgImage();

            return;
          }

          // Takes the text after the last space; a line with no space gives LastIndexOf -1, so the
          // whole line is compared.
          if (j == 1 && !buffer.Substring((buffer.LastIndexOf(' ')) + 1).Equals(System.Environment.MachineName))
          {
            reader.Close();

            richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;

            // ライセンス取り込み失敗表示
            pictureBoxOrdinary.Visible = false;
            pictureBoxAdaptLic.Visible = false;
            pictureBoxLicAdapted.Visible = false;
            pictureBoxLicNotAdapted.Visible = true;
            // x秒後にライセンスアダプトフラグOFF
            sleepAsyncChgImage();

            return;
          }
          else if (j == 3)
          {
            string[] bufArr = buffer.Split(' ');
            if (bufArr.Length != 4 || !bufArr[1].Equals("ODP"))
            {
              reader.Close();

              richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;

              // ライセンス取り込み失敗表示
              pictureBoxOrdinary.Visible = false;
              pictureBoxAdaptLic.Visible = false;
              pictureBoxLicAdapted.Visible = false;
              pictureBoxLicNotAdapted.Visible = true;
              // x秒後にライセンスアダプトフラグOFF
              sleepAsyncChgImage();

              return;
            }
          }
        }

        // テーブルデータ作成
        while (!reader.EndOfStream)
        {
          buffer = reader.ReadLine();
          // The table rows end at the first line that starts with "*", or at an empty line, which
          // has no second field.
          if (!buffer.StartsWith("*", StringComparison.Ordinal))
          {
            // A row reads "plan,period ...": the plan is before the first comma and the period is
            // the second space-separated word after it, so "P, A-B" splits into "P" and " A-B",
            // then into "" and "A-B", giving plan P and period A-B.
            string[] bufArr1 = buffer.Split(',');
            if (bufArr1.Length <= 1)
            {
              break;
            }
            string[] bufArr2 = bufArr1[1].Split(' ');
            if (bufArr2.Length <= 1)
            {
              break;
            }
            // cmpType stays empty, so every key ends with a comma; a repeated period and plan
            // overwrites its entry rather than adding a second.
            string cmpType = string.Empty;
            string key = bufArr2[1] + "," + bufArr1[0] + "," + cmpType;
            if (locTktTbl.ContainsKey(key))
            {
              locTktTbl[key] = bufArr2[1];
            }
            else
            {
              locTktTbl.Add(key, bufArr2[1]);
            }
          }
          else
          {
            break;
          }
        }

        reader.Close();
      }
    }

    /// <summary>
    /// ライセンス情報（ライセンス管理ツール）のドメイン更新＋サービス再起動
    /// </summary>
    private void restartLicManSvc()
    {
      // Reads the service Domain into a 30-character buffer, then acts on state: running with
      // Domain ODP asks MSGBOX0004 and restarts; running otherwise asks MSGBOX0005, sets Domain
      // and restarts; stopped asks MSGBOX0006, sets Domain and starts; paused resumes, stops, sets
      // Domain and starts without asking. Cancel shows ERRMSG0017 and returns before the tool
      // restart below.
      string servicePath = getServiceDirPath("LicManSvc");
      string licsvcCfgFile = servicePath + "LicManCfg.ini";

      StringBuilder sbResult = new StringBuilder(30);
      GetPrivateProfileString("LICENSE", "Domain", "", sbResult, Convert.ToUInt32(sbResult.Capacity), licsvcCfgFile);

      /*
       * 変わるはずなのでサービス再起動する
       */
      using (ServiceController svc = new ServiceController("LicManSvc"))
      {
        // Refresh reads the current status; states such as start or stop pending match no branch
        // and leave the service as it is.
        svc.Refresh();
        if (svc.Status == ServiceControllerStatus.Running)
        {
          if (sbResult.ToString().Equals("ODP"))
          {
            if (MessageBox.Show(Properties.Resources.MSGBOX0004,
              "Confirm", MessageBoxButtons.OKCancel,
              MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
            {
              richTextBoxMessage.Text = Properties.Resources.ERRMSG0017;

              return;
            }
          }
          else
          {
            if (MessageBox.Show(Properties.Resources.MSGBOX0005,
              "Confirm", MessageBoxButtons.OKCancel,
              MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
            {
              richTextBoxMessage.Text = Properties.Resources.ERRMSG0017;

              return;
            }

            WritePrivateProfileString("LICENSE", "Domain", "ODP", licsvcCfgFile);
          }

          svc.Stop();
          // Stop does not wait, and Start on a service still stopping throws.
          svc.WaitForStatus(ServiceControllerStatus.Stopped);
          svc.Start();
        }
        else if (svc.Status == ServiceControllerStatus.Stopped)
        {
          if (MessageBox.Show(Properties.Resources.MSGBOX0006,
            "Confirm", MessageBoxButtons.OKCancel,
            MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
          {
            richTextBoxMessage.Text = Properties.Resources.ERRMSG0017;

            return;
          }

          WritePrivateProfileString("LICENSE", "Domain", "ODP", licsvcCfgFile);

          // Start returns without waiting for Running.
          svc.Start();
        }
        else if (svc.Status == ServiceControllerStatus.Paused)
        {
          // A paused service is resumed and waited to Running, then stopped and waited to Stopped,
          // so the Domain write happens while it is stopped.
          svc.Continue();
          svc.WaitForStatus(ServiceControllerStatus.Running);

          svc.Stop();
          svc.WaitForStatus(ServiceControllerStatus.Stopped);

          WritePrivateProfileString("LICENSE", "Domain", "ODP", licsvcCfgFile);
          svc.Start();
        }
      }

      // Each running LMTools process is asked to close its main window and given up to five
      // seconds; one that exited is relaunched minimized if the executable is present, one that
      // did not is left running.
      foreach (Process p in Process.GetProcessesByName("LMTools"))
      {
        p.CloseMainWindow();
        p.WaitForExit(5000);
        if (p.HasExited && File.Exists(servicePath + "LMTools.exe"))
        {
          ProcessStartInfo lmToolsStartInfo = new ProcessStartInfo();
          lmToolsStartInfo.FileName = servicePath + "LMTools.exe";
          lmToolsStartInfo.WindowStyle = ProcessWindowStyle.Minimized;

          Process.Start(lmToolsStartInfo);
        }
      }
    }

    /// <summary>
    /// CM起動の為のライセンスモード変更バッチ実行
    /// </summary>
    private void changeCMLicMode()
    {
      // CMのインストール先のパス取得
      string cmInstDirPath = getCMInstDirPath();

      // CMライセンス取得ライブラリのパスを確認
      if (!cmInstDirPath.Equals(string.Empty) && !File.Exists(cmInstDirPath + "\\CRESTAM\\LDM\\LicMan.dll"))
      {
        // Acts only when the install directory is known and the library below it is missing;
        // Cancel shows MSGBOX0014 and changes nothing, while OK runs the batch file if present.
        if (MessageBox.Show(Properties.Resources.MSGBOX0013,
          "Confirm", MessageBoxButtons.OKCancel,
          MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
        {
          MessageBox.Show(
            Properties.Resources.MSGBOX0014,
            "Information",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information,
            MessageBoxDefaultButton.Button1);

          return;
        }

        // The batch runs hidden with its own folder as working directory; Process.Start returns
        // without waiting for it.
        string batDirPath = cmInstDirPath + "\\CMTOOL\\LicenseTool\\ChangeLicenseMode\\";
        string batFilePath = batDirPath + "ChangeToLicMan.bat";

        if (File.Exists(batFilePath))
        {
          ProcessStartInfo processStartInfo = new ProcessStartInfo()
          {
            WindowStyle = ProcessWindowStyle.Hidden,
            WorkingDirectory = batDirPath,
            FileName = batFilePath
          };
          Process.Start(processStartInfo);
        }
      }
    }

    /// <summary>
    /// 契約期間（終了）再計算
    /// </summary>
    private void recalPeriodTo()
    {
      string licTypeVal = string.Empty;

      // Sums the counts of all checked rows into tktNum and takes the type of the last checked
      // row. For LICENSETYPE_ODL the end is start plus n-1 days; for LICENSETYPE_3DA it is start
      // plus n years less one day; n below 1 leaves end equal to start. With n=3 from day D, ODL
      // ends on D+2 and 3DA the day before D plus three years.
      tktNum = 0;
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
        {
          tktNum += Int32.Parse((string)dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, i].Value);
          licTypeVal = (string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, i].Value;
        }
      }

      DateTime fromD = dateTimePickerFrom.Value;
      DateTime toD = fromD;

      if (tktNum >= 1)
      {
        if (licTypeVal == CommonConstants.LICENSETYPE_ODL)
        {
          toD = fromD.AddDays(tktNum - 1);
        }
        else if (licTypeVal == CommonConstants.LICENSETYPE_3DA)
        {
          toD = fromD.AddYears(tktNum);
          toD = toD.AddDays(-1);
        }
      }

      // Only the start picker has a ValueChanged handler, so setting the end here triggers nothing
      // further.
      dateTimePickerTo.Value = toD;
    }

    /// <summary>
    /// dataGridViewTicketInfo_CellValueChangedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // Column 0 is the checkbox. Checking a row whose license plan name differs from selPlan sets
      // the row error and returns without unlocking its inputs or recomputing the end date.
      if (e.ColumnIndex == 0)
      {
        if ((bool)dataGridViewTicketInfo[e.ColumnIndex, e.RowIndex].Value)
        {
          if (selPlan != string.Empty)
          {
            if ((string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, e.RowIndex].Value != selPlan)
            {
              dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = Properties.Resources.ERRMSG0001;
              richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
              return;
            }
          }

          // A valid check clears the row error, shows row headers for the error icon, reveals both
          // input columns, unlocks this row's cells and defaults its count to "1".
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
          richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;

          dataGridViewTicketInfo.RowHeadersVisible = true;
          dataGridViewTicketInfo.RowHeadersWidth = 36;

          dataGridViewTicketInfo.Columns[Resources.COLNAM_AUTHKEY].Visible = true;
          dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].ReadOnly = false;
          dataGridViewTicketInfo.Columns[Resources.COLNAM_TKTNUMINPUT].Visible = true;
          dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].Value = "1";
          dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].ReadOnly = false;

          // 認証キー値あり
          if (authKeyTbl.ContainsKey((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, e.RowIndex].Value))
          {
            // A key saved for this order number wins; otherwise the key is copied from another
            // checked row with the same order number, the last such row winning.
            dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value = authKeyTbl[(string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, e.RowIndex].Value];
          }
          else
          {
            // 認証キー値なし
            // 他に同じ認証キーがあれば値を引き継ぐ
            for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
            {
              if (((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value) &&
                    ((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, e.RowIndex].Value == (string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value) &&
                    (e.RowIndex != i))
              {
                dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value = dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value;
              }
            }
          }
          // An empty key tints the cell and prompts for it; RowValidating refuses to leave the row
          // until it is filled.
          if (dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value == null ||
              ((string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value).Trim() == string.Empty)
          {
            dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.FromArgb(224, 235, 175);
            richTextBoxMessage.Text = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.COLNAM_AUTHKEY);
          }
          else
          {
            dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.White;
          }

          // The first checked row fixes selPlan and hides every row whose license type or license
          // plan name differs, so further checks can only land on the same plan.
          if (selPlan == string.Empty)
          {
            selPlan = (string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, e.RowIndex].Value;

            for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
            {
              if ((string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, e.RowIndex].Value != (string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, i].Value)
              {
                dataGridViewTicketInfo.Rows[i].Visible = false;
              }
              else if ((string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, e.RowIndex].Value != (string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, i].Value)
              {
                dataGridViewTicketInfo.Rows[i].Visible = false;
              }
            }
          }
        }
        else
        {
          // Unchecking clears and locks this row's inputs; the loop below looks for any other row
          // still checked.
          dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value = "";
          dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].ReadOnly = true;
          dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].Value = "";
          dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].ReadOnly = true;
          dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.White;
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
          richTextBoxMessage.Text = string.Empty;

          int i;
          for (i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
          {
            if (i != e.RowIndex)
            {
              if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
              {
                break;
              }
            }
          }
          // i equal to Rows.Count means none is: all rows show again, the input columns and row
          // headers hide and selPlan empties.
          if (i == dataGridViewTicketInfo.Rows.Count)
          {
            for (int j = 0; j < dataGridViewTicketInfo.Rows.Count; j++)
            {
              dataGridViewTicketInfo.Rows[j].Visible = true;
            }
            dataGridViewTicketInfo.Columns[Resources.COLNAM_AUTHKEY].Visible = false;
            dataGridViewTicketInfo.Columns[Resources.COLNAM_TKTNUMINPUT].Visible = false;
            dataGridViewTicketInfo.RowHeadersVisible = false;
            selPlan = string.Empty;
          }
        }
        // Recomputes tktNum and the end date after each valid check or uncheck; the plan-mismatch
        // return above skips this.
        recalPeriodTo();
      }
      else if (e.ColumnIndex == 1)
      {
        // 同じ注文番号（認証キーの引継ぎ）
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, e.RowIndex].Value)
        {
          // A key edited on a checked row is copied, when non-empty, to every checked row with the
          // same order number.
          for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
          {
            if (((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value) &&
                  ((string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, e.RowIndex].Value == (string)dataGridViewTicketInfo[Resources.COLNAM_CONTRACTNO, i].Value) &&
                  dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value != null && 
                  ((string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value).Trim() != string.Empty)
            {
              dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, i].Value = dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value;
            }
          }
        }
      }
    }

    /// <summary>
    /// dataGridViewTicketInfo_CurrentCellDirtyStateChangedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param> 
    private void dataGridViewTicketInfo_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      /*
       * Call CommitEdit when the edited cell is the checkbox cell
       *   and dataGridView has been edited(Need to update selection contents immediately).
       * CommitEdit is called at [CurrentCellDirtyStateChanged] event.
       */
      if (dataGridViewTicketInfo.CurrentCellAddress.X == 0 && dataGridViewTicketInfo.IsCurrentCellDirty)
      {
        dataGridViewTicketInfo.CommitEdit(DataGridViewDataErrorContexts.Commit);
      }
    }

    /// <summary>
    /// dataGridViewTicketInfo_EditingControlShowingイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
    }

    /// <summary>
    /// dataGridViewTicketInfo_CellValidatingイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // While the refresh button has focus validation is skipped, so clicking it is not blocked by
      // an invalid row; its handler then unchecks every row.
      if (buttonRefreshTicketInfo.Focused)
      {
        e.Cancel = false;
        return;
      }

      if (e.ColumnIndex == 0)
      {
        // Same plan check as in CellValueChanged, but cancelling keeps focus in the cell.
        if ((bool)dataGridViewTicketInfo[e.ColumnIndex, e.RowIndex].Value)
        {
          if (selPlan != string.Empty)
          {
            if ((string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, e.RowIndex].Value != selPlan)
            {
              dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = Properties.Resources.ERRMSG0001;
              richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
              e.Cancel = true;
              return;
            }
          }
        }
        else
        {
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
          richTextBoxMessage.Text = string.Empty;
        }
      }
    }

    /// <summary>
    /// dataGridViewTicketInfo_CellValidatedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_CellValidated(object sender, DataGridViewCellEventArgs e)
    {
      // Column 2 is the requested count; when an editing control with text exists, the end date is
      // recomputed from the new count.
      if (e.ColumnIndex == 2 && dataGridViewTicketInfo.EditingControl != null && dataGridViewTicketInfo.EditingControl.Text != string.Empty)
      {
        recalPeriodTo();
      }
    }

    /// <summary>
    /// dataGridViewTicketInfo_CellPaintingイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
    }

    /// <summary>
    /// MainFormFormClosingイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      e.Cancel = false;
    }

    /// <summary>
    /// dateTimePickerFrom_ValueChangedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dateTimePickerFrom_ValueChanged(object sender, EventArgs e)
    {
      // Clamps the start so it is not earlier than the current time.
      DateTime l_curDateTimeVal = DateTime.Now;
      if (dateTimePickerFrom.Value < l_curDateTimeVal)
      {
        dateTimePickerFrom.Value = l_curDateTimeVal;
      }

      // 契約期間（終了）を更新
      DateTime fromD = dateTimePickerFrom.Value;
      DateTime toD = fromD;

      // Unlike recalPeriodTo, this reuses the stored tktNum and the first checked row's type and
      // only recomputes the end date, by the same rule: n-1 days for LICENSETYPE_ODL, n years less
      // one day for LICENSETYPE_3DA.
      string licTypeVal = string.Empty;
      for (int i = 0; i < dataGridViewTicketInfo.Rows.Count; i++)
      {
        if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, i].Value)
        {
          licTypeVal = (string)dataGridViewTicketInfo[Resources.COLNAM_LICENSETYPE, i].Value;
          break;
        }
      }
      if (tktNum >= 1)
      {
        if (licTypeVal == CommonConstants.LICENSETYPE_ODL)
        {
          toD = fromD.AddDays(tktNum - 1);
        }
        else if (licTypeVal == CommonConstants.LICENSETYPE_3DA)
        {
          toD = fromD.AddYears(tktNum);
          toD = toD.AddDays(-1);
        }
      }
      dateTimePickerTo.Value = toD;
    }

    /// <summary>
    /// dataGridViewTicketInfo_RowValidatingイベント
    /// <para>選択行の認証キー及び利用ライセンス数の入力チェック</para>
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
    {
      if (buttonRefreshTicketInfo.Focused)
      {
        e.Cancel = false;
        return;
      }

      // For a checked row the checks run in order: same plan, non-empty key, key of ASCII letters
      // and digits only, count a positive integer without a leading zero, count not above the
      // remaining count. The first failure sets the row error, moves the current cell to the
      // offending cell and cancels leaving the row.
      if ((bool)dataGridViewTicketInfo[Resources.COLNAM_SELECT, e.RowIndex].Value)
      {
        if (selPlan != string.Empty)
        {
          if ((string)dataGridViewTicketInfo[Resources.COLNAM_PLAN, e.RowIndex].Value != selPlan)
          {
            dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = Properties.Resources.ERRMSG0001;
            richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
            e.Cancel = true;
            return;
          }
        }
        if (dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value == null ||
            ((string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value).Trim() == string.Empty)
        {
          try
          {
            // The current cell moves to the count cell and back to the key cell; any exception
            // from moving it during validation is ignored.
            dataGridViewTicketInfo.CurrentCell = dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex];
            dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.FromArgb(224, 235, 175);
            dataGridViewTicketInfo.CurrentCell = dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex];
          }
          catch (Exception) { }
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Format(Properties.Resources.ERRMSG0002, Properties.Resources.COLNAM_AUTHKEY);
          richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
          e.Cancel = true;
          return;
        }
        if (!Regex.IsMatch(((string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value).Trim(), "^[a-zA-Z0-9]+$"))
        {
          try
          {
            dataGridViewTicketInfo.CurrentCell = dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex];
          }
          catch (Exception) { }
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = Properties.Resources.ERRMSG0003;
          richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
          e.Cancel = true;
          return;
        }

        // The trimmed key is written back, so the key later saved and sent has no surrounding
        // spaces.
        dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value = ((string)dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Value).Trim();
        dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
        richTextBoxMessage.Text = string.Empty;
        dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.White;

        // "3" passes; "03" and "0" fail with ERRMSG0004; "5" against a remaining "4" fails the
        // next check with ERRMSG0005.
        if (!Regex.IsMatch(((string)dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].Value).Trim(), @"^[1-9][0-9]*$"))
        {
          try
          {
            dataGridViewTicketInfo.CurrentCell = dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex];
          }
          catch (Exception) { }
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = Properties.Resources.ERRMSG0004;
          richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
          e.Cancel = true;
          return;
        }

        if (Int32.Parse(((string)dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex].Value).Trim()) > Int32.Parse((string)dataGridViewTicketInfo[Resources.COLNAM_TKTAVAINUM, e.RowIndex].Value))
        {
          try
          {
            dataGridViewTicketInfo.CurrentCell = dataGridViewTicketInfo[Resources.COLNAM_TKTNUMINPUT, e.RowIndex];
          }
          catch (Exception) { }
          dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Format(Properties.Resources.ERRMSG0005, (string)dataGridViewTicketInfo[Resources.COLNAM_TKTAVAINUM, e.RowIndex].Value);
          richTextBoxMessage.Text = dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText;
          e.Cancel = true;
          return;
        }

        dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
        richTextBoxMessage.Text = string.Empty;
      }
      else
      {
        dataGridViewTicketInfo.Rows[e.RowIndex].ErrorText = string.Empty;
        richTextBoxMessage.Text = string.Empty;
        dataGridViewTicketInfo[Resources.COLNAM_AUTHKEY, e.RowIndex].Style.BackColor = Color.White;
      }
    }

    /// <summary>
    /// 日付比較ソート
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
    {
      //
      // ソート方法を、行ごとに明示指定する
      //
      // 第一ソートキー：上段下段ともライセンス種別
      e.SortResult = String.Compare(dataGridViewTicketInfo.Rows[e.RowIndex1].Cells[Resources.COLNAM_LICENSETYPE].Value.ToString(),
        dataGridViewTicketInfo.Rows[e.RowIndex2].Cells[Resources.COLNAM_LICENSETYPE].Value.ToString());
      // License type is compared first for every sorted column, so rows of one type stay together.
      // With equal types, order number and order date compare as strings with plan as tie-break,
      // the two count columns compare as integers, and any other column keeps the grid's default
      // comparison because Handled stays false.
      if (e.SortResult != 0)
      {
        e.Handled = true;
        return;
      }

      if (e.Column.Name == Resources.COLNAM_CONTRACTNO)
      {
        // 第二ソートキー：注文番号
        e.SortResult = String.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
        if (e.SortResult == 0 && e.Column.Name != Resources.COLNAM_CONTRACTPLAN)
        {
          // 第三ソートキー：上記以外しかもリストの表示順に制約のある項目は、プラン名
          e.SortResult = String.Compare(dataGridViewTicketInfo.Rows[e.RowIndex1].Cells[Resources.COLNAM_CONTRACTPLAN].Value.ToString(),
            dataGridViewTicketInfo.Rows[e.RowIndex2].Cells[Resources.COLNAM_CONTRACTPLAN].Value.ToString());
        }
        e.Handled = true;
      }
      else if (e.Column.Name == Resources.COLNAM_CONTRACTDATE)
      {
        // 第二ソートキー：注文日
        e.SortResult = String.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
        if (e.SortResult == 0 && e.Column.Name != Resources.COLNAM_CONTRACTPLAN)
        {
          // 第三ソートキー：上記以外しかもリストの表示順に制約のある項目は、プラン名
          e.SortResult = String.Compare(dataGridViewTicketInfo.Rows[e.RowIndex1].Cells[Resources.COLNAM_CONTRACTPLAN].Value.ToString(),
            dataGridViewTicketInfo.Rows[e.RowIndex2].Cells[Resources.COLNAM_CONTRACTPLAN].Value.ToString());
        }
        e.Handled = true;
      }
      else if (e.Column.Name == Resources.COLNAM_TKTAVAINUM || e.Column.Name == Resources.COLNAM_TKTTOTALNUM)
      {
        // 第二ソートキー：未払出数・発行数（数値比較）
        e.SortResult = Int32.Parse(e.CellValue1.ToString()) - Int32.Parse(e.CellValue2.ToString());
        e.Handled = true;
      }
    }

    /// <summary>
    /// MainForm上にファイルをドラッグした時の処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_DragEnter(object sender, DragEventArgs e)
    {
      if (wf != null && !wf.IsDisposed)
      {
        // WebForm表示中は無反応
        return;
      }
      // Only file drops get the Copy effect; anything else shows as not droppable. While the web
      // form is open the effect is left unchanged.
      if (e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        e.Effect = DragDropEffects.Copy;
      }
      else
      {
        e.Effect = DragDropEffects.None;
      }
    }

    /// <summary>
    /// ライセンスファイルを投げ込んだ時のイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_DragDrop(object sender, DragEventArgs e)
    {
      if (wf != null && !wf.IsDisposed)
      {
        // WebForm表示中は無反応
        return;
      }

      // ごみ情報をクリア
      richTextBoxMessage.Text = string.Empty;

      // Only a single file is accepted; more than one, or a folder, shows an error.
      string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
      if (files.Length > 1 || Directory.Exists(files[0]))
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0009;
        e.Effect = DragDropEffects.None;
        return;
      }

      Encoding enc = Encoding.GetEncoding("Shift_JIS");

      // 投げ込まれたファイルのフォーマットチェック
      if (File.Exists(files[0]))
      {
        // The dropped file gets the same five-line header check as initLocTktTbl; a failure stops
        // here before anything is copied.
        StreamReader reader = new StreamReader(files[0], enc, false);
        string buffer;

        // READMEよりフォーマットチェック
        for (int j = 0; j < 5; j++)
        {
          buffer = reader.ReadLine();
          if (reader.EndOfStream == true)
          {
            // ライセンス取り込み失敗表示
            reader.Close();
            richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;
            pictureBoxOrdinary.Visible = false;
            pictureBoxAdaptLic.Visible = false;
            pictureBoxLicAdapted.Visible = false;
            pictureBoxLicNotAdapted.Visible = true;
            // x秒後にライセンスアダプトフラグOFF
            sleepAsyncChgImage();
            return;
          }

          if (j == 1 && !buffer.Substring((buffer.LastIndexOf(' ')) + 1).Equals(System.Environment.MachineName))
          {
            // ライセンス取り込み失敗表示
            reader.Close();
            richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;
            pictureBoxOrdinary.Visible = false;
            pictureBoxAdaptLic.Visible = false;
            pictureBoxLicAdapted.Visible = false;
            pictureBoxLicNotAdapted.Visible = true;
            // x秒後にライセンスアダプトフラグOFF
            sleepAsyncChgImage();
            return;
          }
          else if (j == 3)
          {
            string[] bufArr = buffer.Split(' ');
            if (bufArr.Length != 4 || !bufArr[1].Equals("ODP"))
            {
              // ライセンス取り込み失敗表示
              reader.Close();
              richTextBoxMessage.Text = Properties.Resources.ERRMSG0008;
              pictureBoxOrdinary.Visible = false;
              pictureBoxAdaptLic.Visible = false;
              pictureBoxLicAdapted.Visible = false;
              pictureBoxLicNotAdapted.Visible = true;
              // x秒後にライセンスアダプトフラグOFF
              sleepAsyncChgImage();
              return;
            }
          }
        }
        reader.Close();
      }

      string servicePath = getServiceDirPath("LicManSvc");
      string licsvcCfgFile = servicePath + "LicManCfg.ini";

      if (!File.Exists(licsvcCfgFile))
      {
        richTextBoxMessage.Text = Properties.Resources.ERRMSG0013;
      }
      else
      {
        StringBuilder licPath = new StringBuilder(1024);
        GetPrivateProfileString("ODP", "LicensePath", servicePath + "LicenseFiles\\", licPath, Convert.ToUInt32(licPath.Capacity), licsvcCfgFile);

        // Same folder lookup and blank-value fallback as the download path.
        string licPathValid = (licPath.ToString().Trim().Length == 0) ? servicePath + "LicenseFiles\\" : licPath.ToString();
        if (!Directory.Exists(licPathValid))
        {
          richTextBoxMessage.Text = String.Format(Properties.Resources.ERRMSG0020, "<" + licPathValid + ">");
        }
        else
        {
          /*
           * ライセンスファイル格納パス取得成功したら、そこに置いてLM再起動する
           */
          if (!files[0].Equals(licPathValid + Properties.Settings.Default.LicFileNameODP))
          {
            // Copies over any existing license file; a file dropped from that exact target path is
            // not copied onto itself.
            File.Copy(files[0], licPathValid + Properties.Settings.Default.LicFileNameODP, true);
          }

          // 契約期間テーブルとライセンス使用状態の再表示
          initLocTktTbl();
          refreshUseStatus();

          // 購入ID要求履歴情報の消去
          reqIDTbl.Clear();
          writeReqIDTbl();

          // Offline reload from the saved copy: with the history just cleared, this shows no
          // pending mark.
          refreshTktInfo(false);

          // ライセンスアダプトフラグON
          pictureBoxOrdinary.Visible = false;
          pictureBoxAdaptLic.Visible = false;
          pictureBoxLicAdapted.Visible = true;
          pictureBoxLicNotAdapted.Visible = false;

          restartLicManSvc();

          // x秒後にライセンスアダプトフラグOFF
          sleepAsyncChgImage();
        }
      }

      // Reached whether the install succeeded or stopped on a missing ini file or folder, as in
      // the download path.
      changeCMLicMode();

    }

    private void dataGridViewInfo_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      // Column 1 is the title link; the hidden URL of that row opens only when it parses as an
      // absolute http or https URI.
      if (e.ColumnIndex == 1)
      {
        Uri infoUri;
        if (Uri.TryCreate(dataGridViewInfo[Resources.COLNAM_INFOURL, e.RowIndex].Value.ToString(), UriKind.Absolute, out infoUri) &&
            (infoUri.Scheme == Uri.UriSchemeHttp || infoUri.Scheme == Uri.UriSchemeHttps))
        {
          Process.Start(infoUri.AbsoluteUri);
        }
      }
    }

    private void dataGridViewInfo_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
    {
      // Publish dates compare as strings, so their format must sort lexically; refreshInfo sorts
      // this column descending. Equal dates fall back to the hidden id, also a string compare, so
      // "10" sorts before "9".
      if (e.Column.Name == Resources.COLNAM_INFOPUBDATE)
      {
        // 第一ソートキー：公開日時
        e.SortResult = String.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
        if (e.SortResult == 0 && e.Column.Name != Resources.COLNAM_INFOID)
        {
          // 第二ソートキー：上記以外で表示順に制約のある項目はＩＤ
          e.SortResult = String.Compare(dataGridViewInfo.Rows[e.RowIndex1].Cells[Resources.COLNAM_INFOID].Value.ToString(),
                                      dataGridViewInfo.Rows[e.RowIndex2].Cells[Resources.COLNAM_INFOID].Value.ToString());
        }
        e.Handled = true;
      }
    }

    private void dateTimePickerFrom_Enter(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Ｋｅｙ値でソート
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dict"></param>
    /// <returns></returns>
    private static List<KeyValuePair<TKey, TValue>> sortByKey<TKey, TValue>(IDictionary<TKey, TValue> dict)
        where TKey : IComparable<TKey>
    {
      // Copies the pairs into a new list and sorts it by key ascending; the dictionary itself is
      // left unchanged.
      var myList = new List<KeyValuePair<TKey, TValue>>(dict);
      myList.Sort((kvp1, kvp2) => kvp1.Key.CompareTo(kvp2.Key));
      return myList;
    }

    private delegate void RefreshInfoAsyncDelegate();

    private delegate void RefreshTktInfoAsyncDelegate(bool webAccess);

    /// <summary>
    /// ライセンスアダプトフラグを一定時間後に反転
    /// </summary>
    private async void sleepAsyncChgImage()
    {
      // Being async void, callers continue at once. After ImageChangeInterval seconds, or 5 when
      // the setting is missing or non-numeric, it resets the indicator to ordinary; the await
      // resumes on the UI thread because it starts from a UI event. Overlapping calls each reset
      // when their own delay ends.
      int intSettingVal;
      if (Properties.Settings.Default.ImageChangeInterval != null &&
          Int32.TryParse(Properties.Settings.Default.ImageChangeInterval, out intSettingVal))
      {
        await System.Threading.Tasks.Task.Delay(intSettingVal * 1000);
      }
      else
      {
        await System.Threading.Tasks.Task.Delay(5000);
      }

      // ライセンスアダプトフラグをもとに戻す
      pictureBoxOrdinary.Visible = true;
      pictureBoxAdaptLic.Visible = false;
      pictureBoxLicAdapted.Visible = false;
      pictureBoxLicNotAdapted.Visible = false;
    }

    /// <summary>
    /// バージョン情報メッセージボックス
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ToolStripMenuItemVersion_Click(object sender, EventArgs e)
    {
      MessageBox.Show(
        Properties.Resources.MSGBOX0011,
        "COLiSTools",
        MessageBoxButtons.OK,
        MessageBoxIcon.Information);
    }

    /// <summary>
    /// richTextBoxMessage_TextChangedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void richTextBoxMessage_TextChanged(object sender, EventArgs e)
    {
      // Mirrors the message text into a tooltip so a long message can be read in full on hover.
      toolTipCOLiS.SetToolTip(this.richTextBoxMessage, this.richTextBoxMessage.Text);
    }

    /// <summary>
    /// dataGridViewTicketInfo_Sortedイベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTicketInfo_Sorted(object sender, EventArgs e)
    {
      // チケット情報テーブルのソート状態を保持
      tktInfoSortedColumn = dataGridViewTicketInfo.SortedColumn;
      // Records the user's sort; refreshTktInfo reapplies it, and its own Sort call raises this
      // event again with the same values.
      tktInfoSortOrder = dataGridViewTicketInfo.SortOrder;
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private IContainer components = null;
    private TabControl tabControlMain;
    private TabPage tabPage1;
    private TabPage tabPage3;
    private LinkLabel linkLabelToLIS;
    private Label labelTktMngInfo;
    private Label labelTitle;
    private RichTextBox richTextBoxMessage;
    private GroupBox groupBoxInfo;
    private ListBox listBoxInfo;
    private Label labelLatestDateInfo;
    private Label labelLatestDateInfoTitle;
    private Button buttonUpdateBatch;
    private Button buttonGetInfo;
    private GroupBox groupBoxUseStatus;
    private RichTextBox richTextBoxUseStatus;
    private GroupBox groupBoxTktInfo;
    private DataGridView dataGridViewTicketInfo;
    private MaskedTextBox maskedTextBoxPassword;
    private Label labelPassword;
    private MaskedTextBox maskedTextBoxWebID;
    private Label labelWebID;
    private Label labelUserInfo;
    private Button buttonTicketRequest;
    private Button buttonRefreshTicketInfo;
    private Label labelLatestDateTicket;
    private Label labelLatestTktInfoTitle;
    private Button buttonRequestHistory;
    /// <summary>
    /// The end picker has no handler; recalPeriodTo and dateTimePickerFrom_ValueChanged set it, and
    /// its text is sent as end_at in the request.
    /// </summary>
    private DateTimePicker dateTimePickerTo;
    private DateTimePicker dateTimePickerFrom;
    private Label labelTo;
    private Label labelFrom;
    private Label labelTktValidPriod;
    private Panel panel1;
    private Panel panel2;
    private Button buttonStartLMTools;
    private Button buttonStartCIDGenerator;
    private Button buttonTicketDownload;
    private DataGridView dataGridViewInfo;
    /// <summary>
    /// The four indicator pictures; each code path that changes them leaves one visible.
    /// </summary>
    private PictureBox pictureBoxAdaptLic;
    private PictureBox pictureBoxLicAdapted;
    private PictureBox pictureBoxLicNotAdapted;
    private PictureBox pictureBoxOrdinary;
    private PictureBox pictureBoxLogo;
    private Label labelCopyRight;
    private MenuStrip menuStripCOLiS;
    private ToolStripMenuItem toolStripMenuItemHelp;
    private ToolStripMenuItem toolStripMenuItemVersion;
    private Label labelCIDGenerator;
    private Label labelLMTools;
    private ToolTip toolTipCOLiS;

    /// <summary>
    /// デザイナー サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
      tabControlMain = new TabControl();
      tabPage1 = new TabPage();
      labelCopyRight = new Label();
      groupBoxTktInfo = new GroupBox();
      pictureBoxOrdinary = new PictureBox();
      pictureBoxLicNotAdapted = new PictureBox();
      pictureBoxLicAdapted = new PictureBox();
      pictureBoxAdaptLic = new PictureBox();
      buttonTicketDownload = new Button();
      buttonRefreshTicketInfo = new Button();
      buttonTicketRequest = new Button();
      panel2 = new Panel();
      labelUserInfo = new Label();
      labelWebID = new Label();
      maskedTextBoxWebID = new MaskedTextBox();
      maskedTextBoxPassword = new MaskedTextBox();
      labelPassword = new Label();
      panel1 = new Panel();
      labelTktValidPriod = new Label();
      dateTimePickerTo = new DateTimePicker();
      dateTimePickerFrom = new DateTimePicker();
      labelFrom = new Label();
      labelTo = new Label();
      buttonRequestHistory = new Button();
      dataGridViewTicketInfo = new DataGridView();
      labelLatestDateTicket = new Label();
      labelLatestTktInfoTitle = new Label();
      groupBoxUseStatus = new GroupBox();
      richTextBoxUseStatus = new RichTextBox();
      groupBoxInfo = new GroupBox();
      dataGridViewInfo = new DataGridView();
      buttonGetInfo = new Button();
      buttonUpdateBatch = new Button();
      listBoxInfo = new ListBox();
      labelLatestDateInfo = new Label();
      labelLatestDateInfoTitle = new Label();
      labelTktMngInfo = new Label();
      linkLabelToLIS = new LinkLabel();
      tabPage3 = new TabPage();
      labelCIDGenerator = new Label();
      labelLMTools = new Label();
      buttonStartCIDGenerator = new Button();
      buttonStartLMTools = new Button();
      labelTitle = new Label();
      richTextBoxMessage = new RichTextBox();
      pictureBoxLogo = new PictureBox();
      menuStripCOLiS = new MenuStrip();
      toolStripMenuItemHelp = new ToolStripMenuItem();
      toolStripMenuItemVersion = new ToolStripMenuItem();
      toolTipCOLiS = new ToolTip(components);
      tabControlMain.SuspendLayout();
      tabPage1.SuspendLayout();
      groupBoxTktInfo.SuspendLayout();
      ((ISupportInitialize)pictureBoxOrdinary).BeginInit();
      ((ISupportInitialize)pictureBoxLicNotAdapted).BeginInit();
      ((ISupportInitialize)pictureBoxLicAdapted).BeginInit();
      ((ISupportInitialize)pictureBoxAdaptLic).BeginInit();
      panel2.SuspendLayout();
      panel1.SuspendLayout();
      ((ISupportInitialize)dataGridViewTicketInfo).BeginInit();
      groupBoxUseStatus.SuspendLayout();
      groupBoxInfo.SuspendLayout();
      ((ISupportInitialize)dataGridViewInfo).BeginInit();
      tabPage3.SuspendLayout();
      ((ISupportInitialize)pictureBoxLogo).BeginInit();
      menuStripCOLiS.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControlMain
      // 
      tabControlMain.CausesValidation = false;
      tabControlMain.Controls.Add(tabPage1);
      tabControlMain.Controls.Add(tabPage3);
      resources.ApplyResources(tabControlMain, "tabControlMain");
      tabControlMain.Name = "tabControlMain";
      tabControlMain.SelectedIndex = 0;
      // 
      // tabPage1
      // 
      tabPage1.BackColor = Color.FromArgb(224, 235, 175);
      tabPage1.Controls.Add(labelCopyRight);
      tabPage1.Controls.Add(groupBoxTktInfo);
      tabPage1.Controls.Add(groupBoxUseStatus);
      tabPage1.Controls.Add(groupBoxInfo);
      tabPage1.Controls.Add(labelTktMngInfo);
      tabPage1.Controls.Add(linkLabelToLIS);
      resources.ApplyResources(tabPage1, "tabPage1");
      tabPage1.Name = "tabPage1";
      // 
      // labelCopyRight
      // 
      resources.ApplyResources(labelCopyRight, "labelCopyRight");
      labelCopyRight.Name = "labelCopyRight";
      // 
      // groupBoxTktInfo
      // 
      groupBoxTktInfo.BackColor = SystemColors.Info;
      groupBoxTktInfo.Controls.Add(pictureBoxOrdinary);
      groupBoxTktInfo.Controls.Add(pictureBoxLicNotAdapted);
      groupBoxTktInfo.Controls.Add(pictureBoxLicAdapted);
      groupBoxTktInfo.Controls.Add(pictureBoxAdaptLic);
      groupBoxTktInfo.Controls.Add(buttonTicketDownload);
      groupBoxTktInfo.Controls.Add(buttonRefreshTicketInfo);
      groupBoxTktInfo.Controls.Add(buttonTicketRequest);
      groupBoxTktInfo.Controls.Add(panel2);
      groupBoxTktInfo.Controls.Add(panel1);
      groupBoxTktInfo.Controls.Add(buttonRequestHistory);
      groupBoxTktInfo.Controls.Add(dataGridViewTicketInfo);
      groupBoxTktInfo.Controls.Add(labelLatestDateTicket);
      groupBoxTktInfo.Controls.Add(labelLatestTktInfoTitle);
      resources.ApplyResources(groupBoxTktInfo, "groupBoxTktInfo");
      groupBoxTktInfo.ForeColor = SystemColors.HotTrack;
      groupBoxTktInfo.Name = "groupBoxTktInfo";
      groupBoxTktInfo.TabStop = false;
      // 
      // pictureBoxOrdinary
      // 
      pictureBoxOrdinary.BackColor = Color.Transparent;
      resources.ApplyResources(pictureBoxOrdinary, "pictureBoxOrdinary");
      pictureBoxOrdinary.Name = "pictureBoxOrdinary";
      pictureBoxOrdinary.TabStop = false;
      // 
      // pictureBoxLicNotAdapted
      // 
      pictureBoxLicNotAdapted.BackColor = Color.Transparent;
      resources.ApplyResources(pictureBoxLicNotAdapted, "pictureBoxLicNotAdapted");
      pictureBoxLicNotAdapted.Name = "pictureBoxLicNotAdapted";
      pictureBoxLicNotAdapted.TabStop = false;
      // 
      // pictureBoxLicAdapted
      // 
      pictureBoxLicAdapted.BackColor = Color.Transparent;
      resources.ApplyResources(pictureBoxLicAdapted, "pictureBoxLicAdapted");
      pictureBoxLicAdapted.Name = "pictureBoxLicAdapted";
      pictureBoxLicAdapted.TabStop = false;
      // 
      // pictureBoxAdaptLic
      // 
      pictureBoxAdaptLic.BackColor = Color.Transparent;
      resources.ApplyResources(pictureBoxAdaptLic, "pictureBoxAdaptLic");
      pictureBoxAdaptLic.Name = "pictureBoxAdaptLic";
      pictureBoxAdaptLic.TabStop = false;
      // 
      // buttonTicketDownload
      // 
      resources.ApplyResources(buttonTicketDownload, "buttonTicketDownload");
      buttonTicketDownload.ForeColor = SystemColors.ControlText;
      buttonTicketDownload.Name = "buttonTicketDownload";
      buttonTicketDownload.UseVisualStyleBackColor = true;
      buttonTicketDownload.Click += new EventHandler(buttonTicketDownload_Click);
      // 
      // buttonRefreshTicketInfo
      // 
      resources.ApplyResources(buttonRefreshTicketInfo, "buttonRefreshTicketInfo");
      buttonRefreshTicketInfo.ForeColor = SystemColors.ControlText;
      buttonRefreshTicketInfo.Name = "buttonRefreshTicketInfo";
      buttonRefreshTicketInfo.UseVisualStyleBackColor = true;
      buttonRefreshTicketInfo.Click += new EventHandler(buttonRefreshTicketInfo_Click);
      // 
      // buttonTicketRequest
      // 
      resources.ApplyResources(buttonTicketRequest, "buttonTicketRequest");
      buttonTicketRequest.ForeColor = SystemColors.ControlText;
      buttonTicketRequest.Name = "buttonTicketRequest";
      buttonTicketRequest.UseVisualStyleBackColor = true;
      buttonTicketRequest.Click += new EventHandler(buttonTicketRequest_Click);
      // 
      // panel2
      // 
      panel2.BackColor = SystemColors.Control;
      panel2.Controls.Add(labelUserInfo);
      panel2.Controls.Add(labelWebID);
      panel2.Controls.Add(maskedTextBoxWebID);
      panel2.Controls.Add(maskedTextBoxPassword);
      panel2.Controls.Add(labelPassword);
      resources.ApplyResources(panel2, "panel2");
      panel2.Name = "panel2";
      // 
      // labelUserInfo
      // 
      resources.ApplyResources(labelUserInfo, "labelUserInfo");
      labelUserInfo.ForeColor = SystemColors.ControlText;
      labelUserInfo.Name = "labelUserInfo";
      // 
      // labelWebID
      // 
      resources.ApplyResources(labelWebID, "labelWebID");
      labelWebID.ForeColor = SystemColors.ControlText;
      labelWebID.Name = "labelWebID";
      // 
      // maskedTextBoxWebID
      // 
      maskedTextBoxWebID.BackColor = SystemColors.Window;
      resources.ApplyResources(maskedTextBoxWebID, "maskedTextBoxWebID");
      maskedTextBoxWebID.Name = "maskedTextBoxWebID";
      // 
      // maskedTextBoxPassword
      // 
      maskedTextBoxPassword.BackColor = SystemColors.Window;
      resources.ApplyResources(maskedTextBoxPassword, "maskedTextBoxPassword");
      maskedTextBoxPassword.Name = "maskedTextBoxPassword";
      maskedTextBoxPassword.PasswordChar = '*';
      // 
      // labelPassword
      // 
      resources.ApplyResources(labelPassword, "labelPassword");
      labelPassword.ForeColor = SystemColors.ControlText;
      labelPassword.Name = "labelPassword";
      // 
      // panel1
      // 
      panel1.BackColor = SystemColors.Control;
      panel1.Controls.Add(labelTktValidPriod);
      panel1.Controls.Add(dateTimePickerTo);
      panel1.Controls.Add(dateTimePickerFrom);
      panel1.Controls.Add(labelFrom);
      panel1.Controls.Add(labelTo);
      resources.ApplyResources(panel1, "panel1");
      panel1.Name = "panel1";
      // 
      // labelTktValidPriod
      // 
      resources.ApplyResources(labelTktValidPriod, "labelTktValidPriod");
      labelTktValidPriod.ForeColor = SystemColors.ControlText;
      labelTktValidPriod.Name = "labelTktValidPriod";
      // 
      // dateTimePickerTo
      // 
      resources.ApplyResources(dateTimePickerTo, "dateTimePickerTo");
      dateTimePickerTo.CalendarMonthBackground = SystemColors.Info;
      dateTimePickerTo.CalendarTitleBackColor = SystemColors.Info;
      dateTimePickerTo.Format = DateTimePickerFormat.Custom;
      dateTimePickerTo.Name = "dateTimePickerTo";
      // 
      // dateTimePickerFrom
      // 
      resources.ApplyResources(dateTimePickerFrom, "dateTimePickerFrom");
      dateTimePickerFrom.CalendarMonthBackground = Color.FromArgb(255, 255, 192);
      dateTimePickerFrom.CalendarTitleBackColor = SystemColors.Window;
      dateTimePickerFrom.Format = DateTimePickerFormat.Custom;
      dateTimePickerFrom.Name = "dateTimePickerFrom";
      dateTimePickerFrom.ValueChanged += new EventHandler(dateTimePickerFrom_ValueChanged);
      dateTimePickerFrom.Enter += new EventHandler(dateTimePickerFrom_Enter);
      // 
      // labelFrom
      // 
      resources.ApplyResources(labelFrom, "labelFrom");
      labelFrom.ForeColor = SystemColors.ControlText;
      labelFrom.Name = "labelFrom";
      // 
      // labelTo
      // 
      resources.ApplyResources(labelTo, "labelTo");
      labelTo.ForeColor = SystemColors.ControlText;
      labelTo.Name = "labelTo";
      // 
      // buttonRequestHistory
      // 
      resources.ApplyResources(buttonRequestHistory, "buttonRequestHistory");
      buttonRequestHistory.ForeColor = SystemColors.ControlText;
      buttonRequestHistory.Name = "buttonRequestHistory";
      buttonRequestHistory.UseVisualStyleBackColor = true;
      // 
      // dataGridViewTicketInfo
      // 
      dataGridViewTicketInfo.AllowUserToAddRows = false;
      dataGridViewTicketInfo.AllowUserToDeleteRows = false;
      dataGridViewTicketInfo.AllowUserToResizeRows = false;
      resources.ApplyResources(dataGridViewTicketInfo, "dataGridViewTicketInfo");
      dataGridViewTicketInfo.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      dataGridViewTicketInfo.Name = "dataGridViewTicketInfo";
      dataGridViewTicketInfo.RowHeadersVisible = false;
      dataGridViewTicketInfo.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      dataGridViewTicketInfo.RowTemplate.Height = 21;
      dataGridViewTicketInfo.CellPainting += new DataGridViewCellPaintingEventHandler(dataGridViewTicketInfo_CellPainting);
      dataGridViewTicketInfo.CellValidated += new DataGridViewCellEventHandler(dataGridViewTicketInfo_CellValidated);
      dataGridViewTicketInfo.CellValidating += new DataGridViewCellValidatingEventHandler(dataGridViewTicketInfo_CellValidating);
      dataGridViewTicketInfo.CellValueChanged += new DataGridViewCellEventHandler(dataGridViewTicketInfo_CellValueChanged);
      dataGridViewTicketInfo.CurrentCellDirtyStateChanged += new EventHandler(dataGridViewTicketInfo_CurrentCellDirtyStateChanged);
      dataGridViewTicketInfo.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridViewTicketInfo_EditingControlShowing);
      dataGridViewTicketInfo.RowValidating += new DataGridViewCellCancelEventHandler(dataGridViewTicketInfo_RowValidating);
      dataGridViewTicketInfo.SortCompare += new DataGridViewSortCompareEventHandler(dataGridViewTicketInfo_SortCompare);
      dataGridViewTicketInfo.Sorted += new EventHandler(dataGridViewTicketInfo_Sorted);
      // 
      // labelLatestDateTicket
      // 
      resources.ApplyResources(labelLatestDateTicket, "labelLatestDateTicket");
      labelLatestDateTicket.ForeColor = Color.Crimson;
      labelLatestDateTicket.Name = "labelLatestDateTicket";
      // 
      // labelLatestTktInfoTitle
      // 
      resources.ApplyResources(labelLatestTktInfoTitle, "labelLatestTktInfoTitle");
      labelLatestTktInfoTitle.ForeColor = SystemColors.ControlText;
      labelLatestTktInfoTitle.Name = "labelLatestTktInfoTitle";
      // 
      // groupBoxUseStatus
      // 
      groupBoxUseStatus.BackColor = SystemColors.Info;
      groupBoxUseStatus.Controls.Add(richTextBoxUseStatus);
      resources.ApplyResources(groupBoxUseStatus, "groupBoxUseStatus");
      groupBoxUseStatus.ForeColor = SystemColors.HotTrack;
      groupBoxUseStatus.Name = "groupBoxUseStatus";
      groupBoxUseStatus.TabStop = false;
      // 
      // richTextBoxUseStatus
      // 
      richTextBoxUseStatus.BackColor = SystemColors.Control;
      richTextBoxUseStatus.BorderStyle = BorderStyle.None;
      resources.ApplyResources(richTextBoxUseStatus, "richTextBoxUseStatus");
      richTextBoxUseStatus.Name = "richTextBoxUseStatus";
      richTextBoxUseStatus.ReadOnly = true;
      // 
      // groupBoxInfo
      // 
      groupBoxInfo.BackColor = SystemColors.Info;
      groupBoxInfo.Controls.Add(dataGridViewInfo);
      groupBoxInfo.Controls.Add(buttonGetInfo);
      groupBoxInfo.Controls.Add(buttonUpdateBatch);
      groupBoxInfo.Controls.Add(listBoxInfo);
      groupBoxInfo.Controls.Add(labelLatestDateInfo);
      groupBoxInfo.Controls.Add(labelLatestDateInfoTitle);
      resources.ApplyResources(groupBoxInfo, "groupBoxInfo");
      groupBoxInfo.ForeColor = SystemColors.HotTrack;
      groupBoxInfo.Name = "groupBoxInfo";
      groupBoxInfo.TabStop = false;
      // 
      // dataGridViewInfo
      // 
      dataGridViewInfo.AllowUserToAddRows = false;
      dataGridViewInfo.AllowUserToDeleteRows = false;
      dataGridViewInfo.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewInfo.ColumnHeadersVisible = false;
      resources.ApplyResources(dataGridViewInfo, "dataGridViewInfo");
      dataGridViewInfo.Name = "dataGridViewInfo";
      dataGridViewInfo.RowHeadersVisible = false;
      dataGridViewInfo.RowTemplate.Height = 21;
      dataGridViewInfo.CellContentClick += new DataGridViewCellEventHandler(dataGridViewInfo_CellContentClick);
      dataGridViewInfo.SortCompare += new DataGridViewSortCompareEventHandler(dataGridViewInfo_SortCompare);
      // 
      // buttonGetInfo
      // 
      resources.ApplyResources(buttonGetInfo, "buttonGetInfo");
      buttonGetInfo.ForeColor = SystemColors.ControlText;
      buttonGetInfo.Name = "buttonGetInfo";
      buttonGetInfo.UseVisualStyleBackColor = true;
      buttonGetInfo.Click += new EventHandler(buttonGetInfo_Click);
      // 
      // buttonUpdateBatch
      // 
      resources.ApplyResources(buttonUpdateBatch, "buttonUpdateBatch");
      buttonUpdateBatch.ForeColor = SystemColors.ControlText;
      buttonUpdateBatch.Name = "buttonUpdateBatch";
      buttonUpdateBatch.UseVisualStyleBackColor = true;
      // 
      // listBoxInfo
      // 
      listBoxInfo.BackColor = SystemColors.Control;
      listBoxInfo.BorderStyle = BorderStyle.None;
      resources.ApplyResources(listBoxInfo, "listBoxInfo");
      listBoxInfo.FormattingEnabled = true;
      listBoxInfo.Items.AddRange(new object[] {
        resources.GetString("listBoxInfo.Items"),
        resources.GetString("listBoxInfo.Items1")});
      listBoxInfo.Name = "listBoxInfo";
      // 
      // labelLatestDateInfo
      // 
      resources.ApplyResources(labelLatestDateInfo, "labelLatestDateInfo");
      labelLatestDateInfo.ForeColor = Color.Crimson;
      labelLatestDateInfo.Name = "labelLatestDateInfo";
      // 
      // labelLatestDateInfoTitle
      // 
      resources.ApplyResources(labelLatestDateInfoTitle, "labelLatestDateInfoTitle");
      labelLatestDateInfoTitle.ForeColor = SystemColors.ControlText;
      labelLatestDateInfoTitle.Name = "labelLatestDateInfoTitle";
      // 
      // labelTktMngInfo
      // 
      resources.ApplyResources(labelTktMngInfo, "labelTktMngInfo");
      labelTktMngInfo.BackColor = Color.Transparent;
      labelTktMngInfo.Name = "labelTktMngInfo";
      // 
      // linkLabelToLIS
      // 
      resources.ApplyResources(linkLabelToLIS, "linkLabelToLIS");
      linkLabelToLIS.BackColor = Color.Transparent;
      linkLabelToLIS.Name = "linkLabelToLIS";
      linkLabelToLIS.TabStop = true;
      linkLabelToLIS.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabelToLIS_LinkClicked);
      // 
      // tabPage3
      // 
      tabPage3.BackColor = Color.FromArgb(224, 235, 175);
      tabPage3.Controls.Add(labelCIDGenerator);
      tabPage3.Controls.Add(labelLMTools);
      tabPage3.Controls.Add(buttonStartCIDGenerator);
      tabPage3.Controls.Add(buttonStartLMTools);
      resources.ApplyResources(tabPage3, "tabPage3");
      tabPage3.Name = "tabPage3";
      // 
      // labelCIDGenerator
      // 
      resources.ApplyResources(labelCIDGenerator, "labelCIDGenerator");
      labelCIDGenerator.ForeColor = SystemColors.ControlText;
      labelCIDGenerator.Name = "labelCIDGenerator";
      // 
      // labelLMTools
      // 
      resources.ApplyResources(labelLMTools, "labelLMTools");
      labelLMTools.ForeColor = SystemColors.ControlText;
      labelLMTools.Name = "labelLMTools";
      // 
      // buttonStartCIDGenerator
      // 
      resources.ApplyResources(buttonStartCIDGenerator, "buttonStartCIDGenerator");
      buttonStartCIDGenerator.Name = "buttonStartCIDGenerator";
      buttonStartCIDGenerator.UseVisualStyleBackColor = true;
      buttonStartCIDGenerator.Click += new EventHandler(buttonStartCIDGenerator_Click);
      // 
      // buttonStartLMTools
      // 
      resources.ApplyResources(buttonStartLMTools, "buttonStartLMTools");
      buttonStartLMTools.Name = "buttonStartLMTools";
      buttonStartLMTools.UseVisualStyleBackColor = true;
      buttonStartLMTools.Click += new EventHandler(buttonStartLMTools_Click);
      // 
      // labelTitle
      // 
      resources.ApplyResources(labelTitle, "labelTitle");
      labelTitle.BackColor = Color.Transparent;
      labelTitle.ForeColor = Color.Orange;
      labelTitle.Name = "labelTitle";
      // 
      // richTextBoxMessage
      // 
      resources.ApplyResources(richTextBoxMessage, "richTextBoxMessage");
      richTextBoxMessage.ForeColor = Color.Red;
      richTextBoxMessage.Name = "richTextBoxMessage";
      richTextBoxMessage.ReadOnly = true;
      richTextBoxMessage.TextChanged += new EventHandler(richTextBoxMessage_TextChanged);
      // 
      // pictureBoxLogo
      // 
      pictureBoxLogo.BackColor = Color.Transparent;
      resources.ApplyResources(pictureBoxLogo, "pictureBoxLogo");
      pictureBoxLogo.Name = "pictureBoxLogo";
      pictureBoxLogo.TabStop = false;
      // 
      // menuStripCOLiS
      // 
      menuStripCOLiS.Items.AddRange(new ToolStripItem[] {
        toolStripMenuItemHelp});
      resources.ApplyResources(menuStripCOLiS, "menuStripCOLiS");
      menuStripCOLiS.Name = "menuStripCOLiS";
      // 
      // toolStripMenuItemHelp
      // 
      toolStripMenuItemHelp.DropDownItems.AddRange(new ToolStripItem[] {
        toolStripMenuItemVersion});
      toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
      resources.ApplyResources(toolStripMenuItemHelp, "toolStripMenuItemHelp");
      // 
      // toolStripMenuItemVersion
      // 
      toolStripMenuItemVersion.Name = "toolStripMenuItemVersion";
      resources.ApplyResources(toolStripMenuItemVersion, "toolStripMenuItemVersion");
      toolStripMenuItemVersion.Click += new EventHandler(ToolStripMenuItemVersion_Click);
      // 
      // MainForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.DarkSeaGreen;
      this.Controls.Add(pictureBoxLogo);
      this.Controls.Add(richTextBoxMessage);
      this.Controls.Add(labelTitle);
      this.Controls.Add(tabControlMain);
      this.Controls.Add(menuStripCOLiS);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MainMenuStrip = menuStripCOLiS;
      this.MaximizeBox = false;
      this.Name = "MainForm";
      this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
      this.Shown += new EventHandler(MainForm_Shown);
      this.DragDrop += new DragEventHandler(MainForm_DragDrop);
      this.DragEnter += new DragEventHandler(MainForm_DragEnter);
      tabControlMain.ResumeLayout(false);
      tabPage1.ResumeLayout(false);
      tabPage1.PerformLayout();
      groupBoxTktInfo.ResumeLayout(false);
      groupBoxTktInfo.PerformLayout();
      ((ISupportInitialize)pictureBoxOrdinary).EndInit();
      ((ISupportInitialize)pictureBoxLicNotAdapted).EndInit();
      ((ISupportInitialize)pictureBoxLicAdapted).EndInit();
      ((ISupportInitialize)pictureBoxAdaptLic).EndInit();
      panel2.ResumeLayout(false);
      panel2.PerformLayout();
      panel1.ResumeLayout(false);
      panel1.PerformLayout();
      ((ISupportInitialize)dataGridViewTicketInfo).EndInit();
      groupBoxUseStatus.ResumeLayout(false);
      groupBoxInfo.ResumeLayout(false);
      groupBoxInfo.PerformLayout();
      ((ISupportInitialize)dataGridViewInfo).EndInit();
      tabPage3.ResumeLayout(false);
      tabPage3.PerformLayout();
      ((ISupportInitialize)pictureBoxLogo).EndInit();
      menuStripCOLiS.ResumeLayout(false);
      menuStripCOLiS.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
