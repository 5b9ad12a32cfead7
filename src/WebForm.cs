/*
 * Shows a dialog filled by a browser that opens paramUrl when the form is first shown. When a
 * loaded page's path contains the timeout marker in any letter case, it sets paramSessionTimeout
 * on its owner and closes. It must therefore be shown with a MainForm as Owner.
 */
using System;
using System.Windows.Forms;

namespace CoLISTools
{
  /// <summary>
  /// Webポータルのライセンス発行画面を表示するダイアログ
  /// </summary>
  public class WebForm : Form
  {
    // The portal answers with this page when its session has timed out.
    private const string SESSION_TIMEOUT_PAGE = "sessiontimeout";

    private WebBrowser webBrowser;

    /// <summary>
    /// 表示するURL
    /// </summary>
    public string paramUrl { get; set; }

    public WebForm()
    {
      webBrowser = new WebBrowser();
      webBrowser.Dock = DockStyle.Fill;
      webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
      Controls.Add(webBrowser);
      ClientSize = new System.Drawing.Size(1000, 700);
      StartPosition = FormStartPosition.CenterParent;
      Shown += new EventHandler(WebForm_Shown);
    }

    private void WebForm_Shown(object sender, EventArgs e)
    {
      // paramUrl has to be set before Show, because navigation starts here and not in the
      // constructor.
      webBrowser.Navigate(paramUrl);
    }

    private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      // セッションタイムアウト画面なら呼出し元に通知して閉じる
      if (e.Url.AbsolutePath.IndexOf(SESSION_TIMEOUT_PAGE, StringComparison.OrdinalIgnoreCase) >= 0)
      {
        ((MainForm)Owner).paramSessionTimeout = true;
        Close();
      }
    }
  }
}
