/*
 * Shows a scrollable page of private-use glyphs from a MELVAVEL file and lets the user copy,
 * paste, delete, undo and redo single glyphs. Loading is deferred: Load posts USER_INIT, and its
 * handler picks and opens the file, backs it up to a temp folder, builds the undo stream and makes
 * the window visible. Any failure there posts USER_EXIT, which reports m_ErrMessage and closes.
 * MakeMelvavelList renders one page into m_bitmap, and Paint overlays the glyphs the undo stream
 * lists as changed. Context-menu edits go through MelvavelUpdate, which logs undo before writing,
 * and closing can restore the backup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

using TorleVio.Dev.Common;		// for MELVAVEL-File

namespace MelvavelEditor
{
	public class FormMelvavelEditor : Form
	{
		/// <summary>
		/// Each page holds CONS_COLS × CONS_PAGEROWS = 800 codes, so the eight comboBoxPage entries
		/// cover E000 to F8FF (8 × 800 = 0x1900 codes).
		/// </summary>
		private const int	CONS_COLS = 8;
		private const int	CONS_PAGEROWS = 100;
		private const int	CONS_INITLINES = 5;
		/// <summary>
		/// Cell geometry is shared by MakeMelvavelList, Mousepos2code and Paint: CONS_GAP pixels
		/// between cells and a CONS_THEIGHT-pixel label band above each glyph.
		/// </summary>
		private const int	CONS_GAP = 2;
		private const int	CONS_THEIGHT = 18;
		private const string CONS_FONT = "ＭＳ ゴシック";
		private const int	CONS_FONTSIZE  = 14;

		private const string _APPL_MUTEX_MELVAVEL = "_ECMEDITOR_APPLICATION_TAG";

		/// <summary>
		/// Static and reassigned during USER_INIT: the system temp path replaces it when that
		/// exists; otherwise this folder under the executable is created and used.
		/// </summary>
		private static string	TEMP_PATH = Path.GetDirectoryName(Application.ExecutablePath) + "\\temp";
		/// <summary>
		/// Both names get a fresh GUID prepended at USER_INIT, so the backup becomes
		/// "&lt;guid&gt;.bak". OnClosed builds the same paths to restore and delete the files.
		/// </summary>
		private static string	BACKUP_FILENAME = ".bak";
		private static string	UNDO_FILENAME = ".undo";

		/// <summary>
		/// System-menu positions where OnCreateControl inserts Undo and Redo. UndoEnable and
		/// RedoEnable gray the items by these positions, so they must match the insert order.
		/// </summary>
		private const uint UNDO_MENU_NO				= 6U;
		private const uint REDO_MENU_NO				= 7U;
		private const uint MENU_UNDO				= 0x9998U;		// 39320
		private const uint MENU_REDO				= 0x9999U;		// 39321

		private const int	WM_SYSCOMMAND			= 0x0112;
		private const int	USER_INIT				= 0x0410;	// Mono uses WM_USER+1 as WM_MOUSE_ENTER
		private const int	USER_EXIT				= 0x0402;
		private const int	USER_MAKELIST			= 0x0409;

		private const uint	MIIM_ID					= 0x0002U;
		private const uint	MIIM_STRING				= 0x0040U;
		private const uint	MIIM_FTYPE				= 0x0100U;
		private const uint	MFT_STRING				= 0x0000U;
		private const uint	MFT_SEPARATOR			= 0x0800U;
		private const uint	MF_BYPOSITION			= 0x0400U;
		private const uint	MF_GRAYED				= 0x0001U;

		private const char	EUDC_FIRST				= '\uE000';
		private const char	EUDC_LAST				= '\uF8FF';
		private const string	EUDCEDIT_MODULE		= "EudcEditor.exe";
		private const string	ARG_DELIMITER		= "|";

		/// <summary>
		/// Image of the current page, rebuilt only by MakeMelvavelList; edits made in between show
		/// through the overlay drawn in pictureBox1_Paint.
		/// </summary>
		private Bitmap			m_bitmap;
		private MelvavelStream		m_ist;
		private UndoRedoStream	m_undo;

		private string	m_ErrMessage = "";
		private string	m_EudcPath = "";
		/// <summary>
		/// When true, cell labels show the value from MelvavelUtility.Unicode2Sjis instead of the
		/// Unicode code; Tab toggles it.
		/// </summary>
		private bool	m_isSjis = false;


		/// <summary>
		/// True until the first MakeMelvavelList call sizes the picture box and the window.
		/// </summary>
		private bool m_is1St = true;
		/// <summary>
		/// Code under the last right-click; the Copy, Paste and Delete handlers all act on it.
		/// </summary>
		private char	m_currentCode;
		private bool	m_dirty;
		/// <summary>
		/// Set when the user answers No on closing; OnClosed then copies the backup over the file.
		/// </summary>
		private bool	m_rollback;

		private IContainer			components;
		private Label				labelInfo;
		private ToolTip				toolTip1;
		private ContextMenuStrip	contextMenuStrip1;
		private ToolStripMenuItem	ToolStripMenuItemCopy;
		private ComboBox			comboBoxPage;
		private Label				label1;
		private PictureBox			pictureBox1;
		private Panel				panel1;
		private ToolStripMenuItem	ToolStripMenuItemPaste;
		private ToolStripMenuItem	ToolStripMenuItemDel;

		public FormMelvavelEditor( string iPath )
		{
			m_EudcPath		= iPath;
			InitializeComponent();
		}

		private void FormMelvavelEditor_Load( object sender, EventArgs e )
		{

			// Posted rather than run here, so the file dialog and loading run from the message
			// loop after Load returns. The form stays at the designer's Opacity 0 until that
			// succeeds.
			Api.PostMessage( this.Handle, (uint)USER_INIT, IntPtr.Zero, IntPtr.Zero ); 
			Icon	=	MelvavelUtility.GetMelvavelIcon1();
		}

		protected override void	OnCreateControl()
		{
			base.OnCreateControl();
			// Inserts by position a separator at 5, then Undo at UNDO_MENU_NO and Redo at
			// REDO_MENU_NO. Their IDs come back to WndProc as WM_SYSCOMMAND.
			IntPtr		hMenu = Api.GetSystemMenu( this.Handle, false );
			Api.MENUITEMINFO	menuitemInfo = new Api.MENUITEMINFO();
			menuitemInfo.cbSize = (uint)Marshal.SizeOf( menuitemInfo );
			menuitemInfo.fMask = MIIM_FTYPE;
			menuitemInfo.fType = MFT_SEPARATOR;
			menuitemInfo.wID = 0;
			menuitemInfo.dwTypeData = "";
			Api.InsertMenuItem( hMenu, 5, true, ref menuitemInfo );
			menuitemInfo.fMask = MIIM_ID | MIIM_STRING;
			menuitemInfo.fType = MFT_STRING;
			menuitemInfo.wID = MENU_UNDO;
			menuitemInfo.dwTypeData = "元に戻す(&Z)\tCtrl+Z";
			Api.InsertMenuItem( hMenu, UNDO_MENU_NO, true, ref menuitemInfo );
			menuitemInfo.fMask = MIIM_ID | MIIM_STRING;
			menuitemInfo.fType = MFT_STRING;
			menuitemInfo.wID = MENU_REDO;
			menuitemInfo.dwTypeData = "やり直し(&Y)\tCtrl+Y";
			Api.InsertMenuItem( hMenu, REDO_MENU_NO, true, ref menuitemInfo );
		}

		// カスタムメニューの処理を追加。
		protected override void WndProc( ref Message m )
		{
			// The low 16 bits of WParam carry the menu ID. Every branch still falls through to
			// base.WndProc at the end.
			if ( m.Msg == WM_SYSCOMMAND ) {
				if ( ( (m.WParam.ToInt32() & 0x0FFFF) ) == MENU_UNDO ) {
					OnUndo();
				}else if ( ( (m.WParam.ToInt32() & 0x0FFFF) ) == MENU_REDO ) {
					OnRedo();
				}
			}else if ( m.Msg == USER_INIT ) {
				// Each failure below stores a message and posts USER_EXIT before returning, so the
				// window never becomes visible. Cancelling the dialog exits without a message.
				IntPtr	thisWind = this.Handle;

				// ウィンドウのプロパティセットでカスタマイズOPENじゃないことを示す
				Api.SetProp( thisWind, _APPL_MUTEX_MELVAVEL, (System.IntPtr)1 );

				// ECMファイルのパス取得
				if ( m_EudcPath == "" ) {
					OpenFileDialog	selDlg = new OpenFileDialog();
					selDlg.Filter = "ECMファイル(*.melvavel)|*.melvavel";
					selDlg.Title = "「MELVAVEL」外字管理ファイルを選択してください";
					if ( selDlg.ShowDialog( this ) == DialogResult.OK ) {
						m_EudcPath= selDlg.FileName;
					}else {
						Api.PostMessage( thisWind, (uint)USER_EXIT, IntPtr.Zero, IntPtr.Zero ); 
						return;
					}
				}
				if ( !File.Exists( m_EudcPath ) ) {
					m_ErrMessage = m_EudcPath + "\n"
							+ "外字管理ファイルが存在しません。\n正しい外字管理ファイルを指定して下さい。";
					Api.PostMessage( thisWind, (uint)USER_EXIT, IntPtr.Zero, IntPtr.Zero ); 
					return;
				}
				String	msg = m_EudcPath;
				// Shortens the title by replacing the per-user app-data folder with a fixed word.
				msg = msg.Replace( Application.LocalUserAppDataPath, "LocalUserAppDataPath" );
				Text = Text + "  [" + msg + "]";

				//	外字登録ファイルからのロード
				m_ist = new MelvavelStream( m_EudcPath, Def.DEFAULT_BITMAPSIZE, true );
				if ( !m_ist.beSet ) {
					m_ErrMessage = m_EudcPath + "\n"
							+ "外字管理ファイルのオープンに失敗しました。" + "\n"
							+ "詳細" + "：" + m_ist.ErrMessage;
					Api.PostMessage( thisWind, (uint)USER_EXIT, IntPtr.Zero, IntPtr.Zero ); 
					return;
				}

				// 一時フォルダのチェック
				string	wk_path = Path.GetTempPath();
				if ( !Directory.Exists( wk_path ) ) {
					if ( !Directory.Exists( TEMP_PATH ) ) {
						Directory.CreateDirectory( TEMP_PATH );
					}
				}else {
					TEMP_PATH = wk_path;
				}

				// 関連ファイル名にGUIDを付加する（複数同時起動対応）
				Guid	guid = Guid.NewGuid();
				BACKUP_FILENAME = guid + BACKUP_FILENAME;
				UNDO_FILENAME = guid + UNDO_FILENAME;

				// 元ファイルのコピー
				try {
					// A rollback on close restores this copy, so the editor refuses to open when
					// the copy cannot be made.
					File.Copy( m_EudcPath, TEMP_PATH + "\\" + BACKUP_FILENAME, true );
				}catch ( Exception ex ) {
					m_ErrMessage = BACKUP_FILENAME + "\n"
							+ "バックアップファイルが作成できません。" + "\n"
							+ "詳細" + "：" + ex.Message.ToString();
					Api.PostMessage( thisWind, (uint)USER_EXIT, IntPtr.Zero, IntPtr.Zero ); 
					return;
				}

				// 表示しくみ作り
				ShowInfo();
				// Setting the index fires comboBoxPage_SelectedIndexChanged, which renders page 0
				// and, on this first call, also sizes the window.
				comboBoxPage.SelectedIndex = 0;				// リフレッシュ

				UndoEnable = false;
				RedoEnable = false;
				// Created last, so m_undo stays null if any step above fails. MelvavelUpdate,
				// OnUndo, OnRedo and Paint all check for that.
				m_undo = new UndoRedoStream( TEMP_PATH + "\\" + UNDO_FILENAME, m_ist.BitmapSize );
				Opacity = 100;

			}else if ( m.Msg == USER_EXIT ) {
				IntPtr	thisWind = this.Handle;
				// Removes the window property set at USER_INIT before the form closes.
				Api.RemoveProp( thisWind, _APPL_MUTEX_MELVAVEL );
				if ( m_ErrMessage != "" ) {
					MsgBox.Show( this, m_ErrMessage, "エラー",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				Close();
			}else if ( m.Msg == USER_MAKELIST ) {
				// Rebuilds the page image, repaints it and marks the file changed.
				MakeMelvavelList( comboBoxPage.SelectedIndex );
				pictureBox1.Invalidate();
				SetDirty();
			}

			base.WndProc( ref m );
		}

		//	方向キー対応
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData ) {
			// Ctrl+Z and Ctrl+Y are handled here before any child control sees them; returning
			// true consumes the key.
			if ( keyData == ( Keys.Z | Keys.Control ) ) {
				OnUndo();
				return	true;
			}
			if ( keyData == ( Keys.Y | Keys.Control ) ) {
				OnRedo();
				return	true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}

		private void comboBoxPage_SelectedIndexChanged( object sender, EventArgs e )
		{
			MakeMelvavelList( comboBoxPage.SelectedIndex );
		}

		private void pictureBox1_MouseEnter( object sender, EventArgs e )
		{
			panel1.Focus();
		}

		// リフレッシュ
		protected override void OnKeyUp( KeyEventArgs e )
		{
			// KeyPreview is on, so these keys reach the form from any child; 0x09 is Tab and 0x74
			// is F5. Both rebuild the page image, and Tab first flips m_isSjis.
			if ( e.KeyValue == 0x009 ) {
				m_isSjis = m_isSjis ? false : true;
				MakeMelvavelList( comboBoxPage.SelectedIndex );			// TABキー
				pictureBox1.Invalidate();
			}else if ( e.KeyValue == 0x0074 ) {						// F5
				MakeMelvavelList( comboBoxPage.SelectedIndex );			// リストアップ再描画
				pictureBox1.Invalidate();
			}
		}

		/////////////////
		// 外字編集プログラムLinchpin
		private void pictureBox1_DoubleClick( object sender, EventArgs e )
		{
			Point	mousePoint = pictureBox1.PointToClient( Cursor.Position );
			string	wk_stCode = "";
			// The external editor must sit next to this executable; otherwise a double-click does
			// nothing.
			string	Program = Application.StartupPath + "\\" + EUDCEDIT_MODULE;
			if ( !File.Exists( Program ) ) {
				return;
			}

			try {
				char uniCode = Mousepos2code(mousePoint.X, mousePoint.Y);
				// Only codes inside E000–F8FF launch the editor. The argument joins the file path
				// and the hex code with ARG_DELIMITER, as in path|E333, and passes through
				// MakeLiteralPath.
				if ( EUDC_FIRST <= uniCode && EUDC_LAST >= uniCode ) {
					wk_stCode = Convert.ToString( Mousepos2code(mousePoint.X, mousePoint.Y), 16 ).ToUpper();
					string	arg = MelvavelUtility.MakeLiteralPath( m_EudcPath + ARG_DELIMITER + wk_stCode );
					Process.Start( Program , arg );
				}
			}catch ( Exception ex ) {
				MsgBox.Show( this, "コード" + "：" + wk_stCode + "\n"
						+ "外字編集プログラム起動に失敗しました。" + "\n"
						+ "詳細" + "：" + ex.Message.ToString(),
						"エラー",
						MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		#region Context

		private void pictureBox1_MouseDown( object sender, MouseEventArgs e )
		{
			// Nothing can be edited before USER_INIT has loaded the file.
			if ( m_ist == null ) {
				return;
			}

			// 右クリック判定
			if ( e.Button != MouseButtons.Right ) {
				return;
			}

			char	unicode = Mousepos2code( e.X, e.Y );
			m_currentCode = unicode;
			bool	isOnEudc = m_ist.ValidCode( unicode );		// 範囲外かどうか
			ToolStripMenuItemCopy.Enabled = isOnEudc;
			ToolStripMenuItemDel.Enabled = isOnEudc;


			// contextMenuStrip1の表示位置を調整
			contextMenuStrip1.Show( pictureBox1.PointToScreen( e.Location ) );


			////////////////////////
			// コピーメニューのビットマップ作成（外字かどうか判断がさらに必要）
			Bitmap	bitmap = new Bitmap( m_ist.BitmapSize, m_ist.BitmapSize );
			// Copy and Delete get preview icons only when the code is valid and GetBitmap returns
			// a positive status; otherwise both icons are cleared. Each old icon is disposed
			// before it is replaced.
			if ( ( isOnEudc ) && ( m_ist.GetBitmap( unicode , ref bitmap ) > 0 ) ) {
				if ( ToolStripMenuItemCopy.Image != null ) {
					ToolStripMenuItemCopy.Image.Dispose();
				}
				ToolStripMenuItemCopy.Image = bitmap.Clone() as Bitmap;

				// 削除用は×のマーク付き
				// A full-colour copy: Graphics cannot draw on the 1bpp glyph, and libgdiplus's Clone
				// keeps the indexed format whatever format it is asked for.
				Bitmap	wk = new Bitmap( bitmap );	// contextMenuStrip1でなんかNG。。
				// A semi-transparent red X, inset 4 pixels from each corner, marks the Delete
				// preview.
				Brush	brush = new SolidBrush( Color.FromArgb( 120, Color.Red ) );
				Pen		p = new Pen( brush, 4.0f );
				Graphics g2 = Graphics.FromImage( wk );
				g2.DrawLine( p, 4, 4, bitmap.Width - 4, bitmap.Height - 4 );
				g2.DrawLine( p, bitmap.Width - 4 , 4 , 4 , bitmap.Height - 4 );
				p.Dispose();
				brush.Dispose();
				g2.Dispose();
				if ( ToolStripMenuItemDel.Image != null ) {
					ToolStripMenuItemDel.Image.Dispose();
				}
				ToolStripMenuItemDel.Image = wk.Clone() as Bitmap;
				wk.Dispose();
			}else {
				if ( ToolStripMenuItemCopy.Image != null ) {
					ToolStripMenuItemCopy.Image.Dispose();
				}
				ToolStripMenuItemCopy.Image = null;
				if ( ToolStripMenuItemDel.Image != null ) {
					ToolStripMenuItemDel.Image.Dispose();
				}
				ToolStripMenuItemDel.Image = null;
			}
			// The glyph buffer is released and reset to null so GetClipboardImg can fill it. The
			// same variable then holds the clipboard image, which is disposed at the end.
			bitmap.Dispose();
			bitmap = null;

			// クリップボードからビットマップを取得し貼り付けメニューのビットマップ作る
			if ( GetClipboardImg( ref bitmap ) ) {
				if ( ToolStripMenuItemPaste.Image != null ) {
					ToolStripMenuItemPaste.Image.Dispose();
				}
				ToolStripMenuItemPaste.Image = bitmap.Clone() as Bitmap;
				// Paste is enabled only when the clipboard held a bitmap, and this icon is the
				// data ToolStripMenuItemPaste_Click writes.
				ToolStripMenuItemPaste.Enabled = true;
			}else {
				if ( ToolStripMenuItemPaste.Image != null ) {
					ToolStripMenuItemPaste.Image.Dispose();
				}
				ToolStripMenuItemPaste.Image = null;
				ToolStripMenuItemPaste.Enabled = false;
			}
			if ( bitmap != null ) {
				bitmap.Dispose();
			}

			// contextMenuStrip1の表示位置を調整
			contextMenuStrip1.Show( pictureBox1.PointToScreen( e.Location ) );
		}

		//	コピーメニュー処理
		private void ToolStripMenuItemCopy_Click( object sender, EventArgs e )
		{
			// Monochrome
			Bitmap	wk = null;
			// The glyph source is the icon set at right-click, so Copy puts on the clipboard what
			// the menu showed.
			BmpUtil.TransformToMono( ToolStripMenuItemCopy.Image as Bitmap, ref wk );

			MemoryStream	strImg = new MemoryStream();
			MemoryStream	strImg2 = new MemoryStream();

			// DIBへは以下で一旦ファイルにして取得する。冗長だけど
			// DIBではfileHeaderは14
			wk.Save( strImg, System.Drawing.Imaging.ImageFormat.Bmp );
			// GetBuffer returns the stream's backing array, which can be longer than the data, so
			// strImg.Length bounds the copy. The write below starts at offset CONS_FONTSIZE, whose
			// value 14 equals the BMP file header length, and keeps the info header and the
			// pixels.
			byte[]	dat = strImg.GetBuffer();

			// Bitmap の 先頭14バイトが BMP ネイティブの fileheader ぽい？
			// だからデータ部分だけを抽出する
			strImg2.Write( dat, CONS_FONTSIZE, (int)strImg.Length - CONS_FONTSIZE );

			// クリップボードへコピー
			Clipboard.Clear();
			// The stream is stored under the DIB format name, a packed bitmap with no file header.
			Clipboard.SetData( "DeviceIndependentBitmap", strImg2 );
			strImg.Dispose();
			strImg2.Dispose();

			// あと始末
			if ( wk != null ) {
				wk.Dispose();
			}

		}

		//	貼り付けメニュー処理
		private void ToolStripMenuItemPaste_Click( object sender, EventArgs e )
		{
			if ( ToolStripMenuItemPaste.Image != null ) {
				Bitmap	bmp = ToolStripMenuItemPaste.Image.Clone() as Bitmap;
				// One bit per pixel, so a 24-pixel glyph packs into 24*24/8 = 72 bytes.
				int bmpSize = m_ist.BitmapSize * m_ist.BitmapSize / 8;
				byte[]	bmpData = new byte[bmpSize];

				// 書き込みビットマップ作成w
				for ( int i = 0 ; i < m_ist.BitmapSize ; i++ ) {
					for ( int j = 0 ; j < m_ist.BitmapSize ; j++ ) {
						// i is the x coordinate and j the y coordinate. Pixels brighter than
						// Def.BW_BRIGHTNESS set their bit true and darker ones set it false.
						if ( bmp.GetPixel( i, j ).GetBrightness() > Def.BW_BRIGHTNESS ) {
							BmpUtil.SetPixel( i, j, ref bmpData, true );
						}else {
							BmpUtil.SetPixel( i, j , ref bmpData, false );
						}
					}
				}
				bmp.Dispose();
				// The packed data is written to the code chosen at right-click.
				MelvavelUpdate( m_currentCode, ref bmpData );
			}
		}
		#endregion

		//	削除メニュー処理
		private void ToolStripMenuItemDel_Click( object sender, EventArgs e )
		{
			// A null bitmap tells MelvavelUpdate to delete the glyph.
			byte[]	bmpData = null;
			MelvavelUpdate( m_currentCode, ref bmpData );
		}


		///////////////////////
		private void SetDirty()
		{
			// Prefixes the title with '*' only on the first change, so repeated edits don't stack
			// asterisks.
			if ( !m_dirty ) {
				Text = "*" + Text;
			}
			m_dirty = true;
		}

		private void pictureBox1_Paint( object sender, PaintEventArgs e )
		{
			if ( m_bitmap != null ) {
				e.Graphics.DrawImage( m_bitmap, 0, 0, m_bitmap.Width, m_bitmap.Height );

				// Parses the page range from the combo text. "E000～E31F（F040～F46F）" splits into
				// E000, E31F and further parts, and only the first two are used. Text with neither
				// '～' nor '（' gives one part and throws.
				char[]	sep = { '～', '（' };
				string[]	ary = comboBoxPage.Text.Split( sep );
				if ( ary.Length >= 2 ) {
					char	begCode = (char)Convert.ToInt32( ary[0], 16 );
					char	endCode = (char)Convert.ToInt32( ary[1], 16 );

					char[]	cd = null;
					// Only codes the undo stream reports as updated are redrawn here, each tinted
					// translucent red, because m_bitmap still holds the page as it was last
					// rebuilt.
					if ( ( m_undo != null ) && ( m_undo.GetUpdateCodeList( ref cd ) ) > 0 ) {
						// ブラシ作り
						Brush	brush = new SolidBrush( Color.FromArgb( 50, Color.Red ) );
						foreach ( char c in cd ) {
							if ( begCode <= c && endCode >= c ) {
								Bitmap	bmp = null;
								// Any status above zero counts as a glyph. The bitmap is disposed
								// whether or not it was drawn.
								int	status = m_ist.GetBitmap( c, ref bmp );
								if ( status > 0 ) {
									// どのセルに表示すべきか
									Point	rowCol = Code2ColRow( begCode, c );
									int		x = rowCol.X * m_ist.BitmapSize + rowCol.X*CONS_GAP;
									// This uses the same layout as MakeMelvavelList, with the
									// CONS_THEIGHT label band above each glyph. For a 24-pixel
									// glyph, column 3, row 2 lands at x=78, y=106.
									int		y = rowCol.Y * ( m_ist.BitmapSize + CONS_THEIGHT ) + rowCol.Y*CONS_GAP + CONS_THEIGHT;

									e.Graphics.DrawImage( bmp, x, y );
									e.Graphics.FillRectangle( brush, x, y, m_ist.BitmapSize, m_ist.BitmapSize );
								}
								if ( bmp != null ) {
									bmp.Dispose();
								}
							}
						}
						brush.Dispose();
					}
				}else {
					throw new Exception( "comboBoxPageの文字列設定が変よ！！" );
				}
			}
		}

		// 情報表示
		private void ShowInfo()
		{
			// Skipped until the file has loaded; shows the glyph count, the glyph size and the
			// last code in hex.
			if ( m_ist != null && m_ist.beSet ) {
				BaseEudcStream.Info	info = m_ist.GetStatus();
				labelInfo.Text = "文字数："
						+ info.count.ToString() + " ／ サイズ："
						+ m_ist.BitmapSize.ToString() + "pix ／ 最終文字コード："
						+ Convert.ToString( info.lastAddr, 16 ).ToUpper();
			}
		}

		// リピクチャボックスにEUDC＋αを書くよ
		private void MakeMelvavelList( int iPage )
		{
			Cursor	wk_cur = Cursor.Current;		// カーソルhourgrassよ！
			Cursor.Current = Cursors.WaitCursor;

			Brush		brush = new SolidBrush( Color.FromArgb( 60, m_isSjis ? Color.Red : Color.Green ) );
			Brush		brush2 = new SolidBrush( Color.FromArgb( 120, Color.Red ) );
			Pen			p2 = new Pen( brush2, 2f );
			Font		font = new Font( CONS_FONT, CONS_FONTSIZE, FontStyle.Bold );
			StringFormat	sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			// First offset of the page: page 2 starts 2*100*8 = 1600 codes after StartAddr.
			int		begAddr = iPage * CONS_PAGEROWS * CONS_COLS;

			// オールリセットでもっかい
			if ( m_bitmap != null ) {
				m_bitmap.Dispose();
			}
			// Sized for a full page: with 24-pixel glyphs it is (24+2)*8-2 = 206 wide and
			// (24+2+18)*100-2 = 4398 high.
			m_bitmap = new Bitmap( (m_ist.BitmapSize+CONS_GAP)*CONS_COLS-CONS_GAP,
					( (m_ist.BitmapSize + CONS_GAP + CONS_THEIGHT ) * CONS_PAGEROWS ) - CONS_GAP );
			Graphics	g = Graphics.FromImage( m_bitmap );
			{
				int x, y;
				// Both loops also stop at m_ist.MapSize, so a short final page leaves the rest of
				// the image blank.
				for ( int row = 0 ; row < CONS_PAGEROWS && (begAddr < m_ist.MapSize) ; row++ ) {
					for ( int col = 0 ; col < CONS_COLS && (begAddr < m_ist.MapSize) ; col++ , begAddr++ ) {
						x = col * m_ist.BitmapSize + col * CONS_GAP;
						y = row * ( m_ist.BitmapSize + CONS_THEIGHT ) + row * CONS_GAP + CONS_THEIGHT;
						char	unicode = (char)( m_ist.StartAddr + begAddr );
						Bitmap	bitmap = null;
						int status = m_ist.GetBitmap( unicode, ref bitmap );
						// Status 0 fills a pale cell and 1 or 11 draws the glyph. Any status of 10
						// or more also gets a red frame, and negative values draw an error cell.
						if ( status == 0 ) {
							// 空白
							g.FillRectangle( Brushes.LightYellow, x, y, m_ist.BitmapSize, m_ist.BitmapSize );
						}else if ( status > 0 ) {
							if ( ( status == 1 ) || ( status == 11 ) ) {
								g.DrawImage( bitmap, x, y );
							}
							if ( status >= 10 ) {
								g.DrawRectangle( p2, x+1, y+1, m_ist.BitmapSize-2, m_ist.BitmapSize-2 );
							}
						}else {
							// えらー
							g.FillRectangle( Brushes.LightSalmon, x, y, m_ist.BitmapSize, m_ist.BitmapSize );
							g.DrawString( "ERR!!", font, Brushes.White, new RectangleF( x, y,
								m_ist.BitmapSize, m_ist.BitmapSize ), sf );
						}

						RectangleF	rct = new RectangleF( x, y - CONS_THEIGHT,
								m_ist.BitmapSize, CONS_THEIGHT );
						if ( m_isSjis == false ) {
							g.DrawString( Convert.ToString( unicode, 16 ).ToUpper() , font,
									brush, rct, sf );
						}else {
							uint	sjis = MelvavelUtility.Unicode2Sjis( unicode );
							// When Unicode2Sjis returns 0, the label stays blank.
							if ( sjis > 0 ) {
								g.DrawString( Convert.ToString( sjis, 16 ).ToUpper() , font,
										brush, rct, sf );
							}
						}
						if ( bitmap != null ) {
							bitmap.Dispose();
						}
					}
				}
			}
			g.Dispose();
			brush.Dispose();
			p2.Dispose();
			brush2.Dispose();
			font.Dispose();
			sf.Dispose();

			// On the first build only, the picture box takes the page image size and the window
			// grows to show CONS_INITLINES rows plus the vertical scroll bar. MaximumSize then
			// caps the height at the working area.
			if ( m_is1St ) {
				pictureBox1.Size = new Size( m_bitmap.Width, m_bitmap.Height );
				int	wk_width = SystemInformation.VerticalScrollBarWidth + m_bitmap.Width - ClientSize.Width;		// スクロールバー幅
				int	wk_height = ((m_ist.BitmapSize+CONS_GAP+CONS_THEIGHT)*CONS_INITLINES)-ClientSize.Height-CONS_GAP;

				Size = new Size( Size.Width+wk_width,
						Size.Height+wk_height+22 );
				MaximumSize = new Size( Size.Width, SystemInformation.WorkingArea.Height );
				m_is1St = false;
			}
			pictureBox1.Invalidate();
			panel1.AutoScrollPosition = new Point( 0, 0 );		// スクロール位置をホームにする

			GC.Collect();
			Cursor.Current = wk_cur;
		}

		// クリックしたx,yを unicode16進->char変換（EUDC範囲外が返される場合もあり）
		private char Mousepos2code( int x, int y ){
			int		col = x / ( m_ist.BitmapSize + CONS_GAP );		// コードテーブルの 列位置
			int		row = y / ( m_ist.BitmapSize + CONS_GAP + CONS_THEIGHT );	// コードテーブルの 行位置
			// This is the inverse of the cell layout in MakeMelvavelList. For a 24-pixel glyph on page
			// 1, x=80 and y=110 give col 3 and row 2, so 2*8+3+800=819 and the code is
			// E000+819=E333. A click on a gap falls into the cell to its left or above.
			int		code2c = row * CONS_COLS + col + ( comboBoxPage.SelectedIndex * CONS_PAGEROWS * CONS_COLS );	// int;
			return (char)( code2c + EUDC_FIRST );
		}

		// EUDCの文字位置用
		// iStartCode:EUDCの先頭位置
		// 都合ついでに、iUnicodeで該当するセル位置も返す(EXCELのA1みたいな感じ)
		private Point Code2ColRow( char iStartCode, char iUnicode ) {
			// Offset from the page's first code: a start of E320 and a code of E333 give 19, which
			// is column 3, row 2.
			int	distance = iUnicode - iStartCode;
			return	new Point( distance % CONS_COLS, distance / CONS_COLS  );
		}

		// クリップボードからビットマップを取得
		private bool	GetClipboardImg( ref Bitmap ioBitmap )
		{
			IDataObject idO = Clipboard.GetDataObject();
			// Mono gives no data object at all for an empty clipboard.
			if ( idO != null && idO.GetDataPresent( DataFormats.Bitmap ) == true ) {
				Bitmap	bmp = (Bitmap)idO.GetData( DataFormats.Bitmap );
				// A glyph-sized bitmap is converted to monochrome as it is. Any other size is
				// first scaled to a BitmapSize square with bicubic filtering. Both paths return
				// true and leave the result in ioBitmap.
				if ( bmp.Width == m_ist.BitmapSize && bmp.Height == m_ist.BitmapSize ) {
					BmpUtil.TransformToMono( bmp, ref ioBitmap );
					bmp.Dispose();
				}else{
					Bitmap	wk = new Bitmap( m_ist.BitmapSize, m_ist.BitmapSize );
					Graphics	g = Graphics.FromImage( wk );
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.DrawImage( bmp, 0, 0, wk.Width, wk.Height );
					g.Dispose();
					bmp.Dispose();
					BmpUtil.TransformToMono( wk, ref ioBitmap );
					wk.Dispose();
					return	true;
				}
				return	true;
			}else {
				// 画像ではない
				return	false;
			}
		}

		#region EDITORCALL

		/// <summary>
		/// Only invalidates, so changed glyphs appear through the overlay in pictureBox1_Paint. It
		/// also syncs the system-menu Undo and Redo items with the undo stream.
		/// </summary>
		private void RedrawList()
		{
			// ビットマップ再描画
			pictureBox1.Invalidate();

			// ステータス
			UndoEnable = m_undo.undo;
			RedoEnable = m_undo.redo;
		}

		// メニューからのEUIDCEDITOR連携
		protected void MelvavelUpdate( char iUnicode, ref byte[] bmpData )
		{

			// The undo entry is recorded before the write. It holds the current record
			// (BitmapSize²/8 + 2 bytes, which is 74 for 24-pixel glyphs) and the new data, which
			// is null for a delete.
			if ( m_undo != null ) {
				int		size = m_ist.BitmapSize * m_ist.BitmapSize / 8;
				byte[]	rec_org = new byte[size+2];
				m_ist.GetRecord( iUnicode, ref rec_org );
				m_undo.AddUndo( iUnicode, ref rec_org, ref bmpData );
			}

			// 更新
			if ( bmpData != null ) {
				// On failure an error is shown and the method returns without marking the file
				// dirty or redrawing.
				if ( !m_ist.SetBitmapData( iUnicode, ref bmpData ) ) {
					// 書き込みエラー
					MsgBox.Show( this, "更新ができません。" + "\n"
							+ "詳細" + "：" + m_ist.ErrMessage,
							"エラー",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
			}else {
				// 削除
				if ( !m_ist.Delete( iUnicode ) ) {
					// 書き込みエラー
					MsgBox.Show( this, "削除ができません。" + "\n"
							+ "詳細" + "：" + m_ist.ErrMessage,
							"エラー",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
			}
			SetDirty();
			ShowInfo();
			RedrawList();
		}

		#endregion

		#region UNDO/REDO

		public bool UndoEnable {
			set {
				// Write-only; enables or grays the item by position with MF_BYPOSITION, so the
				// positions set in OnCreateControl must stay in place.
				IntPtr	hMenu = Api.GetSystemMenu( this.Handle, false );
				uint	stat = MF_BYPOSITION;
				Api.EnableMenuItem( hMenu, UNDO_MENU_NO, value ? stat : (stat | MF_GRAYED) );
			}
		}

		public bool RedoEnable {
			set {
				IntPtr	hMenu = Api.GetSystemMenu( this.Handle, false );
				uint	stat = MF_BYPOSITION;
				Api.EnableMenuItem( hMenu, REDO_MENU_NO, value ? stat : (stat | MF_GRAYED) );
			}
		}

		private void OnUndo()
		{
			// DoUndo fills a full record, sized like the one saved in MelvavelUpdate, and returns
			// its code. SetRecord then restores that record.
			if ( m_undo != null && m_undo.undo ) {
				int		size = m_ist.BitmapSize * m_ist.BitmapSize / 8;
				byte[]	rec_org = new byte[size+2];
				char	unicode = m_undo.DoUndo( ref rec_org );
				m_ist.SetRecord( unicode, ref rec_org );
				RedrawList();
			}
		}

		private void OnRedo()
		{
			// DoRedo fills only the bitmap data, without the two extra bytes, and returns its
			// code. SetBitmapData then rewrites it.
			if ( m_undo != null && m_undo.redo ) {
				int		size = m_ist.BitmapSize * m_ist.BitmapSize / 8;
				byte[]	rec_org = new byte[size];
				char	unicode = m_undo.DoRedo( ref rec_org );
				m_ist.SetBitmapData( unicode, ref rec_org );
				RedrawList();
			}
		}

		#endregion

		#region CLOSE PROCESS

		private void FormMelvavelEditor_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Asks only when something changed. Yes keeps the file as written, No sets m_rollback,
			// and Cancel keeps the form open.
			if ( m_dirty ) {
				DialogResult res = MsgBox.Show( this,
						"修正内容を確定しますか？" + "\n"
						+ "「はい」を選択すると更新して終了します。" + "\n"
						+ "「いいえ」を選択すると更新を破棄して終了します。",
						"終了確認",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
				if ( DialogResult.No == res ) {
					m_rollback = true;
				}
				if ( DialogResult.Cancel == res ) {
					e.Cancel = true;
				}
			}
		}
		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );

			// Both streams are closed and released before the file operations below.
			if ( m_ist != null ) {
				m_ist.Close();
				m_ist.Dispose();
			}
			m_ist = null;
			if ( m_undo != null ) {
				m_undo.Close();
				m_undo.Dispose();
			}
			m_undo = null;

			// 変更があったかどうか
			if ( m_rollback ) {
				// A rollback copies the backup taken at USER_INIT over the edited file.
				try {
					File.Copy( TEMP_PATH + "\\" + BACKUP_FILENAME, m_EudcPath, true );
				}catch ( Exception ex ) {
					MsgBox.Show( this, m_EudcPath + "\n"
							+ "バックアップからの復帰に失敗しました。" + "\n"
							+ "詳細" + "：" + ex.Message.ToString(),
							"エラー",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
			// The temp files are removed in every case, and failures here are ignored.
			try {
				File.Delete( TEMP_PATH + "\\" + BACKUP_FILENAME );
				File.Delete( TEMP_PATH + "\\" + UNDO_FILENAME );
			}catch ( Exception ) {
			}
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// The comboBoxPage items are parsed in pictureBox1_Paint, and their index is the page
		/// number. Opacity 0 keeps the form hidden until USER_INIT, and KeyPreview routes keys to
		/// OnKeyUp.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelInfo = new System.Windows.Forms.Label();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.ToolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemDel = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
			this.comboBoxPage = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelInfo.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)) );
			this.labelInfo.ForeColor = System.Drawing.Color.Teal;
			this.labelInfo.Location = new System.Drawing.Point( 217, 121 );
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size( 151, 12 );
			this.labelInfo.TabIndex = 11;
			this.toolTip1.SetToolTip( this.labelInfo, "TABキーで UNICODE と S-JIS 切り替え／F5でリフレッシュ" );
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.ToolStripMenuItemCopy,
				this.ToolStripMenuItemPaste,
				this.ToolStripMenuItemDel} );
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size( 179, 70 );
			// 
			// ToolStripMenuItemCopy
			// 
			this.ToolStripMenuItemCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ToolStripMenuItemCopy.Name = "ToolStripMenuItemCopy";
			this.ToolStripMenuItemCopy.Size = new System.Drawing.Size( 178, 22 );
			this.ToolStripMenuItemCopy.Text = "外字をコピー(&C)";
			this.ToolStripMenuItemCopy.Click += new System.EventHandler( this.ToolStripMenuItemCopy_Click );
			// 
			// ToolStripMenuItemPaste
			// 
			this.ToolStripMenuItemPaste.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ToolStripMenuItemPaste.Name = "ToolStripMenuItemPaste";
			this.ToolStripMenuItemPaste.Size = new System.Drawing.Size( 178, 22 );
			this.ToolStripMenuItemPaste.Text = "外字を貼り付け(&V)";
			this.ToolStripMenuItemPaste.Click += new System.EventHandler( this.ToolStripMenuItemPaste_Click );
			// 
			// ToolStripMenuItemDel
			// 
			this.ToolStripMenuItemDel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.ToolStripMenuItemDel.Name = "ToolStripMenuItemDel";
			this.ToolStripMenuItemDel.Size = new System.Drawing.Size( 178, 22 );
			this.ToolStripMenuItemDel.Text = "外字を削除(&D)";
			this.ToolStripMenuItemDel.Click += new System.EventHandler( this.ToolStripMenuItemDel_Click );
			// 
			// comboBoxPage
			// 
			this.comboBoxPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.comboBoxPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.comboBoxPage.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)) );
			this.comboBoxPage.FormattingEnabled = true;
			this.comboBoxPage.Items.AddRange( new object[] {
				"E000～E31F（F040～F46F）",
				"E320～E63F（F070～F8A0）",
				"E640～E95F（F8A1～F9FC）",
				"E960～EC7F",
				"EC80～EF9F",
				"EFA0～F2BF",
				"F2C0～F5DF",
				"F5E0～F8FF"} );
			this.comboBoxPage.Location = new System.Drawing.Point( 41, 118 );
			this.comboBoxPage.Name = "comboBoxPage";
			this.comboBoxPage.Size = new System.Drawing.Size( 170, 20 );
			this.comboBoxPage.TabIndex = 10;
			this.comboBoxPage.TabStop = false;
			this.toolTip1.SetToolTip( this.comboBoxPage, "選択して表示ページを切り替えます。" );
			this.comboBoxPage.SelectedIndexChanged += new System.EventHandler( this.comboBoxPage_SelectedIndexChanged );
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font( "ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)) );
			this.label1.ForeColor = System.Drawing.Color.Teal;
			this.label1.Location = new System.Drawing.Point( 3, 121 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 35, 12 );
			this.label1.TabIndex = 9;
			this.label1.Text = "Page:";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point( 0, 0 );
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size( 64, 64 );
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.DoubleClick += new System.EventHandler( this.pictureBox1_DoubleClick );
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler( this.pictureBox1_MouseDown );
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler( this.pictureBox1_Paint );
			this.pictureBox1.MouseEnter += new System.EventHandler( this.pictureBox1_MouseEnter );
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add( this.pictureBox1 );
			this.panel1.Location = new System.Drawing.Point( 0, 0 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 372, 117 );
			this.panel1.TabIndex = 8;
			// 
			// FormMelvavelEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 372, 139 );
			this.Controls.Add( this.labelInfo );
			this.Controls.Add( this.comboBoxPage );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.panel1 );
			this.KeyPreview = true;
			this.Name = "FormMelvavelEditor";
			this.Opacity = 0D;
			this.Text = "MelvavelEditor";
			this.Load += new System.EventHandler( this.FormMelvavelEditor_Load );
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.FormMelvavelEditor_FormClosing );
			this.contextMenuStrip1.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel1.ResumeLayout( false );
			this.panel1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion

    }
}
