/*
 * Wraps one Database connection, which each constructor opens. It builds SQL text by joining the
 * table, column and condition strings the caller passes and runs it through m_db. Reads return a
 * DataTable, row, string or count, and fall back to null, an empty string or -1 when the
 * connection is closed or nothing matches. Update, Insert and Delete need an instance made with a
 * user name, and all writes need a transaction begun with BeginTransaction; a failed write rolls
 * that transaction back. Failure text goes to ErrorMsg, and static helpers turn database values
 * into numbers, strings and SQL literals.
 */
using System;
using System.Data;
using System.Data.OleDb;
using TorleVio.Dev.Common.DB;
using System.Windows.Forms;

namespace TorleVio.Dev.Common.DB
{
    /// <summary>
    /// SQlServerのDB操作クラス。
    /// レコードのロック機能あり。
    /// </summary>
    public class DBUtility
    {
        /// <summary>
        /// Set only by the single-argument constructor; Update, Insert, Delete and the transaction
        /// calls return early when it is true, while ExecSQL and ExecSQLNoErr do not look at it.
        /// </summary>
        protected bool m_ReadOnly;

        #region プロパティ
        public Database DB
        {
            get { return m_db; }
        }

        public string ErrorMsg
        {
            get { return m_ErrorMsg; }
        }
        #endregion
        
        #region protected変数定義
        /// <summary>
        /// Created with the instance and opened by either constructor; every query and write goes
        /// through it, and the finalizer closes it.
        /// </summary>
        protected Database m_db = new Database();
        protected string m_userID = "";
        protected string m_ConnectString = "";
        /// <summary>
        /// Most failures overwrite this text, but the exception paths of GetOneRow and
        /// EasySelectToDataTable append to it, so it can still hold messages from earlier calls.
        /// </summary>
        protected string m_ErrorMsg = "";
        #endregion

        /// <summary>
        /// DB利用クラスの初期化(読み取り専用)
        /// </summary>
        /// <param name="iConnectString"></param>
        public DBUtility( string iConnectString )
        {
            // A failed Open here leaves m_ErrorMsg empty; later reads then see m_db.isOpen false
            // and return their empty defaults.
            m_ReadOnly = true;
            m_db.Open( iConnectString );
            m_ConnectString = iConnectString;
        }

        /// <summary>
        /// DB利用クラスの初期化(入力、変更ユーザー)
        /// </summary>
        /// <param name="iConnectString">DB接続文字列</param>
        /// <param name="iUser">ユーザー名</param>
        public DBUtility( string iConnectString, string iUser )
        {
            // m_ReadOnly keeps its default false here, so this instance may begin transactions and
            // write.
            m_userID = iUser;
            if( !m_db.Open( iConnectString ) )
            {
                m_ErrorMsg = "データベースのオープンに失敗しました。\n改善しない場合はデータベースの構成を確認して下さい。";
            }
            m_ConnectString = iConnectString;
        }

        /// <summary>
        /// クラスの破棄
        /// </summary>
        ~DBUtility()
        {
            // Runs on the finalizer thread at a time chosen by the garbage collector, so the
            // connection stays open until then unless the caller closes DB directly.
            if( m_db.isOpen ) m_db.Close();
        }

        /// <summary>
        /// 指定されたテーブルのWhere条件に一致する行のみを返す
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iWhere">Where条件</param>
        /// <returns>DataRow</returns>
        public DataRow GetOneRow( string iTableName, string iWhere )
        {
            DataRow Row = null;
            DataTable dt;
            try
            {
                // The table name and condition are inserted verbatim, so iWhere must already be
                // valid SQL with its literals quoted, for example with DbVal.
                String sql = "select * from " + iTableName + " where " + iWhere; ;
                dt = m_db.Select( sql );
                // A null table and an empty one both give null, with the database's own message
                // appended for the caller.
                if( dt == null || dt.Rows.Count < 1 )
                {
                    m_ErrorMsg = "指定されたデーは見つかりませんでした。\n" + m_db.ErrorMsg;
                    return null;
                }
                // More than one match counts as failure rather than picking one, so a row comes
                // back only for a condition that identifies exactly one.
                if( dt.Rows.Count > 1 )
                {
                    m_ErrorMsg = "検索結果が1件以上あります。条件を正しく設定してください。\n" + iTableName + ":" + iWhere;
                    return null;
                }
                Row = dt.Rows[ 0 ];
            }
            catch( Exception e )
            {
                m_ErrorMsg += "例外エラー:DBUtility:GetOneRow:" + e.Message + "\n";
                return null;
            }
            return Row;
        }

        /// <summary>
        /// 簡易検索
        /// テーブル名、カラム名、条件を指定してデータを検索する。
        /// 主キー単位で使用を想定しているため、結果が複数行あっても、
        /// 先頭行の該当カラムのみを取得するため注意
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iColName">取得する項目名</param>
        /// <param name="iwhere">条件</param>
        /// <returns>取得カラムの値</returns>
        public string EasySelect( string iTableName, string iColName, string iwhere )
        {
            string ret = "";
            // A closed connection gives the same empty string as no match.
            if( !m_db.isOpen )
            {
                return ret;
            }

            string sql = "";
            DataTable dt;
            sql = "select " + iColName + " from " + iTableName + " where " + iwhere;
            dt = m_db.Select( sql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    // DBNull turns into an empty string here; only InvalidCastException is caught,
                    // so a column name absent from the result throws to the caller.
                    ret = dt.Rows[ 0 ][ iColName ].ToString();
                    ret = ret.Trim();
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// 存在チェック
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iColName">判定カラム</param>
        /// <param name="iValue">判定値</param>
        /// <param name="isString">値が文字列かどうか。</param>
        /// <param name="iTsuikaWhere">追加条件</param>
        /// <returns></returns>
        public bool ExistenceCheck( 
            string iTableName, string iColName, string iValue, bool isString, string iTsuikaWhere )
        {
            bool ret = false;

            if( !m_db.isOpen )
            {
                return ret;
            }

            string where="";
            // String values become a quoted literal with each single quote doubled, e.g. O'Neil
            // gives 'O''Neil'; other values are inserted as written and must already be valid SQL.
            if( isString )
            {
                where = iColName + " = '" + ( iValue ?? "" ).Replace( "'", "''" ) + "'";
            }
            else
            {
                where = iColName + " = " + iValue;
            }
            // The extra condition is joined with and; an empty string adds nothing.
            if( iTsuikaWhere != "" )
            {
                where += " and " + iTsuikaWhere + " ";
            }
            string sql = "";
            DataTable dt;
            sql = "select " + iColName + " from " + iTableName + " where " + where;
            dt = m_db.Select( sql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    string temp = dt.Rows[ 0 ][ iColName ].ToString();
                    // The match compares text after trimming both sides, so padding in
                    // fixed-length columns does not matter. A number must be written the way the
                    // column prints it: with iValue 5.0 the row matches in SQL, but "5" does not
                    // equal "5.0", so the result is false.
                    if( temp.Trim() == ( iValue ?? "" ).Trim() )
                    {
                        ret = true;
                    }
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }
        /// <summary>
        /// 存在チェック
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iColName">判定カラム</param>
        /// <param name="iValue">判定値</param>
        /// <param name="isString">値が文字列かどうか。</param>
        /// <returns></returns>
        public bool ExistenceCheck( 
            string iTableName, string iColName, string iValue, bool isString )
        {
            return ExistenceCheck( iTableName, iColName, iValue, isString, "" );
        }
        /// <summary>存在チェック(固定長文字列)</summary>
        /// <param name="iTableName"></param>
        /// <param name="iColName"></param>
        /// <param name="iValue"></param>
        /// <param name="iLen"></param>
        /// <param name="iTsuikaWhere"></param>
        /// <returns></returns>
        public bool ExistenceCheckFixedLen( string iTableName, string iColName, string iValue, int iLen, string iTsuikaWhere )
        {
            // PadRight adds trailing spaces up to iLen, so "AB" with iLen 5 becomes "AB   " inside
            // the literal; a value already longer than iLen is left as it is.
            return ExistenceCheck( iTableName, iColName, iValue.PadRight( iLen, ' ' ), true, iTsuikaWhere );
        }
        /// <summary>存在チェック(固定長文字列)</summary>
        /// <param name="iTableName"></param>
        /// <param name="iColName"></param>
        /// <param name="iValue"></param>
        /// <param name="iLen"></param>
        /// <returns></returns>
        public bool ExistenceCheckFixedLen( string iTableName, string iColName, string iValue, int iLen )
        {
            // Same padding as the overload above, without an extra condition.
            return ExistenceCheck( iTableName, iColName, iValue.PadRight( iLen, ' ' ), true, "" );
        }

        /// <summary>
        /// 指定された列の最大値を返す
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iColName">カラム名</param>
        /// <returns>最大値</returns>
        public string GetMaxValue( string iTableName, string iColName )
        {
            string ret = "";
            if( !m_db.isOpen )
            {
                return ret;
            }

            string sql = "";
            // Without group by, MAX returns one row even for an empty table, holding DBNull that
            // ToString makes empty, so an empty table and a null maximum both give "".
            sql = @"select MAX(" + iColName + ") as code from " + iTableName;
            DataTable dt = m_db.Select( sql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    ret = dt.Rows[ 0 ][ "code" ].ToString();
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// 指定された列の最大値を返す
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iColName">カラム名</param>
        /// <param name="iWhere">最大値を絞り込む条件</param>
        /// <returns>最大値</returns>
        public string GetMaxValue( string iTableName, string iColName, string iWhere )
        {
            string ret = "";
            if( !m_db.isOpen )
            {
                return ret;
            }

            string sql = "";
            // Same as the overload above, with the maximum taken only over rows that match iWhere;
            // the value is not trimmed, unlike EasySelect.
            sql = @"select MAX(" + iColName + ") as code from " + iTableName + " where " + iWhere;
            DataTable dt = m_db.Select( sql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    ret = dt.Rows[ 0 ][ "code" ].ToString();
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// 指定された項目の集計結果を返す
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iSumNames">カラム名</param>
        /// <param name="iWhere">集計を絞り込む条件</param>
        /// <returns>集計結果。該当なしの場合は null</returns>
        public DataTable GetSumValue( string iTableName, string iSumNames, string iWhere )
        {
            DataTable ret = null;
            if( !m_db.isOpen )
            {
                return ret;
            }

            string sql = "";
            // iSumNames is the whole select list, e.g. "sum(a) as a, sum(b) as b", so the returned
            // columns are whatever it names.
            sql = "select " + iSumNames + " from " + iTableName + " where " + iWhere;
            ret = m_db.Select( sql );
            try
            {
                // An empty result becomes null, so callers only test for null; an aggregate
                // without group by still yields one row, with DBNull values when nothing matched.
                if( ret == null || ret.Rows.Count <= 0 )
                {
                    ret = null;
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// 指定されたテーブルの総数を取得する。
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iWhere"></param>
        /// <returns></returns>
        public int GetRowCount( string iTableName, string iWhere )
        {
            // -1 marks a closed connection or a missing result, distinct from a real count of 0.
            int ret = -1;
            if( !m_db.isOpen )
            {
                return ret;
            }

            string sql = "";
            sql = @"select count(*) as cnt from " + iTableName;
            // An empty iWhere counts the whole table.
            if( iWhere != "" )
            {
                sql += " where " + iWhere;
            }
            DataTable dt = m_db.Select( sql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    ret = Int32.Parse( dt.Rows[ 0 ][ "cnt" ].ToString() );
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// 指定されたSQLの総数を取得する。
        /// </summary>
        /// <param name="iSelectSql">取得件数のみを取得するSQL</param>
        /// <returns></returns>
        public int GetRowCount( string iSelectSql )
        {
            int ret = -1;
            if( !m_db.isOpen )
            {
                return ret;
            }

            DataTable dt = m_db.Select( iSelectSql );
            try
            {
                if( dt != null && dt.Rows.Count > 0 )
                {
                    // The caller's SQL must name its count column cnt, e.g. select count(*) as cnt
                    // from t; otherwise the row lookup throws.
                    ret = Int32.Parse( dt.Rows[ 0 ][ "cnt" ].ToString() );
                }
            }
            catch( InvalidCastException )
            {
            }
            return ret;
        }

        /// <summary>
        /// データベースの insert文 によるデータ登録の際に追加する文字列を作成します。
        /// </summary>
        /// <returns>追加する文字列(現在は空文字列)</returns>
        public string MakeInsertString()
        {
            // Appended to every values string passed to Insert; returning empty leaves the
            // caller's values unchanged.
            return "";
        }

        /// <summary>
        /// データベースの update文 によるデータ更新の際に追加する文字列を作成します。
        /// </summary>
        /// <returns>追加する文字列(現在は空文字列)</returns>
        public string MakeUpdateString()
        {
            // Appended to every values string passed to Update; returning empty leaves them
            // unchanged.
            return "";
        }

        /// <summary>
        /// トランザクション開始
        /// </summary>
        public void BeginTransaction()
        {
            // Read-only instances never begin a transaction; Update, Insert and Delete also return
            // -1 for them through their own check.
            if( m_ReadOnly ) return;
            m_db.BeginTransaction();
        }

        /// <summary>
        /// コミット
        /// </summary>
        public void Commit()
        {
            if( m_ReadOnly ) return;
            m_db.Commit();
        }

        /// <summary>
        /// ロールバック
        /// </summary>
        public void Rollback()
        {
            if( m_ReadOnly ) return;
            m_db.Rollback();
        }

        /// <summary>
        /// レコード更新
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iValues">登録値</param>
        /// <param name="iWhere">条件</param>
        /// <returns>更新したレコード数</returns>
        public int Update( string iTableName, string iValues, string iWhere )
        {
            int ret = -1;
            if( m_ReadOnly ) return ret;

            // Writes run only inside a transaction begun with BeginTransaction; without one,
            // nothing is sent and -1 is returned.
            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return ret;
            }
            ret = m_db.Update( iTableName, iValues + MakeUpdateString(), iWhere );
            // Updating zero rows counts as failure, and Rollback undoes the whole transaction,
            // including earlier successful writes made in it.
            if( ret < 1 )
            {
                m_ErrorMsg = "アップデートに失敗しました。";
                Rollback();
            }
            else
            {
                string.Concat( ret.ToString(), "件更新" );
            }
            return ret;
        }

        /// <summary>
        /// レコード追加
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iValues">登録値</param>
        /// <returns>登録したレコード数</returns>
        public int Insert( string iTableName, string iValues )
        {
            int ret = -1;
            if( m_ReadOnly ) return ret;

            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return ret;
            }

            string sValues = iValues + MakeInsertString();
            ret = m_db.Insert( iTableName, sValues );
            // Any count below 1 rolls back the entire transaction, as in Update.
            if( ret < 1 )
            {
                m_ErrorMsg = "Insertに失敗しました。";
                Rollback();
            }
            else
            {
                string.Concat( ret.ToString(), "件登録" );
            }
            return ret;
        }

        /// <summary>
        /// Overload that names the target columns, so iValues must list its values in the order of
        /// iColNames.
        /// </summary>
        public int Insert( string iTableName, string iColNames, string iValues )
        {
            int ret = -1;
            if( m_ReadOnly ) return ret;

            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return ret;
            }

            string sValues = "";
            string sColNames = "";
            sColNames = iColNames;
            sValues = iValues + MakeInsertString();
            ret = m_db.Insert( iTableName, sColNames, sValues );
            if( ret < 1 )
            {
                m_ErrorMsg = "Insertに失敗しました。";
                Rollback();
            }
            else
            {
                string.Concat( ret.ToString(), "件登録" );
            }
            return ret;
        }

        /// <summary>
        /// レコード削除
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iWhere">条件</param>
        /// <returns>削除したレコード数</returns>
        public int Delete( string iTableName, string iWhere )
        {
            int ret = -1;
            if( m_ReadOnly ) return ret;

            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return ret;
            }
            ret = m_db.Delete( iTableName, iWhere );
            // Unlike Update and Insert, deleting zero rows is not a failure; only a negative
            // result from m_db rolls back.
            if( ret < 0 )
            {
                m_ErrorMsg = "Deleteに失敗しました。";
                Rollback();
            }
            else
            {
                string.Concat( ret.ToString(), "件削除" );
            }
            return ret;
        }

        /// <summary>
        /// SQLの実行をして影響を受けたレコード数を返す
        /// </summary>
        /// <param name="iSQL">実行するSQL文</param>
        /// <returns>処理を実行して影響を受けたレコード数</returns>
        /// <remarks>
        ///  エラーの無条件発生用
        /// </remarks>
        public int ExecSQL( string iSQL )
        {
            int ret = -1;

            // Needs an open transaction but does not check m_ReadOnly.
            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return ret;
            }

            ret = m_db.ExecSQL( iSQL );

            // Any statement that affects fewer than one row rolls back the transaction and returns
            // that count.
            if( ret < 1 )
            {
                m_ErrorMsg = "SQLの実行で影響を受けたレコードはありません。";
                Rollback();
            }
            else
            {
                string.Concat( ret.ToString(), "件に影響を与えた" );
            }

            return ret;
        }

        /// <summary>
        /// SQLを実行します。
        /// </summary>
        /// <param name="iSQL">実行するSQL文</param>
        /// <returns>SQL実行の成否</returns>
        public bool ExecSQLNoErr( string iSQL )
        {
            if( !m_db.isBT )
            {
                m_ErrorMsg = "トランザクションが開始されていません。";
                return false;
            }

            // Unlike ExecSQL, a failure here does not roll back; the database's message is copied
            // so the caller can decide what to do.
            bool ret = m_db.ExecSQLNoErr(iSQL);
            if(ret==false)
            {
                m_ErrorMsg = m_db.ErrorMsg;
            }

            return ret;
        }
        
        /// <summary>データベースから受け取ったデータを倍精度浮動小数に変換します。Null も大丈夫</summary>
        /// <param name="iObj">倍精度浮動小数点数に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は 0</returns>
        public static double GetDoubleNullSafe( object iObj )
        {
            double ret = 0;

            try
            {
                // DBNull is replaced by "0.0" and converted like any string; Convert turns a null
                // reference into 0, and any conversion error, such as "abc", also gives 0.
                if( iObj == System.DBNull.Value )
                {
                    iObj = "0.0";
                }
                ret = System.Convert.ToDouble( iObj );
            }
            catch( Exception )
            {
                ret = 0;
            }

            return ret;
        }

        /// <summary>データベースから受け取ったデータを整数に変換します。Null も大丈夫</summary>
        /// <param name="iObj">整数に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は 0</returns>
        public static int GetIntNullSafe( object iObj )
        {
            int ret = 0;

            try
            {
                if( iObj == System.DBNull.Value )
                {
                    iObj = "0";
                }
                // A double 2.5 gives 2 and 3.5 gives 4, because Convert rounds halves to even; the
                // string "2.5" fails to parse and gives 0.
                ret = System.Convert.ToInt32( iObj );
            }
            catch( Exception )
            {
                ret = 0;
            }

            return ret;
        }
        /// <summary>データベースから受け取ったデータを整数に変換します。Null も大丈夫</summary>
        /// <param name="iObj">整数に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は 0</returns>
        public static short GetInt16NullSafe( object iObj )
        {
            short ret = 0;

            try
            {
                if( iObj == System.DBNull.Value )
                {
                    iObj = "0";
                }
                // Values outside -32768..32767, such as 40000, overflow and return 0 rather than a
                // clipped value.
                ret = System.Convert.ToInt16( iObj );
            }
            catch( Exception )
            {
                ret = 0;
            }

            return ret;
        }
        /// <summary>データベースから受け取ったデータを整数に変換します。Null も大丈夫</summary>
        /// <param name="iObj">整数に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は 0</returns>
        public static int GetInt32NullSafe( object iObj )
        {
            int ret = 0;

            try
            {
                if( iObj == System.DBNull.Value )
                {
                    iObj = "0";
                }
                ret = System.Convert.ToInt32( iObj );
            }
            catch( Exception )
            {
                ret = 0;
            }

            return ret;
        }

        /// <summary>データベースから受け取ったデータを整数に変換します。Null も大丈夫</summary>
        /// <param name="iObj">整数に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は 0</returns>
        public static Int64 GetInt64NullSafe( object iObj )
        {
            Int64 ret = 0;

            try
            {
                if( iObj == System.DBNull.Value )
                {
                    iObj = "0";
                }
                ret = System.Convert.ToInt64( iObj );
            }
            catch( Exception )
            {
                ret = 0;
            }

            return ret;
        }

        /// <summary>データベースから受け取ったデータを文字列に変換します。Null も大丈夫</summary>
        /// <param name="iObj">文字列に変換する値</param>
        /// <returns>変換後の値。変換できなかった場合は空文字列</returns>
        public static string GetStringSafe( object iObj )
        {
            string ret = "";

            try
            {
                // Both null and DBNull give an empty string; other values are trimmed, so "  A "
                // becomes "A".
                if( iObj != null && iObj != System.DBNull.Value )
                {
                    ret = iObj.ToString().Trim();
                }
            }
            catch( Exception )
            {
                ret = "";
            }

            return ret;
        }

        /// <summary>
        /// CS-0107の簡易検索結果を、結果が複数行あっても、DataTableで返す。
        /// </summary>
        /// <param name="iTableName">テーブル名</param>
        /// <param name="iWhere">条件</param>
        /// <param name="iOrder">ソート順(不要の場合は null で)"</param>
        /// <returns>取得カラムの値</returns>
        public DataTable EasySelectToDataTable( string iTableName, string iWhere, string iOrder )
        {
            DataTable ret = null;

            try
            {
                // Unlike most readers, this one does not check m_db.isOpen first; an empty or null
                // iOrder adds no order by clause.
                string sql = "select * from " + iTableName + " where " + iWhere;
                if( !string.IsNullOrEmpty( iOrder ) )
                {
                    sql += " order by " + iOrder;
                }
                ret = m_db.Select( sql );
            }
            catch( Exception e )
            {
                m_ErrorMsg += "例外エラー:DBUtility:EasySelectToDataTable:" + e.Message + "\n";
                return null;
            }

            return ret;
        }

        /// <summary>SQLを実行した結果を テーブルデータ(DataTable)で返す。</summary>
        /// <param name="iSql">テーブル取得用のSQL文</param>
        /// <returns>SQLを実行した結果</returns>
        public DataTable EasySelectToDataTable( string iSql )
        {
            DataTable ret = null;

            try
            {
                // Whatever Select returns, including null, is passed through; only an exception
                // becomes null with its message appended.
                ret = m_db.Select( iSql );
            }
            catch( Exception e )
            {
                m_ErrorMsg += "例外エラー:DBUtility:EasySelectToDataTable:" + e.Message + "\n";
                return null;
            }
            return ret;
        }

        /// <summary>DBにそのまま入る文字列に変換(右辺値)</summary>
        /// <param name="iObject">変換したい値</param>
        /// <param name="iQuotation">true=値を 'で括る</param>
        /// <returns></returns>
        public static string DbVal( object iObject, bool iQuotation )
        {
            // A null reference gives the SQL keyword null, unquoted.
            if( iObject == null )
            {
                return "null";
            }

            string result;

            // true becomes 1, but false becomes null rather than 0, so a false flag is written as
            // NULL.
            if( iObject is Boolean )
            {
                if( ( Boolean )iObject )
                {
                    result = "1";
                }
                else
                {
                    return "null";
                }
            }
            else
            {
                result = iObject.ToString();
            }

            // Single quotes are doubled before quoting: It's becomes It''s, and with iQuotation
            // set, 'It''s'.
            if( result.IndexOf( "'" ) >= 0 )
            {
                result = result.Replace( "'", "''" );
            }

            // An empty result becomes null whatever iQuotation says, so an empty literal '' is
            // never produced.
            if( result == String.Empty )
            {
                return "null";
            }

            if( iQuotation )
            {
                return "'" + result + "'";
            }
            else
            {
                return result;
            }
        }

        /// <summary>文字列が数値化どうかチェックする</summary>
        /// <param name="iString">チェックしたい文字列</param>
        /// <returns>チェック後の結果</returns>
        public static bool IsNumeric( string iString )
        {
            double Result;

            // NumberStyles.Any with a null provider uses the current culture, so thousands
            // separators, a currency symbol, exponents and parentheses are accepted; "(1,234)"
            // passes as -1234.
            if( double.TryParse( iString, System.Globalization.NumberStyles.Any, null, out Result )
                      )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
