/*
 * Starts the Windows Forms app: it sets Program.isReg from the licence check once, then runs
 * FormEudcGenerator with the first argument or an empty string.
 */
using System;
using System.Windows.Forms;
using System.IO;
using TorleVio.Dev.Common;

namespace EudcGenerator
{
	/// <summary>
	/// 外字作成の実行状態
	/// </summary>
	public enum State
	{
		Preapering,
		Working,
		Completed,
		Cancel,
		Err,
		Abort,
	}

	static class Program
	{
		/// <summary>
		/// Defaults to true and is replaced in Main before any form is created.
		/// </summary>
		public static bool isReg = true;

		/// <summary>
		/// アプリケーションのメイン エントリ ポイント
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			Def def = new Def( Path.GetDirectoryName( Application.ExecutablePath ) );
			isReg = Def.isLicense( def.GetISBN() );

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			// 第１引数は外字管理ファイル（省略時は選択画面）
			Application.Run( new FormEudcGenerator( args.Length > 0 ? args[0] : "" ) );
		}
	}
}
