// Stand-in for the suite's programs that this repository does not hold (not those programs):
// it prints its own name and its arguments (and appends that line to the file STANDIN_LOG names,
// when set). Under the name EudcChanger it does that program's
// one job, linking a font as the EUDC font of all fonts (HKCU\EUDC\932 SystemDefaultEUDCFont);
// under the name eudcedit it is the Windows EUDC editor's stand-in (stubs/win32) and stays open
// until WM_CLOSE reaches the editor's main window.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using TorleVio.Dev.Common;

static class Program
{
	[DllImport( "user32.dll" )]
	static extern int EudcEditStandin( string iEufPath );

	static int Main( string[] args )
	{
		string name = Path.GetFileNameWithoutExtension( Environment.GetCommandLineArgs()[0] );
		string line = name + " " + string.Join( " ", args );
		Console.WriteLine( line );
		if( Environment.GetEnvironmentVariable( "STANDIN_LOG" ) != null ) {
			File.AppendAllText( Environment.GetEnvironmentVariable( "STANDIN_LOG" ), line + "\n" );
		}
		if( name == "EudcChanger" ) {
			// /s: /e:"<font path>"
			foreach( string arg in args ) {
				if( arg.StartsWith( "/e:" ) ) {
					RegistryKey key = Registry.CurrentUser.CreateSubKey( @"EUDC\932" );
					key.SetValue( "SystemDefaultEUDCFont", arg.Substring( 3 ).Trim( '"' ) );
					key.Close();
					return 0;
				}
			}
			return 1;
		}
		if( name == "eudcedit" ) {
			// The EUF beside the linked font, as EudcGenerator computes it.
			string euf = MelvavelUtility.GetNowEudcFile();
			euf = euf.ToUpper() == "EUDC.TTE" ? MelvavelUtility.GetFontsFolderPath() + "/EUDC.EUF" : euf.Substring( 0, euf.Length - 3 ) + "EUF";
			return EudcEditStandin( euf.Replace( '\\', '/' ) );
		}
		return 0;
	}
}
