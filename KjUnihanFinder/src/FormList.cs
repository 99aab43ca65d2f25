/*
 * Shows the glyphs that match a search as an image grid. On load it reads two glyph size boxes
 * from the fontinfo table and retitles the window by mode. A main window then opens the shared
 * FormSelecter, which calls findRequest back. A re-search window, built by the second constructor,
 * runs its stored query at once instead. Activating an item opens FormDetails for the names from
 * that item to the end, and copyInfo and copyImage put a glyph's text or image on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;
using TorleVio.Dev.Common;
using TorleVio.Dev.Common.DB;
using KjUnihanFinder.Properties;

namespace KjUnihanFinder
{
	/// <summary>
	/// 検索結果一覧画面
	/// </summary>
	public class FormList : Form
	{
		/// <summary>
		/// Database helper shared by every query in this form, built from the connection string
		/// setting when the form is created.
		/// </summary>
		private DBUtility m_dbu = new DBUtility(Properties.Settings.Default.DBConnectString);

		/// <summary>
		/// 検索条件画面（１つだけ作って使い回す）
		/// </summary>
		private FormSelecter m_selecter;

		/// <summary>
		/// MJ系明朝等サイズ
		/// </summary>
		protected SizeF m_mjSizeA;

		/// <summary>
		/// MJ系ゴシック等サイズ
		/// </summary>
		protected SizeF m_mjSizeB;

		/// <summary>
		/// 再検索の条件（null なら検索条件画面から検索）
		/// </summary>
		private string m_where;
		/// <summary>
		/// Sort expression paired with m_where, placed after "order by" in findRequest.
		/// </summary>
		private string m_order;

		/// <summary>
		/// モード
		/// </summary>
		private FormDetails.MODE m_mode = FormDetails.MODE.LIST;

		#region Form
		private ListView listView1;
		private ImageList imageList1;
		private Button buttonFind;
		private Label labelCount;
		#endregion

		/// <summary>
		/// コンストラクタ（メイン画面）
		/// </summary>
		public FormList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// コンストラクタ（再検索結果の画面）
		/// </summary>
		/// <param name="iWhere">結合/条件</param>
		/// <param name="iOrder">並び順</param>
		/// <param name="iMode">モード</param>
		public FormList(string iWhere, string iOrder, FormDetails.MODE iMode) : this()
		{
			m_where = iWhere;
			m_order = iOrder;
			m_mode = iMode;
		}

		/// <summary>
		/// Formロード時
		/// </summary>
		private void FormList_Load(object sender, EventArgs e)
		{
			Icon = MelvavelUtility.GetMelvavelIcon1();
			// Both sizes must be read before findRequest runs, because every rendered glyph is
			// scaled with one of them.
			m_mjSizeA = readMjSize("A");
			m_mjSizeB = readMjSize("B");

			// Only RUIJI and YOMIONAJI change the title, replacing "検索結果" in "KjUnihanFinder
			// [検索結果]"; LIST keeps the designer title.
			switch ( m_mode )
			{
				case FormDetails.MODE.RUIJI:
					this.Text = this.Text.Replace("検索結果", "類似文字表示");
					break;
				case FormDetails.MODE.YOMIONAJI:
					this.Text = this.Text.Replace("検索結果", "同じ読みの文字表示");
					break;
			}

			// A re-search window hides its find button, so it never opens a selector of its own.
			if ( m_where != null )
			{
				buttonFind.Visible = false;
				findRequest(m_where, m_order);
			}
			else
			{
				showSelecter();
			}
		}

		/// <summary>
		/// フォントのグリフ全体のサイズ（TTFStream.makeGlyphAllHead の形式）
		/// </summary>
		/// <param name="iFont">A または B</param>
		private SizeF readMjSize(string iFont)
		{
			PointF bMin = new PointF(0, 0);
			PointF bMax = new PointF(0, 0);
			SizeF size = new SizeF(0, 0);
			// Only the size is kept; the bMin and bMax filled by allotGlyphAllHead are discarded.
			OdbcCommand cmd = new OdbcCommand("select params from fontinfo where font = ?", m_dbu.DB.GetConnection());
			cmd.Parameters.AddWithValue("font", iFont);
			TTFStream.allotGlyphAllHead(cmd.ExecuteScalar().ToString(), ref bMin, ref bMax, ref size);
			cmd.Dispose();
			return size;
		}

		/// <summary>
		/// 検索条件画面を表示
		/// </summary>
		private void showSelecter()
		{
			// Created once and reused; each later call only shows and activates it again.
			if ( m_selecter == null )
			{
				m_selecter = new FormSelecter(this);
			}
			m_selecter.Show();
			m_selecter.Activate();
		}

		private void buttonFind_Click(object sender, EventArgs e)
		{
			showSelecter();
		}

		/// <summary>
		/// 検索して一覧表示（FormSelecter から結合/条件と並び順を受け取る）
		/// </summary>
		/// <param name="iWhere">結合/条件</param>
		/// <param name="iOrder">並び順</param>
		public void findRequest(string iWhere, string iOrder)
		{
			Cursor.Current = Cursors.WaitCursor;
			// The list and the image list are cleared together, so that item i keeps using image
			// i.
			listView1.Items.Clear();
			imageList1.Images.Clear();
			imageList1.ImageSize = new Size(Settings.Default.listBmpSize, Settings.Default.listBmpSize);

			// iWhere follows the table alias mj, so it may add joins as well as a where clause.
			DataTable dt = m_dbu.EasySelectToDataTable("select mj.glyphName from mojiinfo as mj " + iWhere + " order by " + iOrder);
			int iCnt = 0;
			if ( dt != null )
			{
				foreach ( DataRow dr in dt.Rows )
				{
					// Rows past viewListMax are dropped, so the count shows the glyphs displayed,
					// not the rows matched; with 500 rows and a limit of 300 the label reads "300
					// 件".
					if ( iCnt >= Settings.Default.viewListMax )
					{
						break;
					}
					string glyphName = dr["glyphName"].ToString();
					// A FontAB result of 0 selects the A sizes; any other value selects the B
					// sizes.
					imageList1.Images.Add(Program.makeGlyphImg(m_dbu, glyphName, Settings.Default.listBmpSize, Program.FontAB(glyphName) == 0 ? m_mjSizeA : m_mjSizeB, true, Brushes.White));
					// The image index iCnt is the position of the image just added.
					listView1.Items.Add(glyphName, iCnt);
					iCnt++;
				}
				dt.Dispose();
			}
			labelCount.Text = iCnt.ToString() + " 件";
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// 選択した文字から詳細表示
		/// </summary>
		private void listView1_ItemActivate(object sender, EventArgs e)
		{
			if ( listView1.SelectedIndices.Count == 0 )
			{
				return;
			}
			int iTop = listView1.SelectedIndices[0];
			// Holds the names from the selected item to the last one; with 10 items and index 7
			// selected, glist holds 3 names.
			string[] glist = new string[listView1.Items.Count - iTop];
			for ( int i = 0; i < glist.Length; i++ )
			{
				glist[i] = listView1.Items[iTop + i].Text;
			}
			FormDetails frm = new FormDetails(this, m_mjSizeA, m_mjSizeB, glist, m_mode);
			frm.Show();
		}

		/// <summary>
		/// 漢字情報をクリップボードへ（MjListBox の表示内容）
		/// </summary>
		/// <param name="glyphName">漢字番号</param>
		public void copyInfo(string glyphName)
		{
			OdbcCommand cmd = new OdbcCommand("select * from mojiinfo where glyphName = ?", m_dbu.DB.GetConnection());
			cmd.Parameters.AddWithValue("glyphName", glyphName);
			DataTable dt = new DataTable();
			new OdbcDataAdapter(cmd).Fill(dt);
			cmd.Dispose();

			MjListBox lb = new MjListBox();
			// If no row matches, null is passed, and the text holds the header line plus whatever
			// MjListBox lists for null.
			lb.SetDatas(dt.Rows.Count > 0 ? dt.Rows[0] : null);
			string text = "漢字番号\t" + glyphName;
			foreach ( object item in lb.Items )
			{
				// Each list item becomes its own line, joined with CRLF.
				text += "\r\n" + item.ToString();
			}
			lb.Dispose();
			dt.Dispose();
			Clipboard.SetText(text);
		}

		/// <summary>
		/// 漢字イメージをクリップボードへ
		/// </summary>
		/// <param name="glyphName">漢字番号</param>
		public void copyImage(string glyphName)
		{
			Bitmap bmp = Program.makeGlyphImg(m_dbu, glyphName, Settings.Default.clipImgSize, Program.FontAB(glyphName) == 0 ? m_mjSizeA : m_mjSizeB, true, Brushes.White);
			// Not disposed: Mono hands the image over only when another program asks for it.
			Clipboard.SetImage(bmp);
		}

		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.buttonFind = new System.Windows.Forms.Button();
			this.labelCount = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.listView1.LargeImageList = this.imageList1;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(560, 360);
			this.listView1.TabIndex = 0;
			this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = ColorDepth.Depth24Bit;
			// 
			// buttonFind
			// 
			this.buttonFind.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.buttonFind.Image = global::KjUnihanFinder.Properties.Resources.musimegane;
			this.buttonFind.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonFind.Location = new System.Drawing.Point(6, 366);
			this.buttonFind.Name = "buttonFind";
			this.buttonFind.Size = new System.Drawing.Size(110, 26);
			this.buttonFind.TabIndex = 1;
			this.buttonFind.Text = "検索条件(&F)...";
			this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
			// 
			// labelCount
			// 
			this.labelCount.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.labelCount.Location = new System.Drawing.Point(440, 372);
			this.labelCount.Name = "labelCount";
			this.labelCount.Size = new System.Drawing.Size(110, 16);
			this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// FormList
			// 
			this.ClientSize = new System.Drawing.Size(560, 398);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.buttonFind);
			this.Controls.Add(this.labelCount);
			this.Name = "FormList";
			this.Text = "KjUnihanFinder [検索結果]";
			this.Load += new System.EventHandler(this.FormList_Load);
			this.ResumeLayout(false);
		}
	}
}
