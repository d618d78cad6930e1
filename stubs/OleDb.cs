// Stand-in for the Jet OLE DB provider, which is Windows-only (Mono's System.Data.OleDb
// throws on every call). Only the members that LoadBalance calls; the work is handed on to
// SQLite through Mono.Data.Sqlite, so the data file named by "Data Source" is a SQLite database.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {

	public class OleDbConnection {

		internal SqliteConnection	cn;

		public OleDbConnection( string connect ) {
			DbConnectionStringBuilder	builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connect;
			cn = new SqliteConnection( "Data Source=" + builder["Data Source"] );
		} // OleDbConnection()

		public void Open() {
			cn.Open();
		} // Open()

		public void Close() {
			cn.Close();
		} // Close()

		public OleDbTransaction BeginTransaction() {
			return new OleDbTransaction( cn.BeginTransaction() );
		} // BeginTransaction()

	} // OleDbConnection

	public class OleDbTransaction {

		internal SqliteTransaction	xa;

		internal OleDbTransaction( SqliteTransaction xa ) {
			this.xa = xa;
		} // OleDbTransaction()

		public void Commit() {
			xa.Commit();
		} // Commit()

		public void Rollback() {
			xa.Rollback();
		} // Rollback()

	} // OleDbTransaction

	public class OleDbCommand {

		internal SqliteCommand	cmd;

		public OleDbCommand( string query , OleDbConnection cn , OleDbTransaction xa ) {
			// Jet's #yyyy-MM-dd# becomes the text Mono.Data.Sqlite writes for a DateTime
			query = Regex.Replace( query , @"#(\d{4}-\d{2}-\d{2})#" , "'$1 00:00:00'" );
			cmd = new SqliteCommand( query , cn.cn , xa.xa );
		} // OleDbCommand()

		public int ExecuteNonQuery() {
			return cmd.ExecuteNonQuery();
		} // ExecuteNonQuery()

	} // OleDbCommand

	public class OleDbDataAdapter {

		internal SqliteDataAdapter	da;

		public OleDbDataAdapter( OleDbCommand cmd ) {
			da = new SqliteDataAdapter( cmd.cmd );
		} // OleDbDataAdapter()

		public int Fill( DataTable dt ) {
			return da.Fill( dt );
		} // Fill()

		public int Update( DataTable dt ) {
			return da.Update( dt );
		} // Update()

	} // OleDbDataAdapter

	public class OleDbCommandBuilder {

		internal SqliteCommandBuilder	cb;

		public OleDbCommandBuilder( OleDbDataAdapter da ) {
			cb = new SqliteCommandBuilder( da.da );
		} // OleDbCommandBuilder()

		public string QuotePrefix {
			get { return cb.QuotePrefix; }
			set { cb.QuotePrefix = value; }
		} // QuotePrefix

		public string QuoteSuffix {
			get { return cb.QuoteSuffix; }
			set { cb.QuoteSuffix = value; }
		} // QuoteSuffix

	} // OleDbCommandBuilder

} // System.Data.OleDb
