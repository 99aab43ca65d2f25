/*
 * Reads glyph bitmaps from an EUF editor file opened read-only. InitialSetting checks the text
 * signature, finds the offset table, reads the first and last codes and loads one offset per code.
 * It then probes codes until one has a bitmap, which fixes BitmapSize for the file, and m_beSet
 * stays false if none is found. Each lookup goes from code to table entry to absolute offset to a
 * square bitmap, and GetBitmap, CheckBitmapData and GetStatus build on that read. Failures come
 * back as -1 or false with m_ErrMessage set; only misuse throws.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Permissions;
using System.Drawing;


namespace TorleVio.Dev.Common {
	public class EufStream : TorleVio.Dev.Common.BaseEudcStream {
		#region メンバ値定義

		/// <summary>
		/// Absolute offset of the bitmap table, read from byte 98; table entries are relative to
		/// it.
		/// </summary>
		private uint		m_bitmapTblAddr;
		/// <summary>
		/// Indexed by code minus m_StartAddr; a zero entry means the code has no bitmap.
		/// </summary>
		private long[]		m_BitmapTbl;
		private int			m_bitmapSize;

		#endregion

		#region プロパティ

		public override string Extension {
			get { return "EUF"; }
		}
		public override int BitmapSize {
			get { return m_bitmapSize; }
		}

		#endregion

		#region 初期化部

		public EufStream(string path)
			: base(path, System.IO.FileMode.Open,
						 System.IO.FileAccess.Read,
						 System.IO.FileShare.ReadWrite) {

		}

		protected override void InitialSetting() {
			if (CanRead && CanSeek) {
				byte[] b = new byte[64];
				Read(b, 0, 64);
				Encoding enc = Encoding.GetEncoding("Shift_JIS");
				string st = enc.GetString(b).ToLower();
				if (st.IndexOf("windows eudc editor bitmap file (uni-code)") == 0
				 || st.IndexOf("windows95 eudc editor bitmap file (uni-code)") == 0) {
					// i records the stage reached (1 table address, 2 code range, 3 offsets) and
					// appears in the error text.
					int i = 0;
					try {
						i = 1;
						this.Seek(98, SeekOrigin.Begin);
						Read(b, 0, 4);
						m_bitmapTblAddr = (uint)CByte2Long(b, 4);
						i++;
						// The first and last codes sit 6 bytes before the table address as
						// little-endian 16-bit values.
						this.Seek(m_bitmapTblAddr - 6, SeekOrigin.Begin);
						Read(b, 0, 4);
						m_StartAddr = (char)(b[0]+(b[1]<<8));
						if (m_StartAddr != Def.GAIJI_START_ADDR) {
							throw new System.Exception("外字の開始アドレスが E000 ではありません。 Start Addr["+Convert.ToString ((int)m_StartAddr, 16)+"]");
						}
						m_EndAddr = (char)(b[2]+(b[3]<<8));
						m_BitmapTbl = new long[this.MapSize];
						i++;
						// After the 4-byte read the position is the table address minus 2, so
						// entries start at the table address plus 14; e.g. a table at 0x1000 has
						// its codes at 0xFFA and its entries from 0x100E.
						this.Seek(16, SeekOrigin.Current);
						for (int j=0; j < this.MapSize; j++) {
							Read(b, 0, 4);
							m_BitmapTbl[j] = CByte2Long(b, 4);
						}
						// Set early because GetBitmapData refuses to run while it is false; it is
						// recomputed below.
						m_beSet = true;
						#region m_bitmapSize の初期化
						for(char j=m_StartAddr; j<=m_EndAddr; j++) {
							byte[] tmp = null;
							// GetBitmapData needs a null buffer, hence tmp is reset each pass;
							// empty slots return 0 and the loop goes on until a width comes back.
							m_bitmapSize = GetBitmapData(j, ref tmp);
							if (m_bitmapSize > 0) {
								break;
							}
						}
						m_beSet = (m_bitmapSize > 0);
						#endregion
					} catch (System.Exception e) {
						m_ErrMessage = "ファイルの外字情報を読み込めません。（"+i.ToString()+"）\n"+e.Message.ToString();
					}
				} else {
					m_ErrMessage = "ファイルはEUFファイルではありません。";
					return;
				}
			} else {
				m_ErrMessage = "ファイルを読み込めません。";
				return;
			}
		}

		#endregion

		#region 制御部

		public override bool ValidCode (char iUnicode) {
			// 準備が終わってないとか直接アクセスが禁止されているコードは許可しない
			if (!m_beSet || (m_BitmapTbl == null)) {
				return false;
			}
			// 直接アクセスが禁止されているコードは許可しない
			if ((iUnicode < m_StartAddr) || (m_EndAddr < iUnicode)) {
				return false;
			}
			return (0 < m_BitmapTbl [iUnicode - m_StartAddr]);
		}
		
		/// <summary>
		/// Returns the width, 0 for a code with no entry, or -1 when not ready, out of range or
		/// unreadable. A non-null oBitmapData throws outside the try and so reaches the caller.
		/// </summary>
		public override int GetBitmapData (char iUnicode, ref byte[] oBitmapData) {
			// 準備が終わってないとか直接アクセスが禁止されているコードは許可しない
			if (!m_beSet || (m_BitmapTbl == null)) {
				return -1;
			}
			// 直接アクセスが禁止されているコードは許可しない
			if ((iUnicode < m_StartAddr) || (m_EndAddr < iUnicode)) {
				return -1;
			}

			#region 引数チェック
			if (oBitmapData != null) {
				throw new System.Exception("oBitmapData値は null で呼び出すこと！！");
			}
			#endregion

			byte[] tmp = new byte[4];
			int ret = 0;
			long seek = m_BitmapTbl[iUnicode - m_StartAddr];
			if (seek != 0) {
				seek += m_bitmapTblAddr;
				int i = 0;
				try {
					i = 1;
					Seek(seek + 4, SeekOrigin.Begin);
					Read(tmp, 0, 4);
					int iw = tmp[0] + (tmp[1]<<8);
					int ih = tmp[2] + (tmp[3]<<8);
					// Bitmaps must be square, non-zero and all one size; the first one read sets
					// m_bitmapSize if it is still zero.
					if ((iw != ih) || (iw == 0)) {
						throw new System.Exception("ビットマップサイズが異常です。（X=" + iw.ToString() + " Y=" + ih.ToString() + "）");
					} else if (m_bitmapSize == 0) {
						m_bitmapSize = iw;
					} else if (iw != m_bitmapSize) {
						throw new System.Exception("ビットマップサイズが一定ではありません。（X=" + iw.ToString() + " OLD=" + m_bitmapSize.ToString()+ "）");
					}
					// One bit per pixel: 64 by 64 gives 64 * 64 / 8 = 512 bytes.
					int isize = iw*ih/8;
					oBitmapData = new byte[isize];
					i ++;
					Read(oBitmapData, 0, isize);
					ret = iw;
				} catch (System.Exception e) {
					m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] Offset[" + Convert.ToString(seek, 16) + "] のビットマップデータが読み込めません。（"+i.ToString()+"）\n"+e.Message.ToString();
					ret = -1;
				}
			}
			return ret;
		}

		public override int GetBitmap (char iUnicode, ref Bitmap ioBitmap) {
			if (!m_beSet || (m_bitmapSize == 0)) {
				return -1;
			}
			byte[] buf = null;
			int ret = GetBitmapData(iUnicode, ref buf);
			// Codes with no entry return 0 and leave ioBitmap untouched.
			if (ret > 0) {
				BmpUtil.TransformToMono(m_bitmapSize, ref buf, ref ioBitmap);
			}
			return ret;
		}

		/// <summary>
		/// ビットマップ内容を解析して確認する（わざと外字未登録状態のビットマップを作る為）
		/// </summary>
		/// <param name="iUnicode">チェックコード定義</param>
		public int CheckBitmapData(char iUnicode) {
			// 準備が終わってないとか直接アクセスが禁止されているコードは許可しない
			if (!m_beSet || (m_BitmapTbl == null)) {
				return -1;
			}
			// 直接アクセスが禁止されているコードは許可しない
			if ((iUnicode < m_StartAddr) || (m_EndAddr < iUnicode)) {
				return -1;
			}

			byte[] tmp = new byte[4];
			int ret = 0;
			long seek = m_BitmapTbl[iUnicode - m_StartAddr];
			if (seek != 0) {
				seek += m_bitmapTblAddr;
				int i = 0;
				try {
					i = 1;
					Seek(seek + 4, SeekOrigin.Begin);
					Read(tmp, 0, 4);
					int iw = tmp[0] + (tmp[1]<<8);
					int ih = tmp[2] + (tmp[3]<<8);
					if ((iw != ih) || (iw == 0)) {
						throw new System.Exception("ビットマップサイズが異常です。（X=" + iw.ToString() + " Y=" + ih.ToString() + "）");
					} else if (m_bitmapSize == 0) {
						m_bitmapSize = iw;
					} else if (iw != m_bitmapSize) {
						throw new System.Exception("ビットマップサイズが一定ではありません。（X=" + iw.ToString() + " OLD=" + m_bitmapSize.ToString()+ "）");
					}
					int isize = iw*ih/8;
					byte[] bitmapData = new byte[isize];
					i ++;
					Read(bitmapData, 0, isize);
					ret = 0;
					for(int j=0; j<isize; j++) {
						if (bitmapData[j] != 0xFF) {
							ret = iw;
							break;
						}
					}
				} catch (System.Exception e) {
					m_ErrMessage = "コード[" + Convert.ToString((int)iUnicode, 16).ToUpper() + "] Offset[" + Convert.ToString(seek, 16) + "] のビットマップデータが読み込めません。（"+i.ToString()+"）\n"+e.Message.ToString();
					ret = -1;
				}
			}
			return ret;
		}
		/// <summary>
		/// Counts codes whose bitmap is not all 0xFF; iStart ends on the highest such code, or
		/// m_StartAddr if there is none.
		/// </summary>
		public override BaseEudcStream.Info GetStatus() {
			if (m_BitmapTbl == null) {
				throw new System.Exception("m_BitmapTblがまだ作成されてない！！");
			}
			char iStart = m_StartAddr;
			int iMapnum = 0;
			for (char i = m_StartAddr; i <= m_EndAddr; i ++) {
				long offset = m_BitmapTbl [i - m_StartAddr];
				if (offset != 0) {
					if (CheckBitmapData(i) > 0) {
						iStart = i;
						iMapnum ++;
					}
				}
			}
			return new BaseEudcStream.Info(iStart, iMapnum);
		}

		#endregion

		#region Disposeメソッド

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (m_BitmapTbl != null) {
				m_BitmapTbl = null;
			}
		}

		#endregion

	}
}
