/*
 * Keeps the edit history of glyph bitmaps in a temporary file as fixed-size records, each holding
 * a character code, the previous record and the new bitmap. AddUndo appends a record after
 * discarding any undone ones. DoUndo and DoRedo move m_pos back or forward and read the old or new
 * half of a record. Callers check the undo and redo properties before calling these, and
 * GetUpdateCodeList reads back the codes up to m_pos.
 */
using System;
using System.IO;

namespace MelvavelEditor
{
  class UndoRedoStream:FileStream
  {
    int m_bitmapSize;   // マスビットマップ辺長
    int m_recSize;      // レコードサイズ=ストリームの読み書き単位

    #region プロパティ---------------------------------------------------------------

    /// <summary>
    /// Index of the last applied record, with -1 meaning there is nothing to undo; it is kept apart
    /// from the file position, which the seeks below move freely.
    /// </summary>
    int m_pos = -1; // リドゥ・アンドゥが可能かどうかの判定用に、システムとは独立に操作位置情報を持っている。

    /// <summary>
    /// 現在の操作位置からリドゥ可能かどうか
    /// </summary>
    public bool redo
    { get { return (count - 1) > m_pos; } }

    /// <summary>
    /// 現在の操作位置からアンドゥ可能かどうか
    /// </summary>
    public bool undo
    { get { return 0 <= m_pos; } }

    /// <summary>
    /// ストリームに記録されている履歴数
    /// </summary>
    public int count
    { get { return (int)(this.Length / m_recSize); } }

    #endregion

    #region コンストラクタおよびその関連処理---------------------------------------

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="path">テンポラリファイルのフルパス</param>
    /// <param name="iBitmapSize">管理ビットマップの辺長（マス数）</param>
    public UndoRedoStream(string path, int iBitmapSize)
      : base(path, FileMode.Create, FileAccess.ReadWrite)
    {
      m_bitmapSize = iBitmapSize;
      // A record is a 2-byte code, the old record (a 2-byte prefix plus n*n/8 bitmap bytes) and
      // the new bitmap (n*n/8 bytes); for n=16 that is 4+32*2 = 68 bytes.
      m_recSize = 2 + 2 + m_bitmapSize * m_bitmapSize / 8 * 2;
      // 文字ID    + ビットマップID   + ビットマップ1データ分     + ビットマップ2データ分
    }
    #endregion

    #region Undoリストへの情報登録--------------------------------------------------

    /// <summary>
    /// ビットマップの操作情報をUNDOリストに登録する(旧ビットマップデータは外部ID "-2" のデータから取得する）
    /// </summary>
    /// <param name="iUnicode">UNICODE</param>
    /// <param name="iOldRecord">旧ビットマップ情報（外部ID "-2" のデータ）</param>
    /// <param name="iNewBitdata">新ビットマップ情報（nullは全白である事を示す）</param>
    public void AddUndo(char iUnicode, ref byte[] iOldRecord, ref byte[] iNewBitdata)
    {
      // The old record must be the bitmap bytes plus a 2-byte prefix, so for n=16 it must be 34
      // bytes long.
      if ((m_bitmapSize * m_bitmapSize / 8) != iOldRecord.Length - 2)
      {
        throw new Exception("管理ビットマップサイズが異なります[OLD]。（CLASS=" + (m_bitmapSize * m_bitmapSize / 8).ToString() + " IN[-2の値]=" + iOldRecord.Length.ToString() + "）");
      }

      m_pos++; // undo()で戻ってから書き込んだ場合、新規登録となり、
      // recの配置的にもこれまで記録されていたredoさせるべき情報が失われる。
      // ここではcount情報の補正を行い、undo/redoが可能かどうかの情報を正しく保つ。

      try
      {
        // Truncating the file to m_pos records drops every record after the previous position,
        // i.e. all undone edits that could have been redone; if truncating fails, the error is
        // swallowed and writing still goes to the end of the file.
        this.SetLength(m_pos * m_recSize);
      }
      catch (Exception)
      {
        // ほんとはcount-redoが本来のcountだが、ここで落ちていては表示がおかしくなる
      }
      // クラスで管理しているpos(undo,redoの判定を取る為だけに使用してる算数の結果型)
      // とFSで管理しているposを同期させる。
      this.Seek(0, SeekOrigin.End);	// undo()中に継続編集が始まった場合のためにmovetoendしておく

      byte[] charunicode = new byte[2];
      // The code is stored high byte first, so U+3042 becomes 0x30, 0x42; the readers below
      // rebuild it as high*256+low.
      charunicode[0] = (byte)(iUnicode / 256);
      charunicode[1] = (byte)(iUnicode % 256);
      this.Write(charunicode, 0, 2);
      this.Write(iOldRecord, 0, iOldRecord.Length);
      if (iNewBitdata == null)
      {
        // nullなら全白
        int len = m_bitmapSize * m_bitmapSize / 8;
        // A null new bitmap is written as n*n/8 bytes of 0xFF, the all-white form.
        byte[] wdot = new byte[1] { 0xFF };
        for (int i = 0; i < len; i++)
        {
          this.Write(wdot, 0, 1);
        }
      }
      else
      {
        this.Write(iNewBitdata, 0, iNewBitdata.Length);
      }
    }
    #endregion

    #region Undo/Redo処理(可能かどうかを含む)---------------------------------------

    /// <summary>
    /// Undo処理：戻った後あらたな編集したる場合に備え、情報は残しておく。
    /// </summary>
    /// <param name="oRecord"></param>
    /// <returns></returns>
    public char DoUndo(ref byte[] oRecord)
    {

      // 引数チェック
      if ((m_bitmapSize * m_bitmapSize / 8) != oRecord.Length - 2)
      {
        throw new Exception("管理ビットマップサイズが異なります。（CLASS=" + (m_bitmapSize * m_bitmapSize / 8).ToString() + " IN[-2の値]=" + oRecord.Length.ToString() + "）");
      }

      // 設定
      this.Seek(m_pos * m_recSize, SeekOrigin.Begin);
      // Reads the record at m_pos, which is the code followed by the whole old record with its
      // prefix; m_pos must not be -1, so undo has to be true.
      byte[] unicode = new byte[2];
      this.Read(unicode, 0, 2);
      this.Read(oRecord, 0, oRecord.Length);

      // ポインタを戻す
      m_pos--;

      // 戻り値返却
      return (char)(unicode[0] * 256 + unicode[1]);
    }

    /// <summary>
    /// Redo処理
    /// </summary>
    /// <param name="oNewBitdata"></param>
    /// <returns></returns>
    public char DoRedo(ref byte[] oNewBitdata)
    {
      // 引数チェック
      if ((m_bitmapSize * m_bitmapSize / 8) != oNewBitdata.Length)
      {
        throw new Exception("管理ビットマップサイズが異なります。（CLASS=" + (m_bitmapSize * m_bitmapSize / 8).ToString() + " IN=" + oNewBitdata.Length.ToString() + "）");
      }

      // ポインタを進める
      m_pos++;

      // 設定
      this.Seek(m_pos * m_recSize, SeekOrigin.Begin);
      // m_pos was advanced first, so the record read here exists only while redo was true.
      byte[] unicode = new byte[2];
      this.Read(unicode, 0, 2);
      // Skips the old record (its 2-byte prefix plus one bitmap) to reach the new bitmap at the
      // end of the record.
      this.Seek(m_bitmapSize * m_bitmapSize / 8 + 2, SeekOrigin.Current);
      this.Read(oNewBitdata, 0, oNewBitdata.Length);

      // 戻り値返却
      return (char)(unicode[0] * 256 + unicode[1]);
    }
    #endregion

    #region 汎用処理
    /// <summary>
    /// 現在編集したことのあるUnicodeをリドゥ・アンドゥ関係なしに取得する
    /// </summary>
    /// <param name="oCodeList"></param>
    /// <returns></returns>
    public int GetUpdateCodeList(ref char[] oCodeList)
    {
      #region 覚書
      // 逆順でリストを作ると編集されたのが新しい順になり、破壊ループが多発しそう
      // （すなわち運良く編集しても、キャッシュ割り当てが多重に行われて、ファイルサイズも上がりそう）
      // 素直に正順で取得すること

      // いったん、undo状態にかえって、roを無効にする
      // undoしたけど編集しなおされてないもの
      // は、内部セル情報的に古すぎるため使える情報ではない  としておく
      #endregion

      if (oCodeList != null)
      {
        // The list is always newly allocated below, so callers must pass null.
        throw new Exception("oCodeListはnullで呼び出すこと！！");
      }
      // Only records up to m_pos count, and undone records still in the file are left out; when
      // m_pos is -1 this returns 0 and oCodeList stays null.
      int codecnt = m_pos + 1;

      if (codecnt > 0)
      {
        oCodeList = new char[codecnt];

        // Codes are read oldest first, and a character edited more than once appears once per
        // edit.
        for (int i = 0; i <= m_pos; i++)
        {
          this.Seek(i * m_recSize, SeekOrigin.Begin);
          byte[] unicode = new byte[2];
          this.Read(unicode, 0, 2);
          oCodeList[i] = (char)(unicode[0] * 256 + unicode[1]);
        }
      }

      return codecnt;
    }
    #endregion

  }
}
