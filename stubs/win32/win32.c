/*
 * Win32 stand-in (not Windows): the user32 / kernel32 / shell32 functions that the suite calls,
 * for running it under Mono on Linux. The build copies this one library into bin/ as
 * libuser32.so, libkernel32.so and libshell32.so, where Mono finds "user32.dll" and the others.
 *
 * - PostMessage / SendMessage to a window of this process go to Mono's Windows Forms queue
 *   through Mono's embedding API (System.Windows.Forms.XplatUI).
 * - The system menu, focus and power calls succeed and do nothing: Mono draws no system menu.
 * - The Windows EUDC editor (eudcedit.exe) is a host program and gets a plain stand-in here: its
 *   windows are fixed handles that exist while the eudcedit.exe stand-in process runs (it calls
 *   EudcEditStandin). Its state lives in a file that both processes read, so the generator can
 *   find it, move its current code, read its status bar, blank or paste a glyph and save into
 *   the linked font's EUF.
 * - The message-box centring hook (SetWindowsHookEx …) is not here: MsgBox catches that.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <signal.h>
#include <unistd.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

typedef void *HANDLE;

/* ---- Mono's Windows Forms queue ---- */

static MonoObject *invoke( const char *nspace, const char *klass, const char *name, int argc, void *self, void **args )
{
	mono_thread_attach( mono_get_root_domain() );
	MonoImage *image = mono_image_loaded( strcmp( nspace, "System.Drawing" ) ? "System.Windows.Forms" : "System.Drawing" );
	if( image == NULL ) return NULL;
	MonoMethod *method = mono_class_get_method_from_name( mono_class_from_name( image, nspace, klass ), name, argc );
	MonoObject *exc = NULL;
	MonoObject *ret = method ? mono_runtime_invoke( method, self, args, &exc ) : NULL;
	return exc ? NULL : ret;
}

static HANDLE xplat( const char *name, HANDLE hWnd, unsigned msg, HANDLE wParam, HANDLE lParam )
{
	int imsg = (int)msg;
	void *args[] = { &hWnd, &imsg, &wParam, &lParam };
	MonoObject *ret = invoke( "System.Windows.Forms", "XplatUI", name, 4, NULL, args );
	if( ret == NULL ) return NULL;
	if( strcmp( name, "PostMessage" ) == 0 ) return (HANDLE)(long)*(MonoBoolean *)mono_object_unbox( ret );
	return *(HANDLE *)mono_object_unbox( ret );
}

/* ---- the EUDC editor's stand-in ---- */

#define H_MAIN		((HANDLE)0x7FFF0001L)	/* 外字エディタ */
#define H_CODEDLG	((HANDLE)0x7FFF0002L)	/* コードの選択 */
#define H_COPYDLG	((HANDLE)0x7FFF0003L)	/* 文字のコピー */
#define H_STATUS	((HANDLE)0x7FFF0004L)	/* msctls_statusbar32 */
#define H_COMBO		((HANDLE)0x7FFF0005L)	/* ComboBox */

enum { GLYPH_NONE, GLYPH_BLANK, GLYPH_BITS };

struct editor {
	int				pid;
	int				closed;
	HANDLE			dialog;			/* H_CODEDLG, H_COPYDLG or NULL */
	unsigned		code;
	int				glyph;
	int				size;			/* side of a pasted glyph */
	unsigned char	bits[8192];
	char			euf[4096];
};

static void editor_path( char *oPath, size_t iLen )
{
	const char *tmp = getenv( "TMPDIR" );
	snprintf( oPath, iLen, "%s/eudcedit-standin-%d", tmp ? tmp : "/tmp", (int)getuid() );
}

static int editor_load( struct editor *oEd )
{
	char path[4200];
	editor_path( path, sizeof path );
	FILE *f = fopen( path, "rb" );
	if( f == NULL ) return 0;
	int ok = fread( oEd, sizeof *oEd, 1, f ) == 1;
	fclose( f );
	return ok && !oEd->closed && kill( oEd->pid, 0 ) == 0;
}

/* Written aside and renamed, so that the other process never reads half a state. */
static void editor_save( const struct editor *iEd )
{
	char path[4200], tmp[4300];
	editor_path( path, sizeof path );
	snprintf( tmp, sizeof tmp, "%s.%d", path, (int)getpid() );
	FILE *f = fopen( tmp, "wb" );
	if( f == NULL ) return;
	fwrite( iEd, sizeof *iEd, 1, f );
	fclose( f );
	rename( tmp, path );
}

/* Runs the editor in the calling process until WM_CLOSE reaches its main window. */
int EudcEditStandin( const char *iEufPath )
{
	struct editor ed;
	memset( &ed, 0, sizeof ed );
	ed.pid = getpid();
	ed.dialog = H_CODEDLG;
	ed.code = 0xE000;
	snprintf( ed.euf, sizeof ed.euf, "%s", iEufPath );
	editor_save( &ed );
	while( editor_load( &ed ) ) usleep( 50000 );
	char path[4200];
	editor_path( path, sizeof path );
	unlink( path );
	return 0;
}

static unsigned rd( FILE *f, long iPos, int iBytes )
{
	unsigned char b[4] = { 0 };
	fseek( f, iPos, SEEK_SET );
	if( fread( b, 1, iBytes, f ) != (size_t)iBytes ) return 0;
	return b[0] | b[1] << 8 | ( iBytes > 2 ? ( b[2] << 16 | (unsigned)b[3] << 24 ) : 0 );
}

static void wr( FILE *f, long iPos, unsigned iValue, int iBytes )
{
	unsigned char b[4] = { iValue, iValue >> 8, iValue >> 16, iValue >> 24 };
	fseek( f, iPos, SEEK_SET );
	fwrite( b, 1, iBytes, f );
}

/* Writes the current glyph over the code's entry of the EUF, or appends one where it has none. */
static void editor_store( const struct editor *iEd )
{
	FILE *f = fopen( iEd->euf, "r+b" );
	if( f == NULL ) return;
	long table = rd( f, 98, 4 );
	unsigned start = rd( f, table - 6, 2 ), end = rd( f, table - 4, 2 );
	if( iEd->glyph != GLYPH_NONE && start <= iEd->code && iEd->code <= end ) {
		long entry = table + 14 + ( iEd->code - start ) * 4L;
		long ofs = rd( f, entry, 4 );
		/* the size of the code's own glyph, else of the first glyph in the file */
		int size = ofs != 0 ? (int)rd( f, table + ofs + 4, 2 ) : 0;
		for( unsigned c = start; size == 0 && c <= end; c++ ) {
			long o = rd( f, table + 14 + ( c - start ) * 4L, 4 );
			if( o != 0 ) size = rd( f, table + o + 4, 2 );
		}
		if( size == 0 ) size = iEd->glyph == GLYPH_BITS ? iEd->size : 64;
		if( ofs == 0 ) {
			fseek( f, 0, SEEK_END );
			ofs = ftell( f ) - table;
			wr( f, table + ofs, 0, 4 );
			wr( f, table + ofs + 4, size, 2 );
			wr( f, table + ofs + 6, size, 2 );
			wr( f, entry, ofs, 4 );
		}
		int len = size * size / 8;
		unsigned char bits[8192];
		memset( bits, 0xFF, sizeof bits );
		if( iEd->glyph == GLYPH_BITS && iEd->size == size ) memcpy( bits, iEd->bits, len );
		fseek( f, table + ofs + 8, SEEK_SET );
		fwrite( bits, 1, len, f );
	}
	fclose( f );
}

/* The clipboard's bitmap, one bit a pixel, set where the pixel is bright (Mono's clipboard
   gives no image: PLAN.md). */
static void editor_paste( struct editor *ioEd )
{
	MonoObject *image = invoke( "System.Windows.Forms", "Clipboard", "GetImage", 0, NULL, NULL );
	if( image == NULL ) return;
	MonoObject *width = invoke( "System.Drawing", "Image", "get_Width", 0, image, NULL );
	int size = width ? *(int *)mono_object_unbox( width ) : 0;
	if( size <= 0 || size * size / 8 > (int)sizeof ioEd->bits ) return;
	memset( ioEd->bits, 0, sizeof ioEd->bits );
	for( int y = 0; y < size; y++ ) {
		for( int x = 0; x < size; x++ ) {
			void *args[] = { &x, &y };
			MonoObject *color = invoke( "System.Drawing", "Bitmap", "GetPixel", 2, image, args );
			MonoObject *bright = color ? invoke( "System.Drawing", "Color", "GetBrightness", 0, mono_object_unbox( color ), NULL ) : NULL;
			if( bright && *(float *)mono_object_unbox( bright ) > 0.7f ) ioEd->bits[( y * size + x ) / 8] |= 0x80 >> ( x % 8 );
		}
	}
	ioEd->size = size;
	ioEd->glyph = GLYPH_BITS;
}

static int is_editor( HANDLE hWnd )
{
	return H_MAIN <= hWnd && hWnd <= H_COMBO;
}

static long editor_message( HANDLE hWnd, unsigned msg, long wParam, HANDLE lParam )
{
	struct editor ed;
	char text[32];
	if( !editor_load( &ed ) ) return 0;
	snprintf( text, sizeof text, "\x83\x52\x81\x5b\x83\x68: %04X", ed.code );	/* コード: E000 (CP932) */
	if( msg == 0x0100 && wParam == 0x0D && hWnd == ed.dialog ) {			/* WM_KEYDOWN VK_RETURN */
		if( hWnd == H_COPYDLG ) ed.glyph = GLYPH_BLANK;
		ed.dialog = NULL;
	} else if( msg == 0x0111 && hWnd == H_MAIN ) {							/* WM_COMMAND */
		switch( wParam ) {
		case 32795: ed.code++; ed.glyph = GLYPH_NONE; break;				/* 次のコード */
		case 32796: ed.code--; ed.glyph = GLYPH_NONE; break;				/* 前のコード */
		case 32797: ed.dialog = H_COPYDLG; break;							/* 文字のコピー */
		case 32779: editor_paste( &ed ); break;								/* 貼り付け */
		case 32781: editor_store( &ed ); break;								/* 保存 */
		}
	} else if( msg == 0x0010 && hWnd == H_MAIN ) {							/* WM_CLOSE */
		ed.closed = 1;
	} else if( msg == 0x0403 && hWnd == H_STATUS ) {						/* SB_GETTEXTLENGTH */
		return strlen( text );
	} else if( msg == 0x0402 && hWnd == H_STATUS ) {						/* SB_GETTEXT */
		strcpy( (char *)lParam, text );
		return strlen( text );
	}
	editor_save( &ed );
	return 0;
}

/* ---- user32 ---- */

int PostMessage( HANDLE hWnd, unsigned msg, HANDLE wParam, HANDLE lParam )
{
	if( is_editor( hWnd ) ) {
		editor_message( hWnd, msg, (long)wParam, lParam );
		return 1;
	}
	return xplat( "PostMessage", hWnd, msg, wParam, lParam ) != NULL;
}

HANDLE SendMessage( HANDLE hWnd, unsigned msg, HANDLE wParam, HANDLE lParam )
{
	if( is_editor( hWnd ) ) return (HANDLE)editor_message( hWnd, msg, (long)wParam, lParam );
	return xplat( "SendMessage", hWnd, msg, wParam, lParam );
}

HANDLE FindWindow( const char *iClass, const char *iTitle )
{
	struct editor ed;
	if( iTitle == NULL || !editor_load( &ed ) ) return NULL;
	if( strcmp( iTitle, "外字エディタ " ) == 0 && ed.dialog != H_CODEDLG ) return H_MAIN;
	if( strcmp( iTitle, "コードの選択" ) == 0 && ed.dialog == H_CODEDLG ) return H_CODEDLG;
	if( strcmp( iTitle, "文字のコピー" ) == 0 && ed.dialog == H_COPYDLG ) return H_COPYDLG;
	return NULL;
}

HANDLE FindWindowEx( HANDLE hParent, HANDLE hAfter, const char *iClass, const char *iTitle )
{
	if( FindWindow( NULL, "外字エディタ " ) == NULL || iClass == NULL ) return NULL;
	if( hParent == H_MAIN && strcmp( iClass, "msctls_statusbar32" ) == 0 ) return H_STATUS;
	if( hParent == H_STATUS && strcmp( iClass, "ComboBox" ) == 0 ) return H_COMBO;
	return NULL;
}

unsigned GetWindowThreadProcessId( HANDLE hWnd, unsigned *oPid )
{
	struct editor ed;
	*oPid = is_editor( hWnd ) && editor_load( &ed ) ? ed.pid : getpid();
	return *oPid;
}

HANDLE GetSystemMenu( HANDLE hWnd, int bRevert ) { return hWnd; }
int InsertMenuItem( HANDLE hMenu, unsigned uItem, int fByPosition, void *lpmii ) { return 1; }
int EnableMenuItem( HANDLE hMenu, unsigned uItem, unsigned uEnable ) { return 0; }
int SetForegroundWindow( HANDLE hWnd ) { return 1; }
HANDLE SetFocus( HANDLE hWnd ) { return NULL; }

int GetSystemMetrics( int iIndex )
{
	return iIndex == 21 ? 16 : 0;		/* SM_CXHSCROLL */
}

static struct prop { HANDLE hWnd; char name[64]; HANDLE data; } s_props[64];

int SetProp( HANDLE hWnd, const char *iName, HANDLE hData )
{
	for( int i = 0; i < 64; i++ ) {
		if( s_props[i].hWnd == NULL || ( s_props[i].hWnd == hWnd && strcmp( s_props[i].name, iName ) == 0 ) ) {
			s_props[i].hWnd = hWnd;
			snprintf( s_props[i].name, sizeof s_props[i].name, "%s", iName );
			s_props[i].data = hData;
			return 1;
		}
	}
	return 0;
}

HANDLE RemoveProp( HANDLE hWnd, const char *iName )
{
	for( int i = 0; i < 64; i++ ) {
		if( s_props[i].hWnd == hWnd && strcmp( s_props[i].name, iName ) == 0 ) {
			s_props[i].hWnd = NULL;
			return s_props[i].data;
		}
	}
	return NULL;
}

static HANDLE s_clipboardViewer;

HANDLE SetClipboardViewer( HANDLE hWnd )
{
	HANDLE next = s_clipboardViewer;
	s_clipboardViewer = hWnd;
	return next;
}

int ChangeClipboardChain( HANDLE hRemove, HANDLE hNext )
{
	if( s_clipboardViewer == hRemove ) s_clipboardViewer = hNext;
	return 1;
}

/* ---- kernel32: another process's memory is a buffer of this one ---- */

HANDLE OpenProcess( unsigned dwAccess, int bInherit, unsigned dwPid )
{
	return kill( dwPid, 0 ) == 0 ? (HANDLE)(long)dwPid : NULL;
}

HANDLE VirtualAllocEx( HANDLE hProcess, HANDLE lpAddress, unsigned dwSize, unsigned flType, unsigned flProtect )
{
	return calloc( 1, ( dwSize / 4096 + 1 ) * 4096 );
}

int VirtualFreeEx( HANDLE hProcess, HANDLE lpAddress, unsigned dwSize, unsigned dwFreeType )
{
	free( lpAddress );
	return 1;
}

int ReadProcessMemory( HANDLE hProcess, const void *lpBase, void *lpBuffer, unsigned nSize, int *oRead )
{
	memcpy( lpBuffer, lpBase, nSize );
	*oRead = nSize;
	return 1;
}

int WriteProcessMemory( HANDLE hProcess, void *lpBase, const void *lpBuffer, unsigned nSize, int *oWritten )
{
	memcpy( lpBase, lpBuffer, nSize );
	*oWritten = nSize;
	return 1;
}

int CloseHandle( HANDLE hObject ) { return 1; }

unsigned SetThreadExecutionState( unsigned esFlags )
{
	static unsigned s_state = 0x80000000U;		/* ES_CONTINUOUS */
	unsigned prev = s_state;
	s_state = esFlags;
	return prev;
}

/* ---- shell32 ---- */

int SHGetFolderPath( HANDLE hwnd, int nFolder, HANDLE hToken, int dwFlags, char *oPath )
{
	if( nFolder != 0x0014 ) return (int)0x80070057;		/* CSIDL_FONTS only; E_INVALIDARG */
	snprintf( oPath, 260, "%s/.fonts", getenv( "HOME" ) ? getenv( "HOME" ) : "" );
	return 0;
}
