/*
 * Declares P/Invoke signatures and constants for user32, kernel32 and shell32 so managed code can
 * call these functions directly. The class holds no state: every member is a constant, a type or a
 * static extern. The entries cover window messaging and lookup, system menus, the clipboard viewer
 * chain, window hooks, cross-process memory, sleep prevention and the special folder path.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TorleVio.Dev.Common
{
	/// <summary>
	/// Win32 API 定義（user32 / kernel32 / shell32）
	/// </summary>
	public class Api
	{
		#region 定数定義
		/// <summary>
		/// CSIDL value that is passed as nFolder to SHGetFolderPath.
		/// </summary>
		public const int	CSIDL_FONTS			= 0x0014;
		/// <summary>
		/// WH_CBT is the idHook for SetWindowsHookEx, and HCBT_ACTIVATE is the nCode a CBT hook
		/// receives just before a window is activated.
		/// </summary>
		public const int	WH_CBT				= 5;
		public const int	HCBT_ACTIVATE		= 5;
		/// <summary>
		/// Flags for SetWindowPos that are ORed together; SWP_NOSIZE | SWP_NOZORDER is 0x0005,
		/// which moves a window without resizing it or changing its Z order.
		/// </summary>
		public const uint	SWP_NOSIZE			= 0x0001;
		public const uint	SWP_NOZORDER		= 0x0004;
		public const uint	SWP_NOACTIVATE		= 0x0010;
		/// <summary>
		/// Messages sent to a window in the clipboard viewer chain; a viewer is expected to pass
		/// them on to the handle that SetClipboardViewer returned.
		/// </summary>
		public const int	WM_DRAWCLIPBOARD	= 0x0308;
		public const int	WM_CHANGECBCHAIN	= 0x030D;

		public enum SystemMetric : int
		{
			/// <summary>
			/// Index for GetSystemMetrics, used as the width of the arrow on a horizontal scroll
			/// bar.
			/// </summary>
			SM_CXHSCROLL = 21,
		}

		/// <summary>
		/// Continuous keeps the requested state until the next call; Continuous | SystemRequired is
		/// 0x80000001, and Continuous alone clears the earlier request.
		/// </summary>
		[Flags]
		public enum ExecutionState : uint
		{
			SystemRequired	= 0x00000001,
			DisplayRequired	= 0x00000002,
			Continuous		= 0x80000000,
		}

		/// <summary>
		/// cbSize must hold Marshal.SizeOf of this struct before InsertMenuItem is called;
		/// CharSet.Auto marshals dwTypeData as a Unicode string on NT systems.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
		public struct MENUITEMINFO
		{
			public uint		cbSize;
			public uint		fMask;
			public uint		fType;
			public uint		fState;
			public uint		wID;
			public IntPtr	hSubMenu;
			public IntPtr	hbmpChecked;
			public IntPtr	hbmpUnchecked;
			public IntPtr	dwItemData;
			public string	dwTypeData;
			public uint		cch;
			public IntPtr	hbmpItem;
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct RECT
		{
			public int	Left;
			public int	Top;
			public int	Right;
			public int	Bottom;
			public RECT( int iLeft, int iTop, int iRight, int iBottom )
			{
				Left = iLeft;
				Top = iTop;
				Right = iRight;
				Bottom = iBottom;
			}
		}

		/// <summary>
		/// The delegate passed to SetWindowsHookEx must stay referenced until UnhookWindowsHookEx,
		/// or the garbage collector may free it while native code still calls it.
		/// </summary>
		public delegate IntPtr HOOKPROC( int nCode, IntPtr wParam, IntPtr lParam );
		#endregion

		#region user32
		/// <summary>
		/// PostMessage queues the message and returns at once, while SendMessage waits until the
		/// target window has processed it.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern bool PostMessage( IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr SendMessage( IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr FindWindow( string lpClassName, string lpWindowName );

		/// <summary>
		/// A null class or title matches any window; passing the last handle found as
		/// hwndChildAfter steps through the matching children.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr FindWindowEx( IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow );

		/// <summary>
		/// With bRevert false it returns the window's menu copy so that items can be inserted or
		/// disabled.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern IntPtr GetSystemMenu( IntPtr hWnd, bool bRevert );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern bool InsertMenuItem( IntPtr hMenu, uint uItem, bool fByPosition, ref MENUITEMINFO lpmii );

		[DllImport( "user32.dll" )]
		public static extern bool EnableMenuItem( IntPtr hMenu, uint uIDEnableItem, uint uEnable );

		/// <summary>
		/// A named handle attached with SetProp stays on the window until RemoveProp removes it and
		/// returns it.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern bool SetProp( IntPtr hWnd, string lpString, IntPtr hData );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr RemoveProp( IntPtr hWnd, string lpString );

		[DllImport( "user32.dll" )]
		public static extern int GetSystemMetrics( SystemMetric smIndex );

		[DllImport( "user32.dll" )]
		public static extern bool SetForegroundWindow( IntPtr hWnd );

		[DllImport( "user32.dll" )]
		public static extern IntPtr SetFocus( IntPtr hWnd );

		/// <summary>
		/// Returns the thread id and writes the owning process id, which can then be given to
		/// OpenProcess.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern uint GetWindowThreadProcessId( IntPtr hWnd, out uint lpdwProcessId );

		/// <summary>
		/// Adds the window to the viewer chain and returns the next viewer; ChangeClipboardChain
		/// with that handle takes it out again.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern IntPtr SetClipboardViewer( IntPtr hWndNewViewer );

		[DllImport( "user32.dll" )]
		public static extern bool ChangeClipboardChain( IntPtr hWndRemove, IntPtr hWndNewNext );

		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr GetWindowLong( IntPtr hWnd, int nIndex );

		[DllImport( "user32.dll" )]
		public static extern bool GetWindowRect( IntPtr hWnd, out RECT lpRect );

		[DllImport( "user32.dll" )]
		public static extern bool SetWindowPos( IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags );

		/// <summary>
		/// The returned hook handle is what CallNextHookEx and UnhookWindowsHookEx take; dwThreadId
		/// is typed IntPtr here to match GetCurrentThreadId.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr SetWindowsHookEx( int idHook, HOOKPROC lpfn, IntPtr hMod, IntPtr dwThreadId );

		[DllImport( "user32.dll" )]
		public static extern IntPtr CallNextHookEx( IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam );

		[DllImport( "user32.dll" )]
		public static extern bool UnhookWindowsHookEx( IntPtr hhk );
		#endregion

		#region kernel32
		[DllImport( "kernel32.dll" )]
		public static extern IntPtr GetCurrentThreadId();

		/// <summary>
		/// The usual order is OpenProcess, VirtualAllocEx in the target, WriteProcessMemory or
		/// ReadProcessMemory, VirtualFreeEx, then CloseHandle on the process handle.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		public static extern IntPtr OpenProcess( uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId );

		[DllImport( "kernel32.dll" )]
		public static extern IntPtr VirtualAllocEx( IntPtr hProcess, IntPtr lpAddress, uint dwSize, uint flAllocationType, uint flProtect );

		[DllImport( "kernel32.dll" )]
		public static extern bool VirtualFreeEx( IntPtr hProcess, IntPtr lpAddress, uint dwSize, uint dwFreeType );

		[DllImport( "kernel32.dll" )]
		public static extern bool ReadProcessMemory( IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, uint nSize, out int lpNumberOfBytesRead );

		[DllImport( "kernel32.dll" )]
		public static extern bool WriteProcessMemory( IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, uint nSize, out int lpNumberOfBytesWritten );

		[DllImport( "kernel32.dll" )]
		public static extern bool CloseHandle( IntPtr hObject );

		/// <summary>
		/// Returns the previous state, or 0 if the call fails.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		public static extern ExecutionState SetThreadExecutionState( ExecutionState esFlags );
		#endregion

		#region shell32
		/// <summary>
		/// lpszPath needs a capacity of at least MAX_PATH (260); the return value is an HRESULT
		/// that is 0 on success.
		/// </summary>
		[DllImport( "shell32.dll", CharSet = CharSet.Auto )]
		public static extern int SHGetFolderPath( IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath );
		#endregion
	}
}
