using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Drives the programs' forms in this process: answers their message boxes and pumps messages.</summary>
public static class Gui
{
	/// <summary>The texts of the message boxes shown, in order.</summary>
	public static readonly List<string> Boxes = new List<string>();
	/// <summary>How to answer the next message boxes; OK once they run out.</summary>
	public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
	/// <summary>What to pick in the next file dialogs; null cancels.</summary>
	public static readonly Queue<string> Files = new Queue<string>();
	/// <summary>What to do with the next other dialogs (the programs' own modal forms).</summary>
	public static readonly Queue<Action<Form>> Dialogs = new Queue<Action<Form>>();
	/// <summary>Folder beside the programs, as Application.StartupPath gives it.</summary>
	public static readonly string Bin = Application.StartupPath;

	[ThreadStatic] static System.Windows.Forms.Timer s_timer;
	static readonly HashSet<Form> s_seen = new HashSet<Form>();

	public static void Reset( params DialogResult[] iAnswers )
	{
		if( s_timer == null ) {
			s_timer = new System.Windows.Forms.Timer { Interval = 30 };
			s_timer.Tick += delegate {
				foreach( Form f in new List<Form>( EnumerateForms() ) ) {
					if( !f.Visible || !f.Modal || !s_seen.Add( f ) ) continue;
					if( f.GetType().Name == "MessageBoxForm" ) {
						Boxes.Add( (string)Field( f, "msgbox_text" ) );
						f.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
					} else if( f.GetType().Name == "DialogForm" && Field( f, "owner" ) is FileDialog ) {
						object dlg = Field( f, "owner" );
						string file = Files.Count > 0 ? Files.Dequeue() : null;
						if( file != null ) ( (ComboBox)Field( dlg, "fileNameComboBox" ) ).Text = file;
						( (Button)Field( dlg, file != null ? "openSaveButton" : "cancelButton" ) ).PerformClick();
					} else if( Dialogs.Count > 0 ) {
						f.BeginInvoke( Dialogs.Dequeue(), f );	// after this tick, which must go on answering
					}
				}
			};
			s_timer.Start();
		}
		Boxes.Clear();
		Answers.Clear();
		Files.Clear();
		Dialogs.Clear();
		foreach( DialogResult r in iAnswers ) Answers.Enqueue( r );
	}

	static IEnumerable<Form> EnumerateForms()
	{
		foreach( Form f in Application.OpenForms ) yield return f;
	}

	/// <summary>Pumps messages until iDone holds or iMs pass; returns iDone().</summary>
	public static bool Pump( Func<bool> iDone, int iMs = 10000 )
	{
		Stopwatch sw = Stopwatch.StartNew();
		bool done;
		while( !( done = iDone() ) && sw.ElapsedMilliseconds < iMs ) {
			try {
				Application.DoEvents();
			}
			catch( Exception e ) when( e.StackTrace.Contains( "ThemeWin32Classic.DrawBorder" ) ) {
				// Mono drawing the frame of a window that is going away; Application.Run would
				// hand this to its thread-exception handler
			}
			Thread.Sleep( 10 );
		}
		return done;
	}

	public static void Pump( int iMs )
	{
		Pump( () => false, iMs );
	}

	public static object Field( object iObj, string iName )
	{
		for( Type t = iObj.GetType(); t != null; t = t.BaseType ) {
			FieldInfo f = t.GetField( iName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static );
			if( f != null ) return f.GetValue( iObj );
		}
		throw new MissingFieldException( iName );
	}

	public static object Call( object iObj, string iName, params object[] iArgs )
	{
		for( Type t = iObj.GetType(); t != null; t = t.BaseType ) {
			foreach( MethodInfo m in t.GetMethods( BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance ) ) {
				if( m.Name == iName && m.GetParameters().Length == iArgs.Length ) return m.Invoke( iObj, iArgs );
			}
		}
		throw new MissingMethodException( iName );
	}

	/// <summary>The processes running the program (Mono names them all mono-sgen).</summary>
	public static List<Process> Running( string iName )
	{
		List<Process> found = new List<Process>();
		foreach( string dir in Directory.GetDirectories( "/proc" ) ) {
			try {
				string[] args = File.ReadAllText( dir + "/cmdline" ).Split( '\0' );
				if( args.Length > 1 && Path.GetFileName( args[1].Replace( '\\', '/' ) ) == iName + ".exe" ) {
					found.Add( Process.GetProcessById( int.Parse( Path.GetFileName( dir ) ) ) );
				}
			}
			catch( Exception ) {}
		}
		return found;
	}

	/// <summary>Ends the processes of a program that a job started.</summary>
	public static void Kill( string iName )
	{
		foreach( Process p in Running( iName ) ) {
			p.Kill();
			p.WaitForExit();
		}
	}

	/// <summary>Clicks a handler of the form, e.g. Click( form, "buttonMenu1_Click" ).</summary>
	public static void Click( object iForm, string iHandler )
	{
		Call( iForm, iHandler, null, EventArgs.Empty );
	}

	/// <summary>The lines the stand-in programs printed since the last call (STANDIN_LOG).</summary>
	public static string StandIns()
	{
		string log = Path.Combine( Path.GetTempPath(), "standin-tests-" + Process.GetCurrentProcess().Id + ".log" );
		Environment.SetEnvironmentVariable( "STANDIN_LOG", log );
		byte[] all = File.Exists( log ) ? File.ReadAllBytes( log ) : new byte[0];
		string text = System.Text.Encoding.UTF8.GetString( all, (int)s_logRead, all.Length - (int)s_logRead );
		s_logRead = all.Length;
		return text;
	}
	static long s_logRead;
}
