/*
 * Gives a grid column whose cells are edited in a text box that takes only the digits 0 to 9 and
 * control keys. The column sets the cell template, the cell names the editing control type, and
 * that control filters each key press.
 */
using System;
using System.Windows.Forms;

namespace CoLISTools
{
  /// <summary>
  /// 数字のみ入力できるテキストボックス列（値は文字列のまま）
  /// </summary>
  public class DataGridViewNumTextBoxColumn : DataGridViewTextBoxColumn
  {
    public DataGridViewNumTextBoxColumn()
    {
      CellTemplate = new DataGridViewNumTextBoxCell();
    }
  }

  /// <summary>
  /// 数字のみ入力できるテキストボックスセル
  /// </summary>
  public class DataGridViewNumTextBoxCell : DataGridViewTextBoxCell
  {
    public override Type EditType
    {
      get { return typeof(DataGridViewNumTextBoxEditingControl); }
    }
  }

  /// <summary>
  /// 数字以外のキー入力を捨てる編集コントロール
  /// </summary>
  public class DataGridViewNumTextBoxEditingControl : DataGridViewTextBoxEditingControl
  {
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      // Control characters such as Backspace still pass, so the user can delete what was typed.
      if (!char.IsControl(e.KeyChar) && (e.KeyChar < '0' || e.KeyChar > '9'))
      {
        e.Handled = true;
      }
      base.OnKeyPress(e);
    }
  }
}
