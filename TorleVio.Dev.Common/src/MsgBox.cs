/*
 * Shows a standard message box centered over its owner window, with the process name added to the
 * caption. The static Show overloads fill in defaults and create a private instance that holds the
 * owner. ShowAlert then installs a CBT hook on the current thread, and HookProc moves the box once
 * when it activates and removes itself.
 */
using System;
using System.Windows.Forms;

namespace TorleVio.Dev.Common
{
	public class MsgBox
	{
		#region ----- Static Method
		public static DialogResult Show(
			IWin32Window owner, string messageBoxText, string caption,
			MessageBoxButtons button, MessageBoxIcon icon, MessageBoxDefaultButton dfbutton )
		{
			#region ※ Title形成 ※

			// Only the part of the process name before the first dot is added, so "name.part"
			// gives "caption [name]". If the lookup throws, the caption is used as given.
			string logName = caption;

			try
			{
				logName	+=
					" [" + System.Diagnostics.Process.GetCurrentProcess().ProcessName.Split( '.' )[0] + "]";
			}
			catch( Exception ){}
			#endregion
			
			MsgBox msgbox = new MsgBox( owner );
			return msgbox.ShowAlert( messageBoxText, logName, button, icon, dfbutton );
		}
		
		public static DialogResult Show(
			IWin32Window owner, string messageBoxText, string caption,
			MessageBoxButtons button, MessageBoxIcon icon )
		{
			return MsgBox.Show( owner, messageBoxText, caption, button, icon, MessageBoxDefaultButton.Button1 );
		}
		
		public static DialogResult Show(
			IWin32Window owner, string messageBoxText, string caption, MessageBoxButtons button)
		{
			return MsgBox.Show( owner, messageBoxText, caption, button, MessageBoxIcon.None, MessageBoxDefaultButton.Button1 );
		}
		#endregion

		#region ----- 自クラスメソッド
		//--->画面の中央で固定表示させる

		private const int		GWL_HINSTANCE = -6;

		/// <summary>
		/// Handle of the installed hook, set back to zero once HookProc removes it.
		/// </summary>
		private IntPtr			m_hHook = new IntPtr(0);
		private IWin32Window	m_ownerWindow;

		private MsgBox( IWin32Window window )
		{
			m_ownerWindow = window;
		}

		private DialogResult ShowAlert(
			string messageBoxText, string caption,
			MessageBoxButtons button, MessageBoxIcon icon, MessageBoxDefaultButton dfbutton )
		{
			// With no owner, or when any hook step throws, the box is shown normally and is not
			// moved.
			if( m_ownerWindow != null )
			{
				try
				{
					// Reads the owner's module instance for SetWindowsHookEx, and the hook is
					// limited to this thread.
					IntPtr	hInstance = Api.GetWindowLong( m_ownerWindow.Handle, GWL_HINSTANCE );
					IntPtr	pId = Api.GetCurrentThreadId();
					// A CBT hook on the current thread catches the message box as it activates, so
					// it can be moved over the owner. The delegate is kept alive until the box closes,
					// since the native hook holds only a pointer to it.
					Api.HOOKPROC	hookProc = new Api.HOOKPROC( this.HookProc );
					m_hHook = Api.SetWindowsHookEx( Api.WH_CBT, hookProc, hInstance, pId );
					DialogResult	result = MessageBox.Show( m_ownerWindow, messageBoxText, caption, button, icon, dfbutton );
					GC.KeepAlive( hookProc );
					return result;
				}
				catch( Exception )
				{}
			}
			return MessageBox.Show( m_ownerWindow, messageBoxText, caption, button, icon, dfbutton );
		}
		
		private IntPtr HookProc( int nCode, IntPtr wParam, IntPtr lParam )
		{
			if( nCode == Api.HCBT_ACTIVATE )
			{
				Api.RECT	rctOwner = new Api.RECT( 0, 0, 0, 0 );
				Api.RECT	rctMsgbox = new Api.RECT( 0, 0, 0, 0 );
				
				Api.GetWindowRect( m_ownerWindow.Handle, out rctOwner );
				Api.GetWindowRect( wParam, out rctMsgbox );
				
				// Centers on the owner. Example: an owner at left 100 and 800 wide with a 300-wide
				// box gives Left = 100 + 400 - 150 = 350.
				int		Top = rctOwner.Top + ( rctOwner.Bottom - rctOwner.Top ) / 2 - ( rctMsgbox.Bottom - rctMsgbox.Top ) / 2;
				int		Left = rctOwner.Left + ( rctOwner.Right - rctOwner.Left ) / 2 - ( rctMsgbox.Right - rctMsgbox.Left ) / 2;
				
				Api.SetWindowPos(
					wParam, (IntPtr) 0,
					Left, Top, 0, 0,
					(uint)( Api.SWP_NOACTIVATE | Api.SWP_NOSIZE | Api.SWP_NOZORDER ) );
				
				// The hook is removed on the first activation, so later activations leave the box
				// where it is.
				IntPtr	ret = Api.CallNextHookEx( m_hHook, nCode, wParam, lParam );
				
				Api.UnhookWindowsHookEx( m_hHook );
				m_hHook = new IntPtr(0);
				
				return ret;
			}

			// Every other CBT event is passed on unchanged.
			return Api.CallNextHookEx( m_hHook, nCode, wParam, lParam );
		}
		#endregion
	}
}
