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
	/// <summary>Folder beside the programs, as Application.StartupPath gives it.</summary>
	public static readonly string Bin = Application.StartupPath;

	[ThreadStatic] static System.Windows.Forms.Timer s_timer;

	public static void Reset( params DialogResult[] iAnswers )
	{
		if( s_timer == null ) {
			s_timer = new System.Windows.Forms.Timer { Interval = 30 };
			s_timer.Tick += delegate {
				foreach( Form f in new List<Form>( EnumerateForms() ) ) {
					if( f.GetType().Name == "MessageBoxForm" && f.Visible && f.DialogResult == DialogResult.None ) {
						Boxes.Add( (string)Field( f, "msgbox_text" ) );
						f.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
					}
				}
			};
			s_timer.Start();
		}
		Boxes.Clear();
		Answers.Clear();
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
		while( !iDone() && sw.ElapsedMilliseconds < iMs ) {
			Application.DoEvents();
			Thread.Sleep( 10 );
		}
		return iDone();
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

	/// <summary>Clicks a handler of the form, e.g. Click( form, "buttonMenu1_Click" ).</summary>
	public static void Click( object iForm, string iHandler )
	{
		Call( iForm, iHandler, null, EventArgs.Empty );
	}

	/// <summary>The lines the stand-in programs printed since the last call (STANDIN_LOG).</summary>
	public static string StandIns()
	{
		string log = Path.Combine( Path.GetTempPath(), "standin-tests.log" );
		Environment.SetEnvironmentVariable( "STANDIN_LOG", log );
		string text = File.Exists( log ) ? File.ReadAllText( log ) : "";
		File.Delete( log );
		return text;
	}
}
