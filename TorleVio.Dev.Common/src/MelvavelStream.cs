/*
 * Reads and writes a MELVAVEL file: a header, a 16-bit bitmap size, then one fixed-length record
 * for each code from E000 to F8FF. Each record is an update-flag byte, an existence-flag byte and
 * a square one-bit-per-pixel bitmap, so every method locates a code with the same offset
 * arithmetic and seeks straight to it. The size-taking constructor either opens an existing file
 * read-write or creates one and fills every record as blank and not updated. On its read-only path
 * InitialSetting takes the size from the header instead. Writers mark records updated,
 * AllClearUpdateFlg resets that mark for every code, and an all-0xFF bitmap counts as empty.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Permissions;
using System.Drawing;

namespace TorleVio.Dev.Common {
	public class MelvavelStream : TorleVio.Dev.Common.BaseEudcStream {
		#region 定数定義

		/// <summary>
		/// Written as ASCII and read back as Shift_JIS; both decode these 21 bytes the same way.
		/// Its length, 21, is the offset of the two size bytes.
		/// </summary>
		private const string cons_head = "MELVAVEL bitmap data.";

		/// <summary>
		/// Update flag values; GetBitmapData treats any byte other than cons_NoUpdate as updated.
		/// </summary>
		public const byte cons_NoUpdate = 42;
		public const byte cons_Update = 85;

		/// <summary>
		/// Existence flag values; only cons_Valid counts as present.
		/// </summary>
		public const byte cons_Valid = 43;
		public const byte cons_Invalid = 45;

		#endregion

		#region メンバ定義

		/// <summary>
		/// Side length in pixels; each record's bitmap takes m_bitmapSize * m_bitmapSize / 8 bytes.
		/// </summary>
		private int		m_bitmapSize;

		#endregion

		#region プロパティ

		public override string Extension {
			get { return "MELVAVEL"; }
		}
		public override int BitmapSize {
			get { return m_bitmapSize; }
		}

		#endregion

		#region 初期化部

		/// <summary>
		/// With isReadWrite true an existing file is opened for read-write; with false the file is
		/// created or truncated, write-only, and filled with blank records. Either way the given
		/// size drives every record offset.
		/// </summary>
		public MelvavelStream(string path, int iBitmapSize, bool isReadWrite)
			: base(path, (isReadWrite ? System.IO.FileMode.Open : System.IO.FileMode.Create),
						 (isReadWrite ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Write),
						 System.IO.FileShare.ReadWrite) {
			m_bitmapSize = iBitmapSize;
			if (!isReadWrite) {
				this.CreateInitialFile();
				// If writing the blank file failed, the stream is marked unusable and later calls
				// return early.
				if (m_ErrMessage != "") m_beSet = false;
			}
		}
		public MelvavelStream(string path)
			: base(path, System.IO.FileMode.Open,
						 System.IO.FileAccess.Read,
						 System.IO.FileShare.ReadWrite) {

		}

		/// <summary>
		/// Range is fixed to the whole private use area, E000 to F8FF. The MELVAVEL layout has one
		/// record for every code in it.
		/// </summary>
		protected override void InitialSetting() {
			m_StartAddr = Def.GAIJI_START_ADDR;
			m_EndAddr	= Def.GAIJI_UNICODE_END_ADDR;

			if (m_readOnly) {
				if (CanRead && CanSeek) {
					byte[] b = new byte[64];
					// Exactly the header length is read, so the next read starts at the size
					// bytes; of those 4 bytes only the first two, low byte first, form the size.
					Read(b, 0, cons_head.Length);
					Encoding enc = Encoding.GetEncoding("Shift_JIS");
					string st = enc.GetString(b);
					if (st.IndexOf(cons_head) == 0) {
						try {
							Read(b, 0, 4);
							m_bitmapSize = (UInt16)(b[0] + (b[1] << 8));
							m_beSet = true;
						} catch (System.Exception e) {
							m_ErrMessage = "ファイルのサイズ情報を読み込めません。\n"+e.Message.ToString();
						}
					} else {
						m_ErrMessage = "ファイルは外字管理ファイルではありません。";
						return;
					}
				} else {
					m_ErrMessage = "ファイルを読み込めません。";
					return;
				}
			} else {
				// No header check is possible here; CreateInitialFile writes the header
				// afterwards.
				if (CanWrite && CanSeek) {
					m_beSet = true;
				} else {
					m_ErrMessage = "ファイルは書き込めません。";
				}
			}
		}
		/// <summary>
		/// Layout: 21-byte header, 2 size bytes, then 6400 records of [update flag, exists flag,
		/// size*size/8 bitmap bytes]. For size 64: 23 + 6400 * 514 = 3,289,623 bytes.
		/// </summary>
		private void CreateInitialFile() {
			// i marks the stage reached (1 header, 2 size, 3 records) and appears in the error
			// text.
			int i = 0;
			try {
				i = 1;
				Seek(0, System.IO.SeekOrigin.Begin);
				byte[] head = System.Text.Encoding.ASCII.GetBytes(cons_head);
				Write(head, 0, head.Length);
				i++;
				int isize = m_bitmapSize * m_bitmapSize / 8;
				byte[] tmp = new byte[isize];
				tmp[0] = (byte)(m_bitmapSize % 0x100);  // Width
				tmp[1] = (byte)(m_bitmapSize / 0x100);  // Height
				// These are the low and high bytes of the size, which InitialSetting reads back as
				// one 16-bit value.
				Write(tmp, 0, 2);
				i++;
				for (char iUnicode = m_StartAddr; iUnicode <= m_EndAddr; iUnicode ++) {
					tmp[0] = cons_NoUpdate;		// 更新フラグ
					tmp[1] = cons_Invalid;		// 存在フラグ
					Write(tmp, 0, 2);
					// tmp is reused: the flags just written are overwritten with 0xFF to make a
					// blank bitmap, and the next pass sets the flags again.
					for (int j=0; j < tmp.Length; j++) {
						tmp[j] = 0xFF;
					}
					Write(tmp, 0, tmp.Length);
				}
			} catch (System.Exception e) {
				m_ErrMessage = "ファイルの初期化に失敗しました。（"+i.ToString()+"）\n"+e.Message.ToString();
			}
		}

		#endregion

		#region 制御部

		/// <summary>
		/// Writes only the record's first byte; the existence flag and bitmap are left as they are.
		/// </summary>
		public bool SetUpdateFlg(char iUnicode, bool isUpdate) {
			// 準備が終わってない時とか直接アクセスが禁止されているコードは許可しない
			if (!m_beSet || (m_bitmapSize == 0) || (iUnicode < m_StartAddr) || (m_EndAddr < iUnicode)) {
				return false;
			}
			bool ret = false;
			int  isize = m_bitmapSize * m_bitmapSize / 8;
			byte[] Update = {cons_Update};
			byte[] NoUpdate = {cons_NoUpdate};
			try {
				// Record offset = header + index * (bitmap + 2 flags) + 2 size bytes. E.g. size
				// 64, code E001: 21 + 1 * 514 + 2 = 537.
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek(seek, System.IO.SeekOrigin.Begin);
				if (isUpdate) {
					Write(Update, 0, 1);
				} else {
					Write(NoUpdate, 0, 1);
				}
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "更新フラグの設定に失敗しました。\n" + e.Message.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Resets the update flag of all 6400 records, one seek each, leaving existence flags and
		/// bitmaps alone.
		/// </summary>
		public bool AllClearUpdateFlg() {
			if (!m_beSet || (m_bitmapSize == 0)) {
				return false;
			}
			bool ret = false;
			int  isize = m_bitmapSize * m_bitmapSize / 8;
			byte[] NoUpdate = {cons_NoUpdate};
			try {
				for (char iUnicode = m_StartAddr; iUnicode <= m_EndAddr; iUnicode ++) {
					int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
					Seek(seek, System.IO.SeekOrigin.Begin);
					Write(NoUpdate, 0, 1);
				}
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "全更新フラグのオフに失敗しました。\n" + e.Message.ToString();
			}
			return ret;
		}

		public bool SetBitmapData(char iUnicode, ref byte[] iBitmapData) {
			// 準備が終わってない時とかビットマップサイズが異なるデータは許可しない
			if (!m_beSet || (m_bitmapSize == 0)) {
				return false;
			}
			#region 引数チェック
			if (iBitmapData == null) {
				throw new System.Exception("iBitmapData値が null ！！");
			}
			#endregion

			// Any byte other than 0xFF makes the code present; an all-0xFF bitmap is stored as
			// cons_Invalid.
			bool isNotEmpty = false;
			for(int i=0; i < iBitmapData.Length; i++) {
				if (iBitmapData[i] != 0xFF) {
					isNotEmpty = true;
					break;
				}
			}

			bool ret = false;
			try {
				int isize = m_bitmapSize * m_bitmapSize / 8;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek(seek, System.IO.SeekOrigin.Begin);
				#region 引数チェック(サイズ)
				// Inside the try, so a wrong length returns false with a message; the null check
				// above throws instead.
				if (iBitmapData.Length != isize) {
					throw new System.Exception("管理ビットマップサイズと書き込むサイズが異なります。（IN=" + iBitmapData.Length + " MELVAVEL=" + isize + "）");
				}
				#endregion
				// Writing always marks the record updated.
				byte[] Update = {cons_Update, (byte)(isNotEmpty ? cons_Valid : cons_Invalid)};
				Write(Update, 0, 2);
				Write(iBitmapData, 0, iBitmapData.Length);
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] のビットマップデータを書き込めません。\n"+e.Message.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Marks the record updated and absent and blanks its bitmap with 0xFF, one byte per Write
		/// call.
		/// </summary>
		public bool Delete(char iUnicode) {
			bool ret = false;
			try {
				int isize = m_bitmapSize * m_bitmapSize / 8;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek(seek, System.IO.SeekOrigin.Begin);
				byte[] tmp = { cons_Update, cons_Invalid };
				Write(tmp, 0, 2);
				tmp[0] = 0xFF;
				for (int i = 0; i < isize; i++) {
					Write(tmp, 0, 1);
				}
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] のビットマップデータを書き込めません。\n" + e.Message.ToString();
			}
			return ret;
		}

		
		/// <summary>
		/// The caller allocates oBitmapData and its length stands in for the bitmap size in the
		/// offset, so it must equal m_bitmapSize * m_bitmapSize / 8 or another position is read.
		/// </summary>
		public override int GetBitmapData(char iUnicode, ref byte[] oBitmapData) {
			// 準備が終わってない時は許可しない
			if (!m_beSet || (m_bitmapSize == 0)) {
				return -1;
			}
			#region 引数チェック
			if (oBitmapData == null) {
				throw new System.Exception("oBitmapData値が null ！！");
			}
			#endregion
			int ret = -1;
			try {
				int isize = oBitmapData.Length;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek(seek, System.IO.SeekOrigin.Begin);
				byte[] tmp = new byte[2];
				Read(tmp, 0, 2);
				Read(oBitmapData, 0, isize);
				// Tens digit 1 when updated, ones digit 1 when present, giving 0, 1, 10 or 11; -1
				// means not ready or a failed read.
				if (tmp[0] != cons_NoUpdate) {
					ret = 10;
					if (tmp[1] == cons_Valid) ret = 11;
				} else {
					ret = 0;
					if (tmp[1] == cons_Valid) ret = 1;
				}
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] のビットマップデータを読み込めません。\n"+e.Message.ToString();
			}
			return ret;
		}

		public override int GetBitmap(char iUnicode, ref Bitmap ioBitmap) {
			if (!m_beSet || (m_bitmapSize == 0)) {
				return -1;
			}
			int isize = m_bitmapSize * m_bitmapSize / 8;
			byte[] bitmapData = new byte[isize];
			int ret = GetBitmapData(iUnicode, ref bitmapData);
			// Blank codes (results 0 and 10) are converted as well, unlike in EufStream.
			if (ret >= 0) {
				BmpUtil.TransformToMono (m_bitmapSize, ref bitmapData, ref ioBitmap);
			}
			return ret;
		}

		/// <summary>
		/// Reads only the two flag bytes and ignores the update flag; a failed read gives false
		/// with a message.
		/// </summary>
		public override bool ValidCode (char iUnicode) {
			if (!m_beSet) {
				return false;
			}
			// 直接アクセスが禁止されているコードは許可しない
			if ((iUnicode < m_StartAddr) || (m_EndAddr < iUnicode)) {
				return false;
			}
			bool ret = false;
			try {
				int isize = m_bitmapSize * m_bitmapSize / 8;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek(seek, System.IO.SeekOrigin.Begin);
				byte[] tmp = new byte[2];
				Read(tmp, 0, 2);
				ret = (tmp[1] == cons_Valid);
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] のビットマップステータスを読み込めません。\n" + e.Message.ToString();
			}
			return ret;
		}

		/// <summary>
		/// One seek and read per code, 6400 in all; iStart ends on the highest present code, or
		/// E000 if none is present.
		/// </summary>
		public override BaseEudcStream.Info GetStatus() {
			char iStart = m_StartAddr;
			int iMapnum = 0;
			for (char i = m_StartAddr; i <= m_EndAddr; i ++) {
				if (ValidCode(i)) {
					iStart = i;
					iMapnum ++;
				}
			}
			return new BaseEudcStream.Info(iStart, iMapnum);
		}

		/// <summary>
		/// Copies raw bytes from the record's update flag onward; a whole record is the bitmap plus
		/// 2 flags, e.g. 514 bytes for size 64, and a longer array runs into the next record.
		/// </summary>
		public bool GetRecord(char iUnicode, ref byte[] oRecord) {
			if (!m_beSet || (m_bitmapSize == 0)) {
				return false;
			}
			#region 引数チェック
			if (oRecord == null) {
				throw new System.Exception("oRecord値が null ！！");
			}
			#endregion
			bool ret = false;
			try {
				int isize = m_bitmapSize * m_bitmapSize / 8;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek (seek, System.IO.SeekOrigin.Begin);
				Read (oRecord, 0, oRecord.Length);
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString ((int)iUnicode, 16).ToUpper()+ "] のビットマップレコードを読み込めません。\n"+e.Message.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Writes the caller's bytes unchecked from the update flag onward, so the flags are stored
		/// as given; a record taken by GetRecord from a file of the same size copies a code whole.
		/// </summary>
		public bool SetRecord(char iUnicode, ref byte[] iRecord) {
			if (!m_beSet || (m_bitmapSize == 0)) {
				return false;
			}
			#region 引数チェック
			if (iRecord == null) {
				throw new System.Exception("oRecord値が null ！！");
			}
			#endregion
			bool ret = false;
			try {
				int isize = m_bitmapSize * m_bitmapSize / 8;
				int seek = cons_head.Length + (iUnicode - Def.GAIJI_START_ADDR) * (isize + 2) + 2;
				Seek (seek, System.IO.SeekOrigin.Begin);
				Write (iRecord, 0, iRecord.Length);
				ret = true;
			} catch (System.Exception e) {
				m_ErrMessage = "コード[" + Convert.ToString ((int)iUnicode, 16).ToUpper()+ "] のビットマップレコードを書き込めません。\n"+e.Message.ToString();
			}

			return ret;
		}

		#endregion

		#region Disposeメソッド

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		#endregion
	}
}
