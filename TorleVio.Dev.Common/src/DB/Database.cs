/*
 * Wraps a single ODBC connection and runs SQL text against it, keeping the outcome of the last
 * call in IsError, ErrorMsg and SqlBuf. Each public operation first clears that state, so callers
 * must read it right after the call they care about. Open must succeed before Select or ExecSQL
 * will run; Update, Delete and Insert only build SQL strings and pass them to ExecSQL.
 * BeginTransaction stores a transaction that every later command joins until Commit or Rollback
 * clears the isBT flag. ODBC failures in Select and ExecSQL go through ErrorOut, which can show a
 * dialog and always throws.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

namespace TorleVio.Dev.Common.DB
{
  /// <summary>
  /// ODBC相当のデータベース管理をする
  /// </summary>
  public class Database: IDisposable
  {
    /// <summary>
    /// DB接続管理クラス
    /// GC
    /// </summary>
    ~Database()
    {
      // Close already disposes and nulls the connection, so an instance that was never opened or
      // was already closed does nothing here.
      if ( m_Connection != null ) {
        Close();
        m_Connection = null;
      }
    }

    /// <summary>
    /// DB接続管理クラス
    /// IDisposable実装
    /// </summary>
    void IDisposable.Dispose()
    {
      if ( m_Connection != null ) {
        Close();
        m_Connection = null;
      }
    }

    /// <summary>
    /// DB接続状況を取得する
    /// </summary>
    public bool isOpen
    {
      // Set only by a successful Open and cleared by Close; the commands themselves test the live
      // connection state, not this flag.
      get { return m_isOpen; }
    }

    protected bool m_isOpen = false;

    /// <summary>
    /// 自動トランザクションを設定 / 取得する
    /// </summary>
    public bool isBT
    {
      // Being public, the setter can change the flag without a transaction existing;
      // BeginTransaction then returns early, and Commit or Rollback act on whatever m_transaction
      // holds.
      get { return m_isBT; }
      set { m_isBT = value; }
    }

    protected bool m_isBT = false;

    /// <summary>
    /// 自動トランザクションを取得する
    /// </summary>
    public OdbcTransaction Transaction
    {
      // Returns null once Commit or Rollback has cleared the flag, even though the transaction
      // object is still kept in m_transaction.
      get { return m_isBT ? m_transaction : null;}
    }
    private OdbcTransaction m_transaction;

    /// <summary>
    /// ダイアログ表示を設定 / 取得する
    /// </summary>
    public bool showDialog
    {
      get { return m_showDialog; }
      set { m_showDialog = value; }
    }

    /// <summary>
    /// エラー状態を取得する
    /// </summary>
    public bool IsError
    {
      get { return m_isError; }
    }

    /// <summary>
    /// エラーメッセージを取得する
    /// </summary>
    public string ErrorMsg
    {
      get { return m_ErrorMsg; }
    }

    /// <summary>
    /// 最終SQLメッセージを取得する
    /// </summary>
    public string SqlBuf
    {
      get { return m_SqlBuf; }
    }

    protected bool m_isError = false;
    protected string m_ErrorMsg = "";
    protected string m_SqlBuf = "";
    /// <summary>
    /// Defaults to true, so SQL errors raise a message box unless the caller turns this off.
    /// </summary>
    protected bool m_showDialog = true;

    /// <summary>
    /// DBをオープンする
    /// </summary>
    /// <param name="iConnectStr">接続文字列</param>
    /// <returns>終了コード</returns>
    public bool Open(string iConnectStr)
    {
      bool rc = false;

      // Cleared before the already-open check, so a refused second Open returns false with IsError
      // still false.
      m_SqlBuf = "";
      m_ErrorMsg = "";
      m_isError = false;

      //--- DBオープン済み
      if ( m_Connection == null ) {
        m_Connection = new OdbcConnection(iConnectStr);
      } else {
        // An existing connection object is left untouched; call Close before opening with a
        // different connection string.
        return rc;
      }

      //--- SQL実行
      try {
        m_Connection.Open();
        m_isOpen = true;
        rc = true;
      } catch ( System.InvalidOperationException ex ) {
        System.Console.WriteLine( ex.Message );
        m_SqlBuf = "";
        m_ErrorMsg = ex.Message;
        m_isError = true;
      } catch ( OdbcException ex ) {
        System.Console.WriteLine( ex.Message );
        m_SqlBuf = "";
        m_ErrorMsg = ex.Message;
        m_isError = true;
      }
      // On failure the half-built connection is disposed and nulled, so a later Open can try
      // again.
      if ( !rc ) {
        m_Connection.Dispose();
        m_Connection = null;
      }

      return rc;
    }

    protected OdbcConnection m_Connection;

    public OdbcConnection GetConnection()
    {
      return m_Connection;
    }

    /// <summary>
    /// DBをクローズする
    /// </summary>
    public void Close()
    {
      m_SqlBuf = "";
      m_ErrorMsg = "";
      m_isError = false;

      // Only an open connection is closed explicitly; a connection in any other state is just
      // disposed.
      if ( m_Connection?.State == System.Data.ConnectionState.Open ) {
        try {
          m_Connection.Close();
        } catch ( System.InvalidOperationException ex ) {
          System.Console.WriteLine( ex.Message );
          m_SqlBuf = "";
          m_ErrorMsg = ex.Message;
          m_isError = true;
        }
      }
      m_Connection?.Dispose();
      m_Connection = null;
      m_isOpen = false;
    }

    /// <summary>
    /// Selectを実行(戻り値DataTable)
    /// </summary>
    /// <param name="iSQL">SQL</param>
    /// <returns>インスタンス</returns>
    public DataTable Select(string iSQL)
    {
      m_SqlBuf = iSQL;
      m_ErrorMsg = "";
      m_isError = false;

      //--- DB接続チェック
      if ( m_Connection?.State != System.Data.ConnectionState.Open ) {
        m_ErrorMsg = "DBがオープンされていません。";
        m_isError = true;
        return null;
      }

      //--- SQL実行
      int rows = 0;
      DataTable dt = null;
      try {
        OdbcCommand cmd = new OdbcCommand();
        cmd.CommandText = iSQL;
        cmd.Connection = m_Connection;
        // The stored transaction is attached only while it still reports a connection.
        if ( ( m_transaction != null ) && ( m_transaction.Connection != null ) ) {
          cmd.Transaction = m_transaction;
        }
        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
        dt = new DataTable();
        // Fill returns the number of rows added, which decides what the method returns below.
        rows = da.Fill(dt);
        da.Dispose();
        cmd.Dispose();
      } catch ( System.InvalidOperationException ex ) {
        m_ErrorMsg = ex.Message;
        m_isError = true;
      } catch ( OdbcException ex ) {
        m_ErrorMsg = ex.Message;
        m_isError = true;
        // ErrorOut always throws, so an ODBC error leaves this method as an exception after the
        // error fields are set.
        ErrorOut(ex.Message, iSQL);
      }

      //--- 結果返し
      if ( rows > 0 ) {
        return dt;
      } else {
        return null;
      }
    }

    /// <summary>
    /// Selectを実行
    /// </summary>
    /// <param name="iSQL">SQL</param>
    /// <param name="iDataTable">DataTable</param>
    /// <returns>終了コード</returns>
    public bool Select(string iSQL, ref DataTable iDataTable)
    {
      m_SqlBuf = iSQL;
      m_ErrorMsg = "";
      m_isError = false;

      //--- 戻り値
      bool rc = false;

      //--- DB接続チェック
      if ( m_Connection?.State != System.Data.ConnectionState.Open ) {
        m_ErrorMsg = "DBがオープンされていません。";
        m_isError = true;
        return rc;
      }

      //--- SQL実行
      try {
        OdbcCommand cmd = new OdbcCommand();
        cmd.CommandText = iSQL;
        cmd.Connection = m_Connection;
        if ( ( m_transaction != null ) && ( m_transaction.Connection != null ) ) {
          cmd.Transaction = m_transaction;
        }
        OdbcDataAdapter da = new OdbcDataAdapter(cmd);
        // Fill adds rows to the caller's table, so rows already in it are kept; a null table
        // raises ArgumentNullException, which is caught below and reported through the error
        // fields.
        da.Fill(iDataTable);
        da.Dispose();
        cmd.Dispose();
        rc = true;
      } catch ( System.ArgumentNullException ex ) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
      } catch ( OdbcException ex ) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
        ErrorOut(ex.Message, iSQL);
      }
      return rc;
    }

    /// <summary>
    /// Updateを実行
    /// </summary>
    /// <param name="iTableName">テーブル</param>
    /// <param name="iValues">値 列名=値,列名=値,･･･</param>
    /// <param name="iWhere">条件</param>
    /// <returns>影響を受けた行の数</returns>
    public int Update(string iTableName, string iValues, string iWhere)
    {
      //--- DB未接続
      if ( ( m_Connection?.State != System.Data.ConnectionState.Open ) && ( m_isBT == true ) ) {
        return -1;
      }

      //--- SQL文の作成
      string SQL = "update " + iTableName + " set " + iValues + " where " + iWhere;

      //--- SQL実行
      return ExecSQL(SQL);
    }

    /// <summary>
    /// Deleteを実行
    /// </summary>
    /// <param name="iTableName">テーブル</param>
    /// <param name="iWhere">条件</param>
    /// <returns>影響を受けた行の数</returns>
    public int Delete(string iTableName, string iWhere)
    {
      //--- DB未接続
      if ( ( m_Connection?.State != System.Data.ConnectionState.Open ) && ( m_isBT == true ) ) {
        return -1;
      }

      //--- SQL文の作成
      string SQL = "delete from " + iTableName + " where " + iWhere;

      //--- SQL実行
      return ExecSQL(SQL);
    }

    /// <summary>
    /// Insertを実行
    /// </summary>
    /// <param name="iTableName">テーブル</param>
    /// <param name="iValues">値 値,値, ･･･</param>
    /// <returns>影響を受けた行の数</returns>
    public int Insert(string iTableName, string iValues)
    {
      //--- DB未接続
      if ( ( m_Connection?.State != System.Data.ConnectionState.Open ) && ( m_isBT == true ) ) {
        return -1;
      }

      //--- SQL文の作成
      string SQL = "insert into " + iTableName + " VALUES(" + iValues + ")";

      //--- SQL実行
      return ExecSQL(SQL);
    }

    /// <summary>
    /// Insertを実行(カラム名指定あり)
    /// </summary>
    /// <param name="iTableName">テーブル</param>
    /// <param name="iColNames">列 列名,列名, ･･･</param>
    /// <param name="iValues">値 値,値,･･･</param>
    /// <returns>影響を受けた行の数</returns>
    public int Insert(string iTableName, string iColNames, string iValues)
    {
      //--- DB未接続
      if ( ( m_Connection?.State != System.Data.ConnectionState.Open ) && ( m_isBT == true ) ) {
        return -1;
      }

      //--- SQL文の作成
      string SQL = "insert into " + iTableName + "(" + iColNames + ") VALUES(" + iValues + ")";

      //--- SQL実行
      return ExecSQL(SQL);
    }

    /// <summary>
    /// トランザクションを開始する
    /// </summary>
    public void BeginTransaction()
    {
      m_SqlBuf = "";
      m_ErrorMsg = "";
      m_isError = false;

      // A second call while a transaction is active does nothing, so transactions do not nest.
      if ( ( m_isBT == true ) ) {
        return;
      }

      try {
        // Needs an open connection; an InvalidOperationException from the provider is caught below
        // and leaves isBT false.
        m_transaction = m_Connection.BeginTransaction();
        m_command.Connection = m_Connection;
        m_command.Transaction = m_transaction;
        m_isBT = true;
      } catch ( System.InvalidOperationException ex ) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
      }  
    }

    /// <summary>
    /// トランザクションを確定する
    /// </summary>
    public void Commit()
    {
      m_SqlBuf = "";
      m_ErrorMsg = "";
      m_isError = false;

      if ( ( m_isBT == false ) ) {
        return;
      }

      try {
        // The flag is cleared below even when Commit throws, so a failed commit still ends the
        // transaction as far as this class is concerned.
        m_transaction.Commit();
      } catch ( System.InvalidOperationException ex ) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true; 
      }

      m_isBT = false;
    }

    /// <summary>
    /// トランザクションを破棄する
    /// </summary>
    public void Rollback()
    {
      m_SqlBuf = "";
      m_ErrorMsg = "";

      if ( ( m_isBT == false ) ) {
        return;
      }

      try {
        m_transaction.Rollback();
      } catch ( System.InvalidOperationException ex ) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
      }

      m_isBT = false;
    }

    /// <summary>
    /// SQLコマンドを実行(結果無し)
    /// </summary>
    /// <param name="iSQL">SQL</param>
    /// <returns>影響を受けた行の数</returns>
    public int ExecSQL(string iSQL)
    {
      // -1 is the result when the connection is not open; an execution error does not return it,
      // because ErrorOut throws from the catch.
      int rows = -1;

      m_SqlBuf = iSQL;
      m_ErrorMsg = "";
      m_isError = false;

      //--- DB接続チェック
      if ( m_Connection?.State != System.Data.ConnectionState.Open ) {
        m_ErrorMsg = "オープンされていません。";
        m_isError = true;
        return rows;
      }

      //--- SQL実行
      OdbcDataAdapter da = new OdbcDataAdapter(iSQL,m_Connection);
      OdbcCommand cmd = new OdbcCommand(iSQL,m_Connection);
      if ( ( m_transaction != null ) && ( m_transaction.Connection != null ) ) {
        cmd.Transaction = m_transaction;
      }
      try {
        rows = cmd.ExecuteNonQuery();
      } catch ( System.Exception ex) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
        ErrorOut(ex.Message, iSQL);
      } finally {
        cmd.Dispose();
        da.Dispose();
      }
      return rows;
    }

    /// <summary>
    /// Works like ExecSQL but swallows every exception and shows no dialog: it returns true on
    /// success and false on failure, without a row count, and leaves the message in ErrorMsg.
    /// </summary>
    public bool ExecSQLNoErr(string iSQL)
    {
      bool rc = false;

      m_SqlBuf = iSQL;
      m_ErrorMsg = "";
      m_isError = false;

      //--- DB接続チェック
      if ( m_Connection?.State != System.Data.ConnectionState.Open ) {
        m_ErrorMsg = "オープンされていません。";
        m_isError = true;
        return rc;
      }

      //--- SQL実行
      OdbcDataAdapter da = new OdbcDataAdapter(iSQL,m_Connection);
      OdbcCommand cmd = new OdbcCommand(iSQL,m_Connection);
      if ( ( m_transaction != null ) && ( m_transaction.Connection != null ) ) {
        cmd.Transaction = m_transaction;
      }
      try {
        cmd.ExecuteNonQuery();
        rc = true;
      } catch ( System.Exception ex) {
        System.Console.WriteLine( ex.Message );
        m_ErrorMsg = ex.Message;
        m_isError = true;
      } finally {
        cmd.Dispose();
        da.Dispose();
      }
      return rc;
    }

    /// <summary>
    /// エラーを表示する
    /// </summary>
    /// <param name="iMessage">エラーメッセージ</param>
    /// <param name="iSql">SQL文</param>
    private void ErrorOut(string iMessage, string iSql)
    {
      // The text puts the driver message and the failing SQL between separator lines for the
      // dialog.
      string buf = "SQLエラーが発生しました\n";
      buf += "-------------------------\n";
      buf += iMessage + "\n";
      buf += "-------------------------\n";
      buf += iSql + "\n";
      buf += "-------------------------";
      if ( m_showDialog == true ) {
        MessageBox.Show( buf,"SQLエラー");
        // The dialog is optional, but the throw below happens whether showDialog is true or false.
        m_isError = true;
      }
      throw new Exception(iMessage);
    }

    /// <summary>
    /// Used only by BeginTransaction, which binds it to the connection and transaction; commands
    /// actually run through new OdbcCommand objects.
    /// </summary>
    OdbcCommand m_command = new OdbcCommand();
  }
}
