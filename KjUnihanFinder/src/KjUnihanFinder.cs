/*
 * Watches the clipboard for images and shows one kanji's code and reading data in an owner-drawn
 * list. MyClipboardViewer attaches to a form's window handle, takes part in the clipboard viewer
 * chain, and raises ClipboardHandler with the text "IMG" whenever the clipboard changes to hold an
 * image. MjListBox fills its rows from a DataRow as "label\tvalue" strings; fixed row positions
 * then drive the drawing, the row heights and the tooltips, so the row order in SetDatas must stay
 * in step with those methods. Radical bitmaps and names are added to MjListBox with SetBusyuData
 * and collect until ResetBusyuData clears them.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Collections.Generic;

using Microsoft.VisualBasic;

using TorleVio.Dev.Common;

namespace KjUnihanFinder {
	//----------------------------------------------------------------------
	/// <summary>
	/// ClipboardEventHandlerデリゲートで送出されるイベントの引数
	/// </summary>
	public class ClipboardEventArgs : EventArgs {
		//--------------------------------------------------------------
		/// <summary>
		/// クリップボードのテキスト情報
		/// </summary>
		private string text;

		/// <summary>
		/// クリップボードのテキスト情報を参照
		/// </summary>
		public string Text {
			get { return text; }
		}

		//--------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="str">クリップボードから取得したテキスト情報</param>
		public ClipboardEventArgs (string str) {
			// The text is set only here and is read-only afterwards; MyClipboardViewer passes
			// "IMG" as this text.
			text = str;
		}
	}

	//======================================================================
	//======================================================================
	/// <summary>
	/// クリップボードの情報を報告するクラス
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
	public class MyClipboardViewer : NativeWindow {
		//--------------------------------------------------------------
		/// <summary>
		/// クリップボードが変更されたことを通知するイベントハンドラ
		/// </summary>
		public event cbEventHandler ClipboardHandler;

		//--------------------------------------------------------------
		/// <summary>
		/// 次のクリップボードビューワー
		/// </summary>
		private IntPtr nextHandle;
		
		/// <summary>
		/// このクリップボードビューワーを含むフォーム
		/// </summary>
		private Form parent;
		
		//--------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="f">このクリップボードビューワーを含むフォーム</param>
		public MyClipboardViewer(Form f) {
			// The viewer subscribes to the form's handle events, so it must be created before the
			// form's handle exists; otherwise OnHandleCreated never runs for the current handle.
			f.HandleCreated += new EventHandler(OnHandleCreated);
			f.HandleDestroyed += new EventHandler(OnHandleDestroyed);
			parent = f;
		}

		/// <summary>
		/// フォームのハンドル作成時の処理
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">未使用</param>
		internal void OnHandleCreated(object sender, EventArgs e) {
			AssignHandle(((Form)sender).Handle);
			// The value returned here is kept as nextHandle, which WndProc treats as the next
			// window to pass clipboard messages on to.
			nextHandle = Api.SetClipboardViewer(this.Handle);
		}

		/// <summary>
		/// フォームのハンドル破棄時の処理
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">未使用</param>
		internal void OnHandleDestroyed(object sender, EventArgs e) {
			// This runs before ReleaseHandle because it needs this.Handle, which ReleaseHandle
			// clears.
			Api.ChangeClipboardChain(this.Handle, nextHandle);
			ReleaseHandle();
		}

		/// <summary>
		/// メッセージプロシージャ
		/// </summary>
		/// <param name="msg">ウィンドウメッセージ</param>
		protected override void WndProc(ref Message msg) {
			switch (msg.Msg) {
				case Api.WM_DRAWCLIPBOARD:
					// Only image contents raise the event; a clipboard change that holds only text
					// reaches no subscriber.
					if (Clipboard.ContainsImage()) {
						if (ClipboardHandler != null) {
							ClipboardHandler(this, new ClipboardEventArgs ("IMG"));
						}
					}

					// The message is passed on whether or not an image was found, so later windows
					// in the chain still hear about the change.
					if (nextHandle != IntPtr.Zero) {
						Api.SendMessage (nextHandle, (uint)msg.Msg, msg.WParam, msg.LParam);
					}
					break;

				case Api.WM_CHANGECBCHAIN:
					// WParam is the window leaving the chain and LParam is the window after it; if
					// the leaving window is our next one, we link straight to its successor, and
					// otherwise we pass the notice along.
					if (msg.WParam == nextHandle) {
						nextHandle = msg.LParam;
					} else if (nextHandle != IntPtr.Zero) {
						Api.SendMessage (nextHandle, (uint)msg.Msg, msg.WParam, msg.LParam);
					}
					break;
			}

			// Both handled messages still reach the default procedure after the chain work is
			// done.
			base.WndProc(ref msg); // ウィンドウプロシージャ(DefWndProc,CallWindowProcなど)を呼び出す
		}
	}

	//======================================================================
	//======================================================================
	/// <summary>
	/// 情報表示用のリストボックス
	/// </summary>
	public class MjListBox : ListBox {
		//--------------------------------------------------------------
		/// <summary>
		/// 文字と説明間の距離
		/// </summary>
		const int	cons_p1	= 150;

		//--------------------------------------------------------------
		private List<Byte[]>	m_busyuList		= new List<Byte[]>();
		private List<String>	m_busyNameList	= new List<String>();

		//--------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MjListBox() {
			InitializeComponent();

			DrawItem			+= new DrawItemEventHandler(CustomDrawItem);
			MeasureItem			+= new MeasureItemEventHandler(CustomMeasureItem);

			DrawMode			= DrawMode.OwnerDrawVariable;
		}

		//--------------------------------------------------------------
		/// <summary>
		/// リストにデータを表示する
		/// </summary>
		/// <param name="iRow">漢字情報</param>
		public void SetDatas(DataRow iRow) {
			// Rows are always rebuilt from scratch, so the fixed indices used when drawing (1),
			// when measuring (1, 8) and by the tooltips (1 to 4, 8) refer to the rows added below.
			Items.Clear();

			if(iRow == null) {
				Items.Add("UCS\t割り当て無し");
				Items.Add("文字情報\t---");
				return;
			}
			
			String	jisx0213	= iRow["jisx0213"].ToString();
			// A five-character code is split 1-2-2, for example "11621" becomes "1-16-21"; codes
			// of any other length are shown unchanged.
			if(jisx0213.Length == 5) {
				jisx0213		= jisx0213.Substring(0, 1) + "-" + jisx0213.Substring(1, 2) + "-" + jisx0213.Substring(3, 2);
			}
			
			String	jisx0212	= iRow["jisx0212"].ToString();
			// A four-character code is split 2-2, for example "1621" becomes "16-21".
			if(jisx0212.Length == 4) {
				jisx0212		= jisx0212.Substring(0, 2) + "-" + jisx0212.Substring(2, 2);
			}
			
			String	jisx0208	= iRow["jisx0208"].ToString();
			if(jisx0208.Length == 4) {
				jisx0208		= jisx0208.Substring(0, 2) + "-" + jisx0208.Substring(2, 2);
			}
			
			String	ucs			= iRow["ucs"].ToString().ToUpper();
			// One leading zero is dropped from a five-digit value, for example "04e00" becomes
			// "4E00" and then "U+4E00", while "20b9f" stays "U+20B9F"; an empty value gets no "U+"
			// prefix.
			if(ucs.Length == 5 && ucs[0] == '0') {
				ucs				= ucs.Substring(1, 4);
			}
			
			if(ucs.Length != 0) {
				ucs				= "U+" + ucs;
			}

			Items.Add("文字総画数\t" + iRow["kakusuu"].ToString());
			Items.Add("部首コード\t" + iRow["busyuNo"].ToString());
			Items.Add("UCSコード(Unicode)\t" + ucs);
			Items.Add("JIS X 0213:2004\t" + jisx0213);
			Items.Add("JIS X 0212:1990\t" + jisx0212);
			Items.Add("JIS X 0208:1990\t" + jisx0208);
			Items.Add("IBMコード\t" + iRow["ibmCd"].ToString().ToUpper());
			Items.Add("XEROXコード\t" + iRow["xeroxCd"].ToString());
			// This row is index 8; CustomMeasureItem gives it a height that fits its wrapped text.
			Items.Add("読み\t" + iRow["yomiList"].ToString());
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 描画処理
		/// </summary>
		/// <param name="sender">未使用</param>
		/// <param name="e">描画関連のパラメータ</param>
		private void CustomDrawItem(Object sender, DrawItemEventArgs e) {
			if(e.Index == -1) {
				return;
			}

			e.DrawBackground();
			
			Object	obj = Items[e.Index];
			
			// Every item is expected to hold one tab, so tx[0] is the label and tx[1] the value.
			String[] tx	= obj.ToString().Split('\t');
			SolidBrush fill = null;
              
			// This matches only the exact Selected state, drawn over the highlight. A selected item
			// that also has focus or other flags is drawn with the fore color.
			if (e.State == DrawItemState.Selected) {
				fill = new SolidBrush(SystemColors.HighlightText);
			} else {
				fill = new SolidBrush(e.ForeColor);
			}
			
			Pen b1			= new Pen(Color.Orange);
			Rectangle rc	= e.Bounds;
			// Shrinking by 3 on each side matches the 6 pixels that CustomMeasureItem adds to each
			// row height.
			rc.Inflate(-3, -3);
			
			e.Graphics.DrawString(tx[0], e.Font, fill, rc);
			
			// The value column starts cons_p1 (150) pixels in, at the same place as the divider
			// drawn below.
			rc.Offset(cons_p1, 0);
			rc.Width		-= cons_p1;
			
			e.Graphics.DrawString(tx[1], e.Font, fill, rc);
			
			if (e.Index == 1) {
				for (int i = 0; i < m_busyuList.Count; i++) {
					// The rectangle moves 34 pixels before each 32x32 bitmap is drawn, which
					// leaves a 2-pixel gap; the first bitmap lands 187 pixels from the row's left
					// edge.
					rc.Offset(34, 0);
					Bitmap	bp	= new Bitmap(32, 32);

					Byte[]	busyuData	= this.m_busyuList[i];
					BmpUtil.TransformToMono(32, ref busyuData, ref bp);
					e.Graphics.DrawImage(bp, new Point(rc.X, rc.Y));
					bp.Dispose( );
				}
			}
			
			// The orange lines are the row's bottom border and the column divider at cons_p1.
			e.Graphics.DrawLine(b1, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, 
									e.Bounds.X + e.Bounds.Width, 
									e.Bounds.Y + e.Bounds.Height - 1);
			e.Graphics.DrawLine(b1, e.Bounds.X + cons_p1, e.Bounds.Y, 
									e.Bounds.X + cons_p1, 
									e.Bounds.Y + e.Bounds.Height - 1);
			
			e.DrawFocusRectangle();

			fill.Dispose();
			b1.Dispose();
		}

		//--------------------------------------------------------------
		/// <summary>
		/// アイテムのサイズを決定する
		/// </summary>
		/// <param name="sender">未使用</param>
		/// <param name="e">描画関連のパラメータ</param>
		private void CustomMeasureItem(Object sender, MeasureItemEventArgs e) {
			if(e.Index == -1) {
				return;
			}

			int	fh	= (int)Font.GetHeight();
			
			// For a font height fh of 12 and a measured text height of 36, rows = (36 + 12) / 12 =
			// 4 and the item height is 54; the text is wrapped to the list width less cons_p1 and
			// the SM_CXHSCROLL metric.
			if(e.Index == 8) {
				int		n		= Api.GetSystemMetrics(Api.SystemMetric.SM_CXHSCROLL);
				String	p2		= Convert.ToString(Items[e.Index]);
				String[] tx		= p2.Split('\t');

				StringFormat	fs	= new StringFormat();
				SizeF			sz	= e.Graphics.MeasureString(tx[1], Font, Width - (cons_p1 + n), fs);
				
				int		rows	= (int)( (sz.Height + fh) / fh );
				
				e.ItemHeight	= rows * fh + 6;

				return;
			}

			if(e.Index == 1) {
				// 38 is the 32-pixel radical bitmap plus the 6-pixel margin used for every row.
				e.ItemHeight	= 38;

				return;
			}
			
			e.ItemHeight		= (int)(Font.GetHeight() + 6);
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 部首取得
		/// </summary>
		/// <param name="iData">部首データ</param>
		/// <param name="iName">部首名</param>
		public void SetBusyuData(byte[] iData, string iName) {
			// The lists grow with each call and are cleared only by ResetBusyuData, so that must
			// be called before the radicals of a new character are added.
			m_busyuList.Add(iData);
			m_busyNameList.Add(iName);
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 部首情報リセット
		/// </summary>
		public void ResetBusyuData() {
			for(int i=0; i < m_busyuList.Count; i++) {
				m_busyuList[i]	= null;
			}
			m_busyuList.Clear();

			m_busyNameList.Clear();
		}

		//--------------------------------------------------------------
		/// <summary>
		/// マウスクリックイベント
		/// </summary>
		/// <param name="e">未使用</param>
		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);

			Point	p	= Cursor.Position;
			
			IndexFromPoint(p);	// 未使用・・・

			// The tooltip follows the selected row.
			ShowToolTip(SelectedIndex);
		}

		//--------------------------------------------------------------
		/// <summary>
		/// マウスがこのリストから離れた際に発生する処理
		/// </summary>
		/// <param name="e">未使用</param>
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			// -1 reaches the default case, which shows an empty tooltip.
			ShowToolTip(-1);
		}

		//--------------------------------------------------------------
		/// <summary>
		/// ツールチップの表示
		/// </summary>
		/// <param name="idx">表示する項目の位置</param>
		public void ShowToolTip(int idx) {
			// Parent is cast to FormDetails, so this list works only when it sits directly on that
			// form.
			ToolTip	tp	= ((FormDetails)Parent).GetToolTip();
			switch(idx) {
			case 8:
				tp.Show("音読みは片仮名、訓読みは平仮名", this);
				break;

			case 1:
				String	str	= "";
				// Names are joined with "、", for example "a" and "b" give "部首名：a、b".
				for (int i = 0; i < m_busyNameList.Count; i++) {
					if (str != "") {
						str += "、";
					}
					str += m_busyNameList[i];
				}
				tp.Show("部首名：" + str, this);
				break;

			case 2:
				tp.Show("UCSコード", this);
				break;

			case 3:
				tp.Show("JIS X 0213:2004の面区点コード", this);
				break;

			case 4:
				tp.Show("JIS X 0212:1990の区点コード", this);
				break;

			default:
				tp.Show("", this);
				break;
			}
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 使用中のリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false。</param>
		protected override void Dispose(bool disposing) {
			// Components are released only when disposing is true; base.Dispose runs in both
			// cases.
			if (disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//--------------------------------------------------------------
		#region コンポーネント デザイナで生成されたコード 

		//--------------------------------------------------------------
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(120, 96);
			this.listBox1.TabIndex = 0;
			this.ResumeLayout(false);

		}
		#endregion
		
		private System.Windows.Forms.ListBox listBox1;
		private System.ComponentModel.IContainer components;
	}
}
