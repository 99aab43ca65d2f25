/*
 * Starts the launcher form, passing the first command-line argument or an empty string when none
 * is given.
 */
using System;
using System.Windows.Forms;
using System.IO;
using TorleVio.Dev.Common;

namespace MelvavelCenter
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイント
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			// The folder comes from the executable's path, so it does not depend on the working
			// directory.
			string nowDir = Path.GetDirectoryName( Application.ExecutablePath );
			Def def = new Def( nowDir );
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			// 第１引数が admin で始まれば管理者モード
			Application.Run( new FormMelvavelCenter( args.Length > 0 ? args[0] : "" ) );
		}
	}
}
