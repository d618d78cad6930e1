/*
 * Picks one URL from an XML list of Site elements so that each day's traffic follows the
 * configured percentage shares. Per-day counts are kept in a monthly MS Access file, which is
 * extracted from an embedded resource when it is missing. Counts sit in a row keyed by a CRC of
 * the whole XML plus today's date. Each Rotator call reads that row in a transaction, sends the
 * request to the site furthest below its target, writes the new counts and commits.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Xml;

using Library;

namespace WebPage {

	public class LoadBalance {

		//---------------------------------------------------------------------
		// Setup

		protected string	r_path;
		protected string	r_file;
		protected string	r_name;

		/// <summary>
		/// Builds the resource name that Rotator joins with "|LoadBalance.mdb" when it has to
		/// create a missing monthly data file.
		/// </summary>
		public LoadBalance() {
			AssemblyInfo	info = new AssemblyInfo();
			// Assembly
			r_path = info.RPath;
			r_file = "WebPageLoadBalance.NETRes";
			r_name = r_path + r_file;
		} // LoadBalance()

		//---------------------------------------------------------------------
		// Entry point
		//	Parse the XML as a string and call the other Rotator()

		public string Rotator( string xml ) {
			XmlDocument	x = new XmlDocument();
			try {
				x.LoadXml( xml );
			} catch ( Exception e ) {
				 // Parse errors are rethrown as a plain Exception that carries only the parser's
				 // message.
				 throw new Exception( "Cannot parse XML document {" + e.Message + "}" );
			} // try
			return this.Rotator( x );
		} // Rotator()

		//---------------------------------------------------------------------
		// Entry point

		public string Rotator( XmlDocument d ) {

			int			i;
			string		url = string.Empty;

			// Parse the XML document
			XmlElement	root = d.DocumentElement;
			// The root name is compared case-insensitively, as are the Site element names below.
			if ( root == null || string.Compare( root.Name , "LoadBalance" , true ) != 0 ) {
				throw new Exception( "XML document:  Invalid \"LoadBalance\" element" );
			} // if
			// . DataFolder attribute
			string		data_folder = string.Empty;
			if ( root.HasAttribute( "DataFolder" ) ) {
				data_folder = root.GetAttribute( "DataFolder" ).Trim();
			} // if
			if ( data_folder.Length == 0 ) {
				throw new Exception( "XML document:  Invalid \"DataFolder\"" );
			} // if
			// . <Site> element;  share, url
			ArrayList	sites = new ArrayList();
			{
				int		j;
				int		n = root.ChildNodes.Count;
				for ( j=0 ; j<n ; j++ ) {
					if ( root.ChildNodes[j].NodeType == XmlNodeType.Element ) {
						XmlElement	e = (XmlElement) root.ChildNodes[j];
						if ( string.Compare( e.Name , "Site" , true ) == 0 ) {
							SiteItem	item = new SiteItem();
							if ( e.HasAttribute( "Share" ) ) {
								// A Site with no Share attribute keeps 0 from the SiteItem
								// constructor but still takes a slot in the list and in the
								// database columns.
								item.share = MyConvert.ToDecimal( e.GetAttribute( "Share" ) );
							} // if
							if ( e.HasAttribute( "URL" ) ) {
								item.url = e.GetAttribute( "URL" ).Trim();
							} // if
							sites.Add( item );
						} // if
					} // if
				} // for
			}
			if ( sites.Count == 0 ) throw new Exception( "XML document:  No \"Site\" elements" );
			// Sites map by position to the columns Site00Count, Site01Count and so on, so the
			// order of Site elements decides which columns a site uses.
			if ( sites.Count > 10 ) throw new Exception( "XML document:  Too many \"Site\" elements" );
			decimal	share_total = 0;
			foreach ( SiteItem item in sites ) {
				share_total += item.share;
			} // foreach
			// Shares are percentages that must add up to exactly 100, for example 50, 30 and 20.
			if ( share_total != 100 ) throw new Exception( "XML document:  Total \"Share\" must equal 100%" );

			// Current data
			CRC32	crc = new CRC32();
			crc.Start();
			crc.DoText( d.OuterXml );
			crc.Stop();
			// Any change to the XML gives a new eight-hex-digit version, so a changed
			// configuration starts a new row with fresh counts.
			string	config_version = crc.CRC.ToString( "X" ).PadLeft( 8 , '0' );
			DateTime	today = DateTime.Now.Date;

			// Data folder
			// . Monthly MS Access file
			string	data_path = Path.GetFullPath( data_folder ) + Path.DirectorySeparatorChar;
			// The file name is the year and two-digit month, so a new month starts a new file and
			// new counts.
			string	data_file = today.Year.ToString() + "-" + 
				today.Month.ToString().PadLeft( 2 , '0' ) + ".mdb";
			string	data_name = data_path + data_file;

			// Create data file, if not found, from resource
			if ( ! File.Exists( data_name ) ) {
				try {
					ResLoad	resload = new ResLoad();
					resload.Extract( r_name + "|LoadBalance.mdb" , data_name );
				} catch ( Exception e ) {
					throw new Exception( "Cannot create data file \"" + data_name + "\" {" + e.Message + "}" );
				} // try
			} // if

			// Connect to data file
			string	data_password = string.Empty;
			OleDbConnection	cn = new OleDbConnection( ConnectString( DataAccess.ReadWrite , 
				data_name , data_password ) );
			cn.Open();
			OleDbTransaction	xa = cn.BeginTransaction();
			try {

				// Current count of each site
				string	table = "Rotator";
				string	query = string.Empty;
				OleDbDataAdapter	da = null;
				DataTable	dt = null;
				// The first pass looks for today's row. If there is none, an empty row is inserted
				// in the same transaction, and the next pass reads that inserted row.
				while ( true ) {
					query = "SELECT * FROM `" + table + 
						"` WHERE `ConfigVersion` = '" + config_version
						+ "' AND `TrafficDate` = #" + today.ToString( "yyyy-MM-dd" ) + "#";
					OleDbCommand	cmd = new OleDbCommand( query , cn , xa );
					da = new OleDbDataAdapter( cmd );
					OleDbCommandBuilder	cb = new OleDbCommandBuilder( da );
					cb.QuotePrefix = "`";
					cb.QuoteSuffix = "`";
					dt = new DataTable( table );
					da.Fill( dt );

					// Add count, if not found
					if ( dt.Rows.Count > 0 ) break;
					string	query_add = "INSERT INTO `" + table + 
						"` (`ConfigVersion`, `TrafficDate`) VALUES ('" + config_version
						+ "', #" + today.ToString( "yyyy-MM-dd" ) + "#)";
					OleDbCommand	cmd_add = new OleDbCommand( query_add , cn , xa );
					cmd_add.ExecuteNonQuery();
				}
				// Exactly one row is expected; more than one for the same version and date goes to
				// the exception.
				if ( dt.Rows.Count == 1 ) {

					// Current counts
					int		total_count = 0;
					int[]	site_count = new int[sites.Count];
					for ( i=0 ; i<sites.Count ; i++ ) {
						string	s = i.ToString().PadLeft( 2 , '0' );
						// DBNull becomes null through GetObject before conversion, and negative
						// stored counts are clamped to 0.
						site_count[i] = Math.Max( 0 , MyConvert.ToInt32( GetObject( dt.Rows[0]["Site" + s + "Count"] ) ) );
						total_count += site_count[i];
					} // for

					// Current shares
					decimal[]	site_share = new decimal[sites.Count];
					// With no traffic yet, every current share stays 0, so the first request goes
					// to the site with the largest target share.
					if ( total_count > 0 ) {
						for ( i=0 ; i<sites.Count ; i++ ) {
							site_share[i] = ( decimal )site_count[i] / total_count;
						} // for
					} // if

					// On target?
					int		j = 0;
					decimal	diff_max = 0;
					for ( i=0 ; i<sites.Count ; i++ ) {
						SiteItem	item = sites[i] as SiteItem;
						// Difference between target and current share, both as fractions
						decimal		diff = item.share / 100 - site_share[i];
						// The i == 0 test seeds the maximum, and the strict comparison lets ties
						// go to the earliest site.
						if ( i == 0 || diff_max < diff ) {
							j = i;
							diff_max = diff;
						} // if
					} // for

					// Take it
					url = ( ( SiteItem ) sites[j] ).url;
					site_count[j]++;
					total_count++;
					// Shares are recomputed after the increment, so the stored shares include this
					// request.
					for ( i=0 ; i<sites.Count ; i++ ) {
						site_share[i] = ( decimal )site_count[i] / total_count;
					} // for

					// Update counters
					dt.Rows[0]["TotalCount"] = MyConvert.ToInt64( total_count );
					for ( i=0 ; i<sites.Count ; i++ ) {
						string	s = i.ToString().PadLeft( 2 , '0' );
						dt.Rows[0]["Site" + s + "Count"] = MyConvert.ToInt64( site_count[i] );
						dt.Rows[0]["Site" + s + "Share"] = MyConvert.ToDouble( site_share[i] );
					} // for
					// The command builder makes the UPDATE from the SELECT, with backtick quoting;
					// it runs inside the open transaction.
					da.Update( dt );

				} else {
					throw new Exception( "Multiple records found \"" + query + "\"" );
				} // if

				xa.Commit();      
				cn.Close();

			} catch ( Exception e ) {
				// Any failure undoes the whole transaction, including a row inserted above.
				xa.Rollback();
				cn.Close();
				throw new Exception( "Cannot update data file {" + e.Message + "}" );
			} // try

			// URL of site
			return url;

		} // Rotator()

		//---------------------------------------------------------------------
		// Build an OLE DB connection string

		protected string ConnectString( DataAccess data_access , string data_name , string data_password ) {

			// Limit access to database:  Read | ReadWrite | Exclusive
			string	mode = string.Empty;
			// Maps the access level to the Jet Mode value. An unmatched value leaves Mode empty.
			switch ( data_access ) {
				case DataAccess.Read:
					mode = "1";
					break;
				case DataAccess.ReadWrite:
					mode = "3";
					break;
				case DataAccess.Exclusive:
					mode = "12";
					break;
			} // switch

			return "Provider=Microsoft.Jet.OLEDB.4.0; "
				+ "Data Source=" + data_name + "; "
				+ "Mode=" + mode + "; "
				+ "Jet OLEDB:Database Password=" + data_password + ";";
		} // ConnectString()

		/// <summary>
		/// Turns a database null into a CLR null so the converters see null instead of DBNull.
		/// </summary>
		protected object GetObject( object o ) {
			if ( o is System.DBNull ) {
				o = null;
			} // if
			return o;
		} // GetObject()

		/// <summary>
		/// Reverse of GetObject: a CLR null becomes DBNull.Value for writing to a row.
		/// </summary>
		protected object SetObject( object o ) {
			if ( o == null ) {
				o = System.DBNull.Value;
			} // if
			return o;
		} // SetObject()

		//---------------------------------------------------------------------

		protected class SiteItem {

			/// <summary>
			/// Share is a percentage from 0 to 100; Rotator divides it by 100 before comparing it
			/// with current fractions.
			/// </summary>
			public decimal	share;
			public string	url;

			public SiteItem() {
				this.share = 0;
				this.url = string.Empty;
			} // SiteItem()

			public SiteItem( decimal share , string url ) {
				this.share = share;
				this.url = url;
			} // SiteItem()
		} // SiteItem

		//---------------------------------------------------------------------

		protected enum DataAccess {
			Read ,
			ReadWrite ,
			Exclusive ,
		} // DataAccess

	} // LoadBalance

} // WebPage
