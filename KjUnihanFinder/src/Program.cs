/*
 * Starts the application and holds shared helpers for database checks and glyph rendering. Main
 * waits briefly for any other process with the same name to exit, then refuses to start if one
 * remains. It sets the static isReg flag from a license check before showing FormList, and
 * makeGlyphImg later reads that flag to decide whether to stamp a "Sample" banner. CheckDBConnect
 * opens an ODBC connection and runs a probe query on mojiinfo. It returns an empty string on
 * success or an error message. makeGlyphImg builds an outline from glyph rows and paints it into a
 * square bitmap.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using TorleVio.Dev.Common;
using Melvavel = TorleVio.Dev.Common;
using TorleVio.Dev.Common.DB;

namespace KjUnihanFinder
{
    static class Program
    {
		/// <summary>
		/// Stays true until Main overwrites it; while false, makeGlyphImg overlays the "Sample"
		/// banner.
		/// </summary>
		public static bool isReg = true;

		[STAThread]
        static void Main()
        {
			System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
			String processName = process.ProcessName; 
			// Allows up to 20 polls of 100 ms, about two seconds, for a previous instance to exit.
			int retry = 20;

			while(System.Diagnostics.Process.GetProcessesByName(processName).Length> 1 && retry > 0)
			{
				System.Threading.Thread.Sleep(100);
				retry--;
			}

			if(System.Diagnostics.Process.GetProcessesByName(processName).Length > 1)
			{
				MessageBox.Show(processName + "は既に起動しています。" , "通知");
				return;
			}

			Def def = new Def(Path.GetDirectoryName(Application.ExecutablePath));
			isReg = Def.isLicense(def.GetISBN());

			Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormList());
        }

		/// <summary>
		/// Returns "" when both stages pass; the second stage runs only after the plain open/close
		/// succeeds.
		/// </summary>
		public static string CheckDBConnect(string iDBConnectString , bool iIsMDB )
		{
			string r = "";
			System.Data.Odbc.OdbcConnection con = new System.Data.Odbc.OdbcConnection();
			con.ConnectionString = iDBConnectString;

			try
			{
				con.Open();
				con.Close();
			}
			catch ( Exception ex )
			{
				r = "データベースへ接続できません。\nODBCデータソースが正しいか確認して下さい。\n\n" + ex.Message.ToString();
			}

			if ( r == "" )
			{
				try
				{
					con.Open();
					string sqlStr = "select top 1 ";

					// Int() works only on Access and row_number() only on SQL Server, so a
					// mismatched iIsMDB makes the probe throw.
					if ( iIsMDB )
					{
						sqlStr += "ucs,Int(123.45) from mojiinfo";
					}
					else
					{
						sqlStr += "row_number() over(order by ucs),ucs from mojiinfo";
					}
					
					System.Data.Odbc.OdbcCommand com = new System.Data.Odbc.OdbcCommand( sqlStr , con );
					// Results are discarded; only whether the statement throws matters.
					com.ExecuteNonQuery();
					con.Close();
				}
				catch ( Exception ex )
				{
					con.Close();
					r = "文字データテーブルが確認できません。\n接続DBのタイプ（SQL Server/Access-MDB）が正しいか、ODBCデータソースが正しいか確認して下さい。\n\n" + ex.Message.ToString();
				}
			}

			return r;
		}

		public static Bitmap makeGlyphImg( DBUtility dbu , string iGlyphName , int iBitmapSize , SizeF iMjSize , bool isAntiAlias , Brush iBackBrush )
		{
			Bitmap r = null;
			PointF outOrigin = new PointF( 0 , 0 );
			PointF outExtra = new PointF( 0 , 0 );
			SizeF centeringMove = new SizeF( 0 , 0 );

			// Doubles single quotes so the name fits inside the quoted literal below.
			string safeGlyphName = ( iGlyphName == null ) ? null : iGlyphName.Replace( "'" , "''" );
			DataTable dt = dbu.EasySelectToDataTable( "glyph", "glyphName='" + safeGlyphName + "'", "seq1,seq2");
	
			if ( dt != null )
			{
				GraphicsPath gp = TTFStream.MakeGlyphPath( ref dt , ref outOrigin , ref outExtra , ref centeringMove );
				
				if ( gp != null )
				{
					// Maps the larger glyph dimension onto the bitmap: 64 px with a 1000×1000 size
					// gives a rate of 0.064.
					float rate = iBitmapSize / Math.Max( iMjSize.Width , iMjSize.Height );

					r = new Bitmap( iBitmapSize , iBitmapSize );

					Graphics g = Graphics.FromImage( r );

					if ( isAntiAlias )
					{
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					}

					if ( iBackBrush != null )
					{
						g.FillRectangle( iBackBrush , 0 , 0 , r.Width , r.Height );
					}

					GraphicsState gs = g.Save();

					// Negative Y flips font coordinates, where y grows upward, into bitmap
					// coordinates, where y grows downward.
					g.ScaleTransform( rate , -rate );
					
					// A font y of outOrigin.Y + height lands on the top edge and outOrigin.Y lands
					// on the bottom.
					SizeF curPoint = new SizeF( -outOrigin.X , -outOrigin.Y - iMjSize.Height );
					g.TranslateTransform( curPoint.Width , curPoint.Height );
					g.TranslateTransform( centeringMove.Width , centeringMove.Height );  					

					g.FillPath( Brushes.Black , gp );
					gp.Dispose();
					// Resets the transform so the banner is drawn in pixels.
					g.Restore( gs );

					if ( iBackBrush != null && !isReg )
					{
						StringFormat sf = new System.Drawing.StringFormat();
						sf.Alignment = System.Drawing.StringAlignment.Center;
						sf.LineAlignment = System.Drawing.StringAlignment.Center;

						// Makes the band a seventh of the width: 64 px gives h = 9, a 6.3-point
						// font and a 13-px band.
						int h = r.Width / 7;
	
						Font font = new Font("Arial" , h * 0.7f );
						Pen pen = new Pen( Color.Black , 1 );

						pen.DashStyle = DashStyle.Dash;

						Rectangle rct = new Rectangle(0,(r.Height - h)/2-2,r.Width,h+4);

						g.FillRectangle( Brushes.White , rct );
						g.DrawString("Sample",font,Brushes.Black, rct, sf);

						rct.Inflate(-2,-2);
						g.DrawRectangle( pen , rct );

						sf.Dispose();
						font.Dispose();
						pen.Dispose();
					}	
					g.Dispose();
				}
			}

			// Falls back when there are no rows or no path.
			if ( r == null )
			{
				return new Bitmap( KjUnihanFinder.Properties.Resources.noimage );
			}
			else
			{
				return r;
			}
		}

		public static int FontAB(string inGlyphName)
		{
			// Returns 0 only when the name starts with "A-"; a missing "A-" (-1) or any later
			// position gives 1.
			if( inGlyphName.IndexOf("A-") != 0)
				return 1;
			else
				return 0;
		}



	}
}
