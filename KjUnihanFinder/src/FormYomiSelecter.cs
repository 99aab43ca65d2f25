/*
 * Lets the user check readings from a space-separated list and turns them into an OR condition on
 * yomi, which the caller reads from YomiWhere after OK.
 */
using System;
using System.Windows.Forms;
using TorleVio.Dev.Common;

namespace KjUnihanFinder
{
	/// <summary>
	/// 同じ読みの文字検索で使う読みの選択画面
	/// </summary>
	public class FormYomiSelecter : Form
	{
		/// <summary>
		/// 選択した読みの条件（yomi='…' or yomi='…'）
		/// </summary>
		public string YomiWhere
		{
			get { return m_yomiWhere; }
		}
		private string m_yomiWhere = "";

		#region Form
		private CheckedListBox checkedListBox1;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="iYomiList">読みの一覧（空白区切り）</param>
		public FormYomiSelecter(string iYomiList)
		{
			InitializeComponent();
			// Splits on both ASCII and full-width spaces; empty entries are dropped, so runs of
			// spaces add no blank item.
			foreach ( string yomi in iYomiList.Split(new char[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries) )
			{
				checkedListBox1.Items.Add(yomi);
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			m_yomiWhere = "";
			foreach ( object item in checkedListBox1.CheckedItems )
			{
				if ( m_yomiWhere != "" )
				{
					m_yomiWhere += " or ";
				}
				// Single quotes are doubled for the SQL literal; "ab" and "cd" checked give
				// yomi='ab' or yomi='cd'.
				m_yomiWhere += "yomi='" + item.ToString().Replace("'", "''") + "'";
			}
			// With nothing checked the dialog stays open, because DialogResult is left unset.
			if ( m_yomiWhere == "" )
			{
				MsgBox.Show(this, "読みを選択して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.Location = new System.Drawing.Point(12, 12);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new System.Drawing.Size(200, 130);
			this.checkedListBox1.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(56, 150);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(137, 150);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "キャンセル";
			// 
			// FormYomiSelecter
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(224, 185);
			this.Controls.Add(this.checkedListBox1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormYomiSelecter";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "同じ読みの文字検索 [読みの選択]";
			this.ResumeLayout(false);
		}
	}
}
