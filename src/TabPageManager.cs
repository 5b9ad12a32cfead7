using System.Windows.Forms;

namespace CoLISTools
{
  /// <summary>
  /// タブページの表示・非表示切替
  /// </summary>
  public class TabPageManager
  {
    private TabControl tabControl;
    private TabPage[] tabPages; // 全タブページ（元の並び順）

    public TabPageManager(TabControl tabControl)
    {
      this.tabControl = tabControl;
      tabPages = new TabPage[tabControl.TabPages.Count];
      ((System.Collections.ICollection)tabControl.TabPages).CopyTo(tabPages, 0);
    }

    /// <summary>
    /// Hides the page at index (in the original order), or shows it again at its place.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="visible"></param>
    public void ChangeTabPageVisible(int index, bool visible)
    {
      TabPage page = tabPages[index];
      if (tabControl.TabPages.Contains(page) == visible)
      {
        return;
      }

      if (visible)
      {
        int pos = 0;
        for (int i = 0; i < index; i++)
        {
          if (tabControl.TabPages.Contains(tabPages[i]))
          {
            pos++;
          }
        }
        tabControl.TabPages.Insert(pos, page);
      }
      else
      {
        tabControl.TabPages.Remove(page);
      }
    }
  }
}
