/*
 * Reads a font file of user-defined characters as a FileStream. The constructor opens the file,
 * records whether access is read-only, then calls the subclass's InitialSetting. The protected
 * range, flag and message fields behind the read-only properties are meant to be filled during
 * that call. Subclasses also supply the extension, bitmap size, code check, bitmap extraction and
 * status.
 */
using System;
using System.Drawing;
using System.IO;

namespace TorleVio.Dev.Common
{
    public abstract class BaseEudcStream : FileStream
    {
        #region protected変数定義
        /// <summary>
        /// The start sits at the top of the char range and m_EndAddr at '\0', so until a subclass
        /// sets both, MapSize is 0 - 65535 + 1 = -65534.
        /// </summary>
        protected char m_StartAddr = '\uFFFF';
        protected char m_EndAddr;
        protected string m_ErrMessage = "";
        protected bool m_beSet = false;
        protected bool m_readOnly = true;
        #endregion

        #region 読み取り専用プロパティ
        public abstract string Extension
        {
            get;
        }

        public int StartAddr
        {
            get { return m_StartAddr; }
        }

        public int EndAddr
        {
            get { return m_EndAddr; }
        }

        /// <summary>マッピング サイズ</summary>
        public int MapSize
        {
            get { return ( m_EndAddr - m_StartAddr ) + 1; }
        }

        public abstract int BitmapSize
        {
            get;
        }

        public class Info
        {
            public char lastAddr;
            public int count;
            public Info( Char iLastAddr, int iCount )
            {
                lastAddr = iLastAddr;
                count = iCount;
            }
        }

        public bool beSet
        {
            get { return m_beSet; }
        }

        public string ErrMessage
        {
            get { return m_ErrMessage; }
        }

        #endregion

        #region クラス生成
        /// <summary>外字ファイル(TTF or FON)の読み込みを始めます</summary>
        /// <param name="path">ファイルのパス名</param>
        /// <param name="mode">ファイルの B オープン モード</param>
        public BaseEudcStream( string path, FileMode mode, FileAccess access, FileShare share )
            : base( path, mode, access, share )
        {
            // Any access other than Read, including ReadWrite, leaves m_readOnly false.
            m_readOnly = ( access == FileAccess.Read );
            // Runs inside the base constructor, so the subclass override sees its own field
            // initializers but nothing its constructor body assigns afterwards.
            InitialSetting();
        }
        #endregion

        #region メソッド定義
        /// <summary>
        /// Reads the first iBytes bytes big-endian: {0x01, 0x02} with iBytes 2 gives 1*256 + 2 =
        /// 258.
        /// </summary>
        protected int Byte2Int( byte[] inByte, int iBytes )
        {
            int num = 0;

            for( int idx = iBytes - 1; idx >= 0; idx-- )
            {
                num += inByte[idx] * ( int )Math.Pow( 256.0, ( iBytes - 1 - idx ) );
            }

            return num;
        }

        /// <summary>
        /// Byte配列を数値化します。
        /// </summary>
        /// <param name="inByte"></param>
        /// <param name="iBytes">数値として扱うByte数</param>
        /// <returns></returns>
        protected Int64 CByte2Long( byte[] inByte, int iBytes )
        {
            // Unlike Byte2Int, the bytes are taken little-endian: {0x01, 0x02} with iBytes 2 gives
            // 1 + 2*256 = 513.
            Int64 num = 0;

            for( int idx = 0; idx < iBytes; idx++ )
            {
                num += inByte[idx] * ( long )Math.Pow( 256.0, ( double )idx );
            }
            return num;
        }
        #endregion

        /// <summary>外字ファイルを解析できるように、初期設定をする</summary>
        protected abstract void InitialSetting();

        /// <summary>指定した文字が有効な外字コードかどうかを返します</summary>
        /// <param name="iUnicode">Unicode文字</param>
        /// <returns>有効な外字コードなら true</returns>
        public abstract bool ValidCode( char iUnicode );

        /// <summary>指定したUnicode文字に対応するビットマップ データを返します</summary>
        /// <param name="iUnicode">Unicode文字</param>
        /// <param name="oBitmapData">ビットマップ データを受け取る変数</param>
        /// <returns>0成功、負値＝エラー</returns>
        public abstract int GetBitmapData( char iUnicode, ref byte[] oBitmapData );

        /// <summary>指定したUnicode文字に対応するBitmap オブジェクトを返します</summary>
        /// <param name="iUnicode">Unicode文字</param>
        /// <param name="ioBitmap">Bitmapオブジェクトを返す、Bitmap オブジェクトへの参照</param>
        /// <returns>0成功、負値＝エラー</returns>
        public abstract int GetBitmap( char iUnicode, ref Bitmap ioBitmap );

        /// <summary>最後の外字コードと登録件数を返します。</summary>
        /// <returns>Info クラスのインスタンス</returns>
        public abstract Info GetStatus();
    }
}
