/*
 * Shows one glyph at a time from a caller-supplied list of glyph names, with m_page as a 1-based
 * position in that list. showDetail reads the current glyph's mojiinfo row, fills the list box
 * with it and with radical images from the busyu table, and renders the glyph sized to the panel.
 * Redraw re-renders only the image after a resize, maximize or restore. showDetail also stores
 * m_ucs and m_saveYomiList, which the similar-character and same-reading searches read later.
 * Those searches open either another detail form or a FormList, depending on user settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TorleVio.Dev.Common;
using TorleVio.Dev.Common.DB;
using KjUnihanFinder.Properties;

namespace KjUnihanFinder
{
	/// <summary>
	/// 検索結果画面
	/// </summary>
	public class FormDetails : Form
	{
		/// <summary>
		/// One connection per form, built from the DBConnectString setting and shared by
		/// showDetail, Redraw and both searches.
		/// </summary>
		private DBUtility m_dbu = new DBUtility(Properties.Settings.Default.DBConnectString);
		/// <summary>
		/// UCS-2
		/// </summary>
		protected string m_ucs = "";

		/// <summary>
		/// 元画面
		/// </summary>
		private FormList m_parent;

		/// <summary>
		/// MJ系明朝等サイズ
		/// </summary>
		protected SizeF m_mjSizeA;

		/// <summary>
		/// MJ系ゴシック等サイズ
		/// </summary>
		protected SizeF m_mjSizeB;

		/// <summary>
		/// 表示MJ番号リスト
		/// </summary>
		private string[] m_glist;

		/// <summary>
		/// 表示インデックス
		/// </summary>
		private int m_page = 1;

		/// <summary>
		/// モード
		/// </summary>
		public enum MODE
		{
			/// <summary>
			/// 標準リスト
			/// </summary>
			LIST,

			/// <summary>
			/// 類似
			/// </summary>
			RUIJI,

			/// <summary>
			/// 同じ読みの文字検索
			/// </summary>
			YOMIONAJI
		};

		/// <summary>
		/// モード
		/// </summary>
		private MODE m_mode;

		/// <summary>
		/// グリフリスト
		/// </summary>
		private List<string> m_glyphList = new List<string>();

		#region Form
		/// <summary>
		/// The container owns the context menus and tooltip created with it, and Dispose releases
		/// them.
		/// </summary>
		private IContainer components;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel toolStripStatusLabelPage;
		private Panel panel1;
		private PictureBox pictureBox1;
		private Button buttonNext;
		private Button buttonBack;
		private Label label1;
		private Label labelGlyphName;
		private MjListBox listBox1;
		private ToolTip toolTip1;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripSplitButton toolStripSplitButton1;
		private ToolStripMenuItem toTopToolStripMenuItem;
		private ToolStripMenuItem toLastToolStripMenuItem;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem CopyToolStripMenuItem;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem ImgCopyToolStripMenuItem;
		private ToolStripMenuItem ruijiToolStripMenuItem;
		private ToolStripMenuItem yomiOnajiToolStripMenuItem;
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="iParent">元画面</param>
		/// <param name="iMjSizeA">MJ系明朝等サイズ</param>
		/// <param name="iMjSizeB">MJ系ゴシック等サイズ</param>
		/// <param name="iGlyphNames">表示MJ番号リスト</param>
		/// <param name="iMode">モード</param>
		public FormDetails(FormList iParent, SizeF iMjSizeA, SizeF iMjSizeB, string[] iGlyphNames, MODE iMode)
		{
			m_parent = iParent;
			m_mjSizeA = iMjSizeA;
			m_mjSizeB = iMjSizeB;

			// The names are copied into a new array, so later changes to the caller's array do not
			// affect paging.
			m_glist = new string[iGlyphNames.Length];
			for ( int i = 0; i < iGlyphNames.Length; i++ )
			{
				m_glist[i] = iGlyphNames[i];
			}
			m_mode = iMode;

			// Runs last, after the fields that Load and showDetail read have been set.
			InitializeComponent();
		}

		/// <summary>
		/// Formロード時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormDetails_Load(object sender, EventArgs e)
		{
			Icon = MelvavelUtility.GetMelvavelIcon1();

			pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			panel1.AutoScroll = true;

			switch ( m_mode )
			{
				case MODE.RUIJI:
					// Only the mode-specific part of the designer title is replaced; LIST keeps
					// the title as designed.
					this.Text = this.Text.Replace("詳細情報", "類似文字表示");
					break;
				case MODE.YOMIONAJI:
					this.Text = this.Text.Replace("詳細情報", "同じ読みの文字表示");
					break;
			}

			// Paging always starts at the first glyph, whatever m_page held before.
			m_page = 1;
			showDetail();
		}

		/// <summary>
		/// 前へ ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonBack_Click(object sender, EventArgs e)
		{
			// Keeps m_page within 1..m_glist.Length, so m_glist[m_page - 1] stays in range.
			if ( buttonBack.Visible && m_page > 1 )
			{
				m_page--;
				showDetail();
			}
		}

		/// <summary>
		/// 次へボタン クリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonNext_Click(object sender, EventArgs e)
		{
			if ( buttonNext.Visible && m_page < m_glist.Length )
			{
				m_page++;
				showDetail();
			}
		}

		/// <summary>
		/// リサイズ開始
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormDetails_ResizeBegin(object sender, EventArgs e)
		{
			// The panel stays hidden while the user drags; Redraw shows it again at ResizeEnd with
			// an image fitted to the final size.
			panel1.Visible = false;
		}

		/// <summary>
		/// リサイズ終了
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormDetails_ResizeEnd(object sender, EventArgs e)
		{
			Redraw();
		}

		/// <summary>
		/// ウインドウメッセージ
		/// </summary>
		/// <remarks>最大化、元に戻す時に再描画が必要</remarks>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			const int WM_SYSCOMMAND = 0x112;
			const int SC_RESTORE = 0xF120;
			const int SC_MAXIMIZE = 0xF030;

			if ( m.Msg == WM_SYSCOMMAND )
			{
				// 最大化/元に戻す
				int iSysCommand = m.WParam.ToInt32() & 0xFFF0;
				switch ( iSysCommand )
				{
					case SC_RESTORE:
						// The base handler runs first so the window has its new size before Redraw
						// measures panel1.
						base.WndProc(ref m);
						Redraw();
						return;
					case SC_MAXIMIZE:
						base.WndProc(ref m);
						Redraw();
						return;
					default:
						break;
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// グリフイメージを再描画
		/// </summary>
		protected void Redraw()
		{
			// The old bitmap is disposed before it is replaced, because each render creates a new
			// image.
			if ( pictureBox1.Image != null )
			{
				pictureBox1.Image.Dispose();
			}
			int iFont = Program.FontAB(m_glist[m_page - 1]);
			// The image is square, with its side set by the panel's shorter dimension; for
			// example, a 360x300 panel gives 300. FontAB returning 0 selects the first size, and
			// any other value selects the second.
			pictureBox1.Image = Program.makeGlyphImg(m_dbu, m_glist[m_page - 1], Math.Min(panel1.Width, panel1.Height), iFont == 0 ? m_mjSizeA : m_mjSizeB, true, null);
			pictureBox1.Refresh();
			// Undoes the hiding done in FormDetails_ResizeBegin.
			panel1.Visible = true;
		}

		/// <summary>
		/// 類似文字を検索
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ruijiToolStripMenuItem_Click(object sender, EventArgs e)
		{
			showRuiji();
		}

		/// <summary>
		/// Clicking the split button's main part runs the same search as the similar-character menu
		/// item.
		/// </summary>
		private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
		{
			showRuiji();
		}

		/// <summary>
		/// 同じ読みの文字検索
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void yomiOnajiToolStripMenuItem_Click(object sender, EventArgs e)
		{
			showYomiOnaji();
		}

		/// <summary>
		/// 1件目へ移動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toTopToolStripMenuItem_Click(object sender, EventArgs e)
		{
			m_page = 1;
			showDetail();
		}

		/// <summary>
		/// 最終へ移動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toLastToolStripMenuItem_Click(object sender, EventArgs e)
		{
			m_page = m_glist.Length;
			showDetail();
		}

		/// <summary>
		/// 漢字情報クリップボード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The copy actions are carried out by the parent list; with no parent, they do
			// nothing.
			if ( m_parent == null )
			{
				return;
			}
			m_parent.copyInfo(m_glist[m_page - 1]);
		}

		/// <summary>
		/// 漢字イメージをクリップボード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ImgCopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if ( m_parent == null )
			{
				return;
			}
			m_parent.copyImage(m_glist[m_page - 1]);
		}

		/// <summary>
		/// The reading list from the current glyph's yomiList column. showDetail sets it, and
		/// showYomiOnaji uses it to seed the reading selector. When it is empty, that search
		/// reports no match.
		/// </summary>
		private string m_saveYomiList = "";

		/// <summary>
		/// SQL文字列リテラル用にエスケープ
		/// </summary>
		/// <param name="iValue"></param>
		/// <returns></returns>
		private static string EscapeSql(string iValue)
		{
			// Doubles each single quote so a value can sit inside a quoted literal; for example,
			// a'b becomes a''b. Null becomes an empty string.
			return iValue == null ? "" : iValue.Replace("'", "''");
		}

		/// <summary>
		/// 詳細表示または再描画
		/// </summary>
		protected void showDetail()
		{
			string iGlyphName = m_glist[m_page - 1];
			// A null table stops the method before any controls change, so the previous page stays
			// on screen.
			DataTable dt = m_dbu.EasySelectToDataTable("mojiinfo", "glyphName = '" + EscapeSql(iGlyphName) + "'", "");
			if ( dt == null )
			{
				return;
			}

			this.labelGlyphName.Text = iGlyphName;
			// For example, page 3 of 10 shows "3/10 頁".
			this.toolStripStatusLabelPage.Text = m_page.ToString() + "/" + m_glist.Length.ToString() + " 頁";
			// The navigation buttons and first/last menu items are enabled or hidden according to
			// the position, matching the guards in the click handlers.
			this.buttonBack.Visible = m_page > 1;
			this.buttonNext.Visible = m_page < m_glist.Length;

			this.toTopToolStripMenuItem.Enabled = m_page > 1;
			this.toLastToolStripMenuItem.Enabled = m_page < m_glist.Length;

			//文字情報
			m_saveYomiList = "";
			if ( dt != null )
			{
				m_saveYomiList = dt.Rows[0]["yomiList"].ToString();
			}

			// Stored so that showRuiji can look up similar characters for this glyph.
			m_ucs = dt.Rows[0]["ucs"].ToString();
			this.listBox1.SetDatas(dt == null ? null : dt.Rows[0]);
			if ( dt != null )
			{
				dt.Dispose();
			}
			// Radical entries from the previous page are cleared before this page's entries are
			// added.
			this.listBox1.ResetBusyuData();

			//部首
			if ( dt != null )
			{
				if ( dt.Rows[0]["busyuNo"].ToString().Length > 0 )
				{
					// busyuNo is placed in the condition unquoted, as a number; the matching rows
					// come back ordered by seq.
					DataTable dtBusyu = m_dbu.EasySelectToDataTable("busyu", "code=" + dt.Rows[0]["busyuNo"].ToString(), "seq");
					if ( dtBusyu != null )
					{
						for ( int i = 0; i < dtBusyu.Rows.Count; i++ )
						{
							// The image column holds Base64 text, which is decoded to bytes for
							// the list box.
							this.listBox1.SetBusyuData(Convert.FromBase64String(dtBusyu.Rows[i]["image"].ToString()), dtBusyu.Rows[i]["name"].ToString());
						}
						dtBusyu.Dispose();
						dtBusyu = null;
					}
				}
			}
			this.listBox1.Invalidate();	// the list was drawn before its radicals changed

			// グリフ
			int iFont = Program.FontAB(iGlyphName);
			if ( pictureBox1.Image != null )
			{
				pictureBox1.Image.Dispose();
			}
			// Same rendering as Redraw, repeated here so a page change updates the image without
			// waiting for a resize.
			pictureBox1.Image = Program.makeGlyphImg(m_dbu, iGlyphName, Math.Min(panel1.Width, panel1.Height), iFont == 0 ? m_mjSizeA : m_mjSizeB, true, null);
			pictureBox1.Refresh();
		}

		/// <summary>
		/// Gives callers access to this form's tooltip component.
		/// </summary>
		public System.Windows.Forms.ToolTip GetToolTip()
		{
			return toolTip1;
		}


		/// <summary>
		/// 類似文字を見つける
		/// </summary>
		protected void showRuiji()
		{
			// The shared list is rebuilt on each search.
			m_glyphList.Clear();
			string tSQL = "select count(*) as cnt from ruiji where ucs = '" + EscapeSql(m_ucs) + "'";
			int iCnt = m_dbu.GetRowCount(tSQL);
			if ( iCnt > 0 )
			{
				Cursor.Current = Cursors.WaitCursor;
				// The current glyph goes first, so a result that contains only this glyph means no
				// similar character was found.
				m_glyphList.Add(m_glist[m_page - 1]);
				DataTable dt = m_dbu.EasySelectToDataTable("ruiji", "ucs = '" + EscapeSql(m_ucs) + "'", "") ?? new DataTable();
				DataTable dt2 = null;
				foreach ( DataRow dr in dt.Rows )
				{
					string iUcs = dr["ucs2"].ToString();
					// Each similar code point in ucs2 is mapped through ucsMap to all its glyph
					// names, and AddGlyphList drops any name already collected.
					dt2 = m_dbu.EasySelectToDataTable("ucsMap", "ucs = '" + EscapeSql(iUcs) + "'", "");
					if ( dt2 != null )
					{
						for ( int iRow2 = 0; iRow2 < dt2.Rows.Count; iRow2++ )
						{
							AddGlyphList(dt2.Rows[iRow2]["glyphName"].ToString());
						}
						dt2.Dispose();
					}
				}
				dt.Dispose();
				dt = null;
				Cursor.Current = Cursors.Default;
				// For example, if the current glyph A gains similar glyphs B and C, the condition
				// becomes glyphName='A' or glyphName='B' or glyphName='C', and results are ordered
				// by mj.ucs.
				if ( m_glyphList.Count > 1 )
				{
					string[] glist = new string[m_glyphList.Count];
					string iYomiWhere = "";
					for ( int i = 0; i < m_glyphList.Count; i++ )
					{
						glist[i] = m_glyphList[i];
						if ( iYomiWhere != "" )
						{
							iYomiWhere += " or ";
						}
						iYomiWhere += "glyphName='" + EscapeSql(m_glyphList[i]) + "'";
					}
					showRefind("where " + iYomiWhere, "mj.ucs", glist, MODE.RUIJI, Settings.Default.isRuijiRefindDetail);
				}
				else
				{
					// Reset to zero so the shared not-found message below is shown.
					iCnt = 0;
				}
			}
			if ( iCnt == 0 )
			{
				MsgBox.Show(this, "類似の文字は見つかりません。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// 同じ読みの文字を見つける
		/// </summary>
		protected void showYomiOnaji()
		{
			m_glyphList.Clear();
			int iCnt = 0;
			string iSQLwhere = "";

			if ( m_saveYomiList.Length > 0 )
			{
				FormYomiSelecter frm = new FormYomiSelecter(m_saveYomiList);
				if ( frm.ShowDialog() == DialogResult.OK )
				{
					Cursor.Current = Cursors.WaitCursor;
					// The condition from FormYomiSelecter filters the yomi table. DISTINCT gives
					// one row per ucs, and the inner join keeps only the mojiinfo rows that share
					// a selected reading.
					iSQLwhere = "inner join (select DISTINCT ucs from yomi where " + frm.YomiWhere;
					iSQLwhere += ") as ym on mj.ucs = ym.ucs ";
					string tSQL = "select count(*) as cnt from mojiinfo as mj " + iSQLwhere;
					iCnt = m_dbu.GetRowCount(tSQL);
					// Glyph names are fetched only when the result opens as a detail form; a
					// FormList receives the join clause instead.
					if ( iCnt > 0 && Settings.Default.isYomiRefindDetail )
					{
						//再検索
						tSQL = "select mj.glyphName from mojiinfo as mj " + iSQLwhere;
						DataTable dt = m_dbu.EasySelectToDataTable(tSQL);
						if ( dt != null )
						{
							foreach ( DataRow dr in dt.Rows )
							{
								m_glyphList.Add(dr["glyphName"].ToString());
							}
							dt.Dispose();
							dt = null;
						}
					}
					Cursor.Current = Cursors.Default;
				}
				else
				{
					// Cancelling the selector returns quietly, with no not-found message.
					return;
				}
			}
			// A single match is treated the same as none.
			if ( iCnt > 1 )
			{
				string[] glist = new string[m_glyphList.Count];
				for ( int i = 0; i < m_glyphList.Count; i++ )
				{
					glist[i] = m_glyphList[i];
				}
				showRefind(iSQLwhere, "glyphName", glist, MODE.YOMIONAJI, Settings.Default.isYomiRefindDetail);
			}
			else
			{
				MsgBox.Show(this, "同じ読みの文字は見つかりません。", "通知", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// 再検索
		/// </summary>
		/// <param name="iWhere"></param>
		/// <param name="iOrder"></param>
		/// <param name="iGlyphNames"></param>
		/// <param name="iMode"></param>
		/// <param name="iIsDetail"></param>
		private void showRefind(string iWhere, string iOrder, string[] iGlyphNames, MODE iMode, bool iIsDetail)
		{
			// The detail branch pages over the collected names and ignores iWhere and iOrder. The
			// list branch rebuilds the query from iWhere and iOrder and ignores the names.
			if ( iIsDetail)
			{
				FormDetails newDetail = new FormDetails(m_parent, m_mjSizeA, m_mjSizeB, iGlyphNames, iMode);
				newDetail.Show();
			}
			else
			{
				FormList newFormList = new FormList(iWhere, iOrder, iMode);
				newFormList.Show();
			}
		}


		/// <summary>
		/// A linear scan that skips names already in m_glyphList, so the first-seen order is kept
		/// and each name appears once.
		/// </summary>
		protected void AddGlyphList(string iGlyph)
		{
			bool isListed = false;
			foreach ( string buf in m_glyphList )
			{
				if ( buf.CompareTo(iGlyph) == 0 )
				{
					isListed = true;
					break;
				}
			}
			if ( !isListed )
			{
				m_glyphList.Add(iGlyph);
			}
		}


		/// <summary>
		/// Closing
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Radical data and the collected glyph names are released before the base class closes
			// the form.
			listBox1.ResetBusyuData();
			m_glyphList.Clear();
			base.OnClosing(e);
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-style layout. It wires the Load and resize events, the menu and button
		/// handlers, and the two context menus: one copies character information from the list, the
		/// other copies the image.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDetails));
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelPage = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
			this.toTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toLastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.yomiOnajiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ruijiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ImgCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonBack = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.labelGlyphName = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.listBox1 = new KjUnihanFinder.MjListBox();
			this.statusStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.contextMenuStrip2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelPage,
            this.toolStripSplitButton1,
            this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 371);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(695, 24);
			this.statusStrip1.TabIndex = 0;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabelPage
			// 
			this.toolStripStatusLabelPage.AutoSize = false;
			this.toolStripStatusLabelPage.BorderSides = ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelPage.Margin = new System.Windows.Forms.Padding(2, 3, 0, 2);
			this.toolStripStatusLabelPage.Name = "toolStripStatusLabelPage";
			this.toolStripStatusLabelPage.Size = new System.Drawing.Size(80, 19);
			this.toolStripStatusLabelPage.Text = "0/0 件";
			this.toolStripStatusLabelPage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripSplitButton1
			// 
			this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toTopToolStripMenuItem,
            this.toLastToolStripMenuItem,
            this.yomiOnajiToolStripMenuItem,
            this.ruijiToolStripMenuItem});
			this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
			this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripSplitButton1.Margin = new System.Windows.Forms.Padding(2, 2, 0, 0);
			this.toolStripSplitButton1.Name = "toolStripSplitButton1";
			this.toolStripSplitButton1.Size = new System.Drawing.Size(72, 22);
			this.toolStripSplitButton1.Text = "類似文字";
			this.toolStripSplitButton1.ButtonClick += new System.EventHandler(this.toolStripSplitButton1_ButtonClick);
			// 
			// toTopToolStripMenuItem
			// 
			this.toTopToolStripMenuItem.Name = "toTopToolStripMenuItem";
			this.toTopToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
			this.toTopToolStripMenuItem.Text = "先頭へ移動";
			this.toTopToolStripMenuItem.Click += new System.EventHandler(this.toTopToolStripMenuItem_Click);
			// 
			// toLastToolStripMenuItem
			// 
			this.toLastToolStripMenuItem.Name = "toLastToolStripMenuItem";
			this.toLastToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
			this.toLastToolStripMenuItem.Text = "最終へ移動";
			this.toLastToolStripMenuItem.Click += new System.EventHandler(this.toLastToolStripMenuItem_Click);
			// 
			// yomiOnajiToolStripMenuItem
			// 
			this.yomiOnajiToolStripMenuItem.Name = "yomiOnajiToolStripMenuItem";
			this.yomiOnajiToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
			this.yomiOnajiToolStripMenuItem.Text = "同じ読みの文字を検索...";
			this.yomiOnajiToolStripMenuItem.Click += new System.EventHandler(this.yomiOnajiToolStripMenuItem_Click);
			// 
			// ruijiToolStripMenuItem
			// 
			this.ruijiToolStripMenuItem.Name = "ruijiToolStripMenuItem";
			this.ruijiToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
			this.ruijiToolStripMenuItem.Text = "類似文字を検索...";
			this.ruijiToolStripMenuItem.Click += new System.EventHandler(this.ruijiToolStripMenuItem_Click);
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.ForeColor = System.Drawing.Color.Salmon;
			this.toolStripStatusLabel1.Margin = new System.Windows.Forms.Padding(20, 3, 0, 2);
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(404, 19);
			this.toolStripStatusLabel1.Text = "漢字イメージ右クリック「イメージをコピー」でクリップボードにコピー";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Location = new System.Drawing.Point(328, 7);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(360, 360);
			this.panel1.TabIndex = 5;
			// 
			// pictureBox1
			// 
			this.pictureBox1.ContextMenuStrip = this.contextMenuStrip2;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(223, 186);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ImgCopyToolStripMenuItem});
			this.contextMenuStrip2.Name = "contextMenuStrip1";
			this.contextMenuStrip2.Size = new System.Drawing.Size(215, 26);
			// 
			// ImgCopyToolStripMenuItem
			// 
			this.ImgCopyToolStripMenuItem.Name = "ImgCopyToolStripMenuItem";
			this.ImgCopyToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
			this.ImgCopyToolStripMenuItem.Text = "漢字イメージをコピー(&C)";
			this.ImgCopyToolStripMenuItem.Click += new System.EventHandler(this.ImgCopyToolStripMenuItem_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(188, 26);
			// 
			// CopyToolStripMenuItem
			// 
			this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
			this.CopyToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
			this.CopyToolStripMenuItem.Text = "漢字情報をコピー(&I)";
			this.CopyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.Location = new System.Drawing.Point(233, 7);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(89, 31);
			this.buttonNext.TabIndex = 3;
			this.buttonNext.Text = "次頁へ(&N) ≫";
			this.buttonNext.UseVisualStyleBackColor = true;
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonBack
			// 
			this.buttonBack.Location = new System.Drawing.Point(138, 7);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Size = new System.Drawing.Size(89, 31);
			this.buttonBack.TabIndex = 2;
			this.buttonBack.Text = "≪ 前頁へ(&B)";
			this.buttonBack.UseVisualStyleBackColor = true;
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font("MS UI Gothic", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.label1.Location = new System.Drawing.Point(4, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "漢字番号:";
			// 
			// labelGlyphName
			// 
			this.labelGlyphName.Font = new Font("ＭＳ ゴシック", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.labelGlyphName.Location = new System.Drawing.Point(65, 16);
			this.labelGlyphName.Name = "labelGlyphName";
			this.labelGlyphName.Size = new System.Drawing.Size(67, 12);
			this.labelGlyphName.TabIndex = 1;
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 3000;
			this.toolTip1.InitialDelay = 200;
			this.toolTip1.ReshowDelay = 100;
			// 
			// listBox1
			// 
			this.listBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top 
						| AnchorStyles.Bottom 
						| AnchorStyles.Left)));
			this.listBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listBox1.ContextMenuStrip = this.contextMenuStrip1;
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.listBox1.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(6, 45);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(314, 323);
			this.listBox1.TabIndex = 4;
			// 
			// FormDetails
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(695, 395);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.labelGlyphName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonBack);
			this.MinimumSize = new System.Drawing.Size(500, 220);
			this.Name = "FormDetails";
			this.Text = "KjUnihanFinder [詳細情報]";
			this.Load += new System.EventHandler(this.FormDetails_Load);
			this.ResizeBegin += new System.EventHandler(this.FormDetails_ResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.FormDetails_ResizeEnd);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.contextMenuStrip2.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
