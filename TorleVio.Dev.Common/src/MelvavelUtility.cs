/*
 * Holds static helpers for character codes, the fonts folder, the user's registered font, icons
 * and numeric checks, plus an abstract read-only TrueType stream. Subclasses fill that stream with
 * glyph offsets and outline data. setMaxGlyphSize walks the offset table to find the largest glyph
 * box. The make methods write font, glyph and path data as compact strings such as
 * min{X=0,Y=0}max{...}. The allot methods parse those strings back with regular expressions, and
 * MakeGlyphPath applies them to DataTable rows to rebuild a GraphicsPath.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Text;
using System.Drawing;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;


namespace TorleVio.Dev.Common
{
    public class MelvavelUtility
    {
        public static UInt32 Unicode2Sjis( char iGaijiMoji )
        {
            UInt32 wSjis = 0;
            // Encodes with code page 932; only a two-byte result is combined, high byte first, so
            // bytes 0x81 0x40 give 0x8140, and any other length returns 0.
            byte[] bGaiji = Encoding.GetEncoding( 932 ).GetBytes( iGaijiMoji.ToString() );
            if( bGaiji.Length == 2 )
            {
                wSjis = (uint)( bGaiji[ 0 ] * 256 + bGaiji[ 1 ] );
            }

            return wSjis;
        }

        #region Font関係
        public static string GetFontsFolderPath()
        {
            // The API call writes the folder into this buffer; its return code is not examined.
            StringBuilder stFontFolder = new StringBuilder( 260 );
            Api.SHGetFolderPath( IntPtr.Zero, Api.CSIDL_FONTS, IntPtr.Zero, 0, stFontFolder );
            return stFontFolder.ToString();
        }

        public static string GetNowEudcFile( ref int oValueCount )
        {
            // Opened under HKEY_CURRENT_USER, so the answer is per user.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( @"EUDC\932" );
            // 外字のリンクが一度も無いユーザーにはキー自体が無い
            if( key == null )
            {
                oValueCount = 0;
                return null;
            }
            // ValueCount counts every value under the key, not only the default font entry.
            oValueCount = key.ValueCount;
            // GetValue returns null when the value is absent, so the result can be null even when
            // the key exists.
            string stEudcFile = ( string )key.GetValue( "SystemDefaultEUDCFont" );
            key.Close();

            return stEudcFile;
        }

        public static string GetNowEudcFile()
        {
            int iValueCount = 0;
            // Convenience overload that discards the value count.
            return GetNowEudcFile( ref iValueCount );
        }
        #endregion

        public static Icon GetMelvavelIcon1()
        {
            return MelvavelCommon.Properties.Resources.Icon1;
        }

        public static Icon GetMelvavelIcon2()
        {
            return MelvavelCommon.Properties.Resources.Icon2;
        }

        public static bool IsNumeric( string stTarget )
        {
            double result;
            // Same current-culture NumberStyles.Any test as DBUtility.IsNumeric.
            return double.TryParse( stTarget, System.Globalization.NumberStyles.Any, null, out result );
        }

        public static string MakeLiteralPath(string iPath)
        {
            // Wraps the path in double quotes, e.g. C:\My Fonts\a.ttf becomes "C:\My Fonts\a.ttf";
            // quotes already inside are left as they are.
            return "\"" + iPath + "\"";
        }
    }


    /// <summary>
    /// Ttfファイルをある程度操作できるクラス
    /// </summary>
    public abstract class TTFStream : FileStream
    {
        /// <summary>
        /// One outline step: START moves to P, LINE runs from the current point to P, and BEZIER
        /// runs from the current point to P with control points C1 and C2, which the two-argument
        /// constructor leaves at zero.
        /// </summary>
        public class PATH_DATA
        {
            public enum MODE
            {
                START,      // 開始
                LINE,       // 直線
                BEZIER,     // ベジエ曲線
            };

            #region パブリック変数定義
            public MODE mode;
            public PointF C1;
            public PointF C2;
            public PointF P;
            #endregion

            public PATH_DATA( MODE iMode, PointF iP1 )
            {
                mode = iMode;
                P = iP1;
            }

            public PATH_DATA( MODE iMode, PointF iC1, PointF iC2, PointF iP3 )
            {
                mode = iMode;
                C1 = iC1;
                C2 = iC2;
                P = iP3;
            }
        }

        /// <summary>
        /// Outline of one glyph: its name, box and offset, and one list of PATH_DATA per contour.
        /// </summary>
        public class GLYPH_DATA : IDisposable
        {
            #region パブリック変数定義
            public string gname;
            public PointF bMin;
            public PointF bMax;
            public SizeF offset;
            public List<PATH_DATA>[] Contours;
            #endregion

            public GLYPH_DATA( string iGName )
            {
                gname = iGName;
            }

            /// <summary>
            /// Must be called before Contours is used; it allocates only the array, so each list
            /// entry starts null.
            /// </summary>
            public void Initial( int iNumberOfContours )
            {
                Contours = new List<PATH_DATA>[ iNumberOfContours ];
            }

            /// <summary>
            /// A second call finds Contours null and does nothing.
            /// </summary>
            public void Dispose()
            {
                if( Contours != null )
                {
                    foreach( var item in Contours )
                    {
                        if( item != null )
                        {
                            item.Clear();
                        }
                    }
                }

                Contours = null;
            }
        }

        #region protected変数定義
        protected string m_ErrMessage = "";
        protected bool m_beSet;
        protected PointF m_bMin;
        protected PointF m_bMax;
        protected int m_count;
        protected SizeF m_maxGlyphSize = new SizeF( 0.0f, 0.0f );
        /// <summary>
        /// Maps a glyph name to the file offset of its glyph record; subclasses fill it, and
        /// setMaxGlyphSize seeks to these offsets.
        /// </summary>
        protected Dictionary<string, long> m_GlyfTbl = new Dictionary<string, long>();
        #endregion

        #region プロパティ
        public int GlyphCount
        {
            get { return m_GlyfTbl.Count; }
        }

        public bool beSet
        {
            get { return m_beSet; }
        }

        public string ErrMessage
        {
            get { return m_ErrMessage; }
        }

        public Dictionary<string, long> GlyfTbl
        {
            get { return m_GlyfTbl; }
        }

        public PointF bMin
        {
            get { return m_bMin; }
        }

        public PointF bMax
        {
            get { return m_bMax; }
        }

        public SizeF maxGlyphSize
        {
            get { return m_maxGlyphSize; }
        }
        #endregion

        /// <summary>
        /// Opens read-only while allowing other handles to read and write the same file.
        /// </summary>
        public TTFStream( string path ) : base( path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite )
        {

        }

        /// <summary>
        /// Byte配列を数値化します。
        /// </summary>
        /// <param name="inByte"></param>
        /// <param name="iBytes">数値として扱うByte数</param>
        /// <returns></returns>
        protected int Byte2Int( byte[] inByte, int iBytes )
        {
            // Big-endian: {0x01, 0x02} with iBytes 2 gives 1*256 + 2 = 258.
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
            // Little-endian: {0x01, 0x02} with iBytes 2 gives 1 + 2*256 = 513.
            Int64 num = 0;

            for( int idx = 0; idx < iBytes; idx++ )
            {
                num += inByte[idx] * ( long )Math.Pow( 256.0, ( double )idx );
            }
            return num;
        }

        protected void setMaxGlyphSize()
        {
            byte[] tmp;
            int len;

            //【グリフ全体のサイズ確認】
            foreach( var item in m_GlyfTbl )
            {
                // A fresh 8-byte buffer for each glyph, though each read fills only its first two
                // bytes.
                tmp = new byte[ 8 ];

                Seek( item.Value, SeekOrigin.Begin );
                Read( tmp, 0, 2 );  // #0-1	numberOfContours	2
                // Glyphs whose two-byte contour count reads as zero are skipped.
                len = Byte2Int( tmp, 2 );

                if( len > 0 )   // ループ処理をしない対応
                {
                    Int16 x, y, w, h;
                    Read( tmp, 0, 2 );  //  #2-3	xMin	2
                    // Byte2Int gives 0..65535; the cast to Int16 restores the sign, so 0xFFF6
                    // (65526) becomes -10.
                    x = (Int16)Byte2Int( tmp, 2 );
                    Read( tmp, 0, 2 );  //   #4-5	yMin	2
                    y = (Int16)Byte2Int( tmp, 2 );
                    Read( tmp, 0, 2 );  //   #6-7	xMax	2
                    w = (Int16)Byte2Int( tmp, 2 );
                    Read( tmp, 0, 2 );  //   #8-9	yMax	2
                    h = (Int16)Byte2Int( tmp, 2 );

                    // Turns the box into a size: xMin -10 and xMax 90 give a width of 100.
                    w = (Int16)( w - x );
                    h = (Int16)( h - y );
                    // The size only grows from its start at 0,0, so it ends as the largest width
                    // and the largest height, which may come from different glyphs.
                    if( m_maxGlyphSize.Width < w )
                    {
                        m_maxGlyphSize.Width = w;
                    }
                    if( m_maxGlyphSize.Height < h )
                    {
                        m_maxGlyphSize.Height = h;
                    }
                }
            }
        }

        protected override void Dispose( bool disposing )
        {
            // Closes the file first, then empties and drops the table, after which GlyfTbl returns
            // null.
            base.Dispose( disposing );

            if( m_GlyfTbl != null )
            {
                m_GlyfTbl.Clear();
                m_GlyfTbl = null;
            }
        }

        public abstract bool getGlyphData( ref GLYPH_DATA ioData );

        public static string makeGlyphAllHead( ref TTFStream ist )
        {
            // PointF and SizeF print as {X=.., Y=..} and {Width=.., Height=..}; removing spaces
            // gives e.g. min{X=0,Y=-200}max{X=1000,Y=800}mjbox{Width=1000,Height=1000}, the form
            // allotGlyphAllHead parses.
            return string.Format( "min{0}" +
                                  "max{1}" +
                                  "mjbox{2}",
                                  ist.bMin.ToString(),
                                  ist.bMax.ToString(),
                                  ist.maxGlyphSize.ToString()
                                ).Replace( " ", "" );
        }

        public static string makeGlyphHead( ref GLYPH_DATA gdata )
        {
            // Same form with off{Width=..,Height=..} for the glyph offset, read back by
            // allotGlyphHead.
            return string.Format( "min{0}" +
                                  "max{1}" +
                                  "off{2}",
                                  gdata.bMin.ToString(),
                                  gdata.bMax.ToString(),
                                  gdata.offset.ToString()
                                ).Replace( " ", "" );
        }

        /// <summary>
        /// PATH_DATAを文字列にして返します。
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string makeGlyphPath( PATH_DATA item )
        {
            // The mode is cut to its first letter, S, L or B, and C1 and C2 are written for every
            // mode, e.g. L:C1{X=0,Y=0}C2{X=0,Y=0}P{X=10,Y=20}.
            return string.Format( "{0}" +
                                  ":C1{1}" +
                                  "C2{2}" +
                                  "P{3}",
                                  item.mode.ToString()[ 0 ],
                                  item.C1.ToString(),
                                  item.C2.ToString(),
                                  item.P.ToString()
                                ).Replace( " ", "" );
        }

        public static void allotGlyphAllHead( string param, ref PointF bMin, ref PointF bMax, ref SizeF glyphSize )
        {
            // Anchored only at the start, so trailing text is ignored; numbers may hold only
            // digits, minus and period, and float.Parse reads them in the current culture.
            string stMatch = "^min{X=(?<minx>[-.0-9]+),Y=(?<miny>[-.0-9]+)}" +
                             "max{X=(?<maxx>[-.0-9]+),Y=(?<maxy>[-.0-9]+)}" +
                             "mjbox{Width=(?<width>[-.0-9]+),Height=(?<height>[-.0-9]+)}";

            Regex rg = new Regex( stMatch, RegexOptions.IgnoreCase | RegexOptions.Singleline );
            Match m = rg.Match( param );

            if( m.Success )
            {
                bMin.X = float.Parse( m.Groups[ "minx" ].Value );
                bMin.Y = float.Parse( m.Groups[ "miny" ].Value );
                bMax.X = float.Parse( m.Groups[ "maxx" ].Value );
                bMax.Y = float.Parse( m.Groups[ "maxy" ].Value );
                glyphSize.Width = float.Parse( m.Groups[ "width" ].Value );
                glyphSize.Height = float.Parse( m.Groups[ "height" ].Value );
            }
            else
            {
                // A mismatch throws instead of returning partial values.
                throw new Exception( "グリフ全体のヘッダ情報が異常です。" );
            }
        }

        public static void allotGlyphHead( string param, ref PointF bMin, ref PointF bMax, ref SizeF offset )
        {
            // Same pattern as allotGlyphAllHead, with off{...} in place of mjbox{...}.
            string stMatch = "^min{X=(?<minx>[-.0-9]+),Y=(?<miny>[-.0-9]+)}" +
                             "max{X=(?<maxx>[-.0-9]+),Y=(?<maxy>[-.0-9]+)}" +
                             "off{Width=(?<width>[-.0-9]+),Height=(?<height>[-.0-9]+)}";

            System.Text.RegularExpressions.Regex rg = new Regex( stMatch, RegexOptions.IgnoreCase | RegexOptions.Singleline );
            Match m = rg.Match( param );

            if( m.Success )
            {
                bMin.X = float.Parse( m.Groups[ "minx" ].Value );
                bMin.Y = float.Parse( m.Groups[ "miny" ].Value );
                bMax.X = float.Parse( m.Groups[ "maxx" ].Value );
                bMax.Y = float.Parse( m.Groups[ "maxy" ].Value );
                offset.Width = float.Parse( m.Groups[ "width" ].Value );
                offset.Height = float.Parse( m.Groups[ "height" ].Value );
            }
            else
            {
                throw new Exception( "グリフ全体のヘッダ情報が異常です。" );
            }
        }

        public static void allotGlyphPath( string param, ref PATH_DATA item )
        {
            string stMatch = "^(?<mode>[SBL]):" +
                             "C1{X=(?<c1x>[-.0-9]+),Y=(?<c1y>[-.0-9]+)}" +
                             "C2{X=(?<c2x>[-.0-9]+),Y=(?<c2y>[-.0-9]+)}" +
                             "P{X=(?<px>[-.0-9]+),Y=(?<py>[-.0-9]+)}";

            System.Text.RegularExpressions.Regex rg = new Regex( stMatch, RegexOptions.IgnoreCase | RegexOptions.Singleline );
            Match m = rg.Match( param );

            if( m.Success )
            {
                // P is set for every mode, but C1 and C2 only for B, so for S and L the item keeps
                // the control points from its previous use.
                item.P.X = float.Parse( m.Groups[ "px" ].Value );
                item.P.Y = float.Parse( m.Groups[ "py" ].Value );
                switch( m.Groups[ "mode" ].Value )
                {
                    case "S":
                        item.mode = PATH_DATA.MODE.START;
                        break;
                    case "L":
                        item.mode = PATH_DATA.MODE.LINE;
                        break;
                    case "B":
                        item.mode = PATH_DATA.MODE.BEZIER;
                        item.C1.X = float.Parse( m.Groups[ "c1x" ].Value );
                        item.C1.Y = float.Parse( m.Groups[ "c1y" ].Value );
                        item.C2.X = float.Parse( m.Groups[ "c2x" ].Value );
                        item.C2.Y = float.Parse( m.Groups[ "c2y" ].Value );
                        break;
                }
            }
            else
            {
                throw new Exception( "グリフ全体のヘッダ情報が異常です。" );
            }

        }

        public static GraphicsPath MakeGlyphPath( ref DataTable iDataTable, ref PointF outbMin, ref PointF outbMax, ref SizeF outOffset )
        {
            bool beGlyphHead = false;
            bool beStarted = false;
            PointF processingPoint = new PointF( 0, 0 );
            PATH_DATA itemPath = new PATH_DATA( PATH_DATA.MODE.START, new PointF( 0, 0 ) );

            GraphicsPath retPath = null;

            foreach( System.Data.DataRow iRow in iDataTable.Rows )
            {
                // Rows must carry seq1, seq2 and params columns and are taken in the table's own
                // order, which is not sorted here.
                int iSeq1 = int.Parse( iRow[ "seq1" ].ToString() );
                int iSeq2 = int.Parse( iRow[ "seq2" ].ToString() );
                string stParams = iRow[ "params" ].ToString();

                // まずは、グリフ全体のヘッダを読み込む
                if( iSeq1 == 0 && iSeq2 == 0 )
                {
                    // The row with seq1 = 0 and seq2 = 0 is the glyph header: it sets the out box
                    // and offset and starts a new path, and rows before it are ignored.
                    beGlyphHead = true;
                    allotGlyphHead( stParams, ref outbMin, ref outbMax, ref outOffset );
                    retPath = new GraphicsPath();
                }
                else if( beGlyphHead ) // グリフ全体のヘッダの後に見れる。
                {
                    allotGlyphPath( stParams, ref itemPath );

                    switch( itemPath.mode )
                    {
                        case PATH_DATA.MODE.START:
                            // A new START closes the figure in progress, so each contour becomes
                            // its own closed figure.
                            if( beStarted )
                            {
                                retPath.CloseFigure();
                            }
                            retPath.StartFigure();
                            beStarted = true;
                            processingPoint = itemPath.P;
                            break;
                        case PATH_DATA.MODE.LINE:
                            // LINE and BEZIER begin at the previous row's end point; before any
                            // START that point is (0,0).
                            retPath.AddLine( processingPoint, itemPath.P );
                            break;
                        case PATH_DATA.MODE.BEZIER:
                            retPath.AddBezier( processingPoint, itemPath.C1, itemPath.C2, itemPath.P );
                            break;
                    }

                    // Each row's P becomes the start of the next segment.
                    processingPoint = itemPath.P;
                }
            }

            if( beStarted )
            {
                retPath.CloseFigure();
            }
            // Null when the table has no header row; with a header but no START rows, the path
            // comes back empty.
            return retPath;
        }

    }
}
