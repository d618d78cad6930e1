/*
 * Tests LoadBalance.Rotator against XML configurations whose DataFolder is a new temporary folder,
 * so each test starts with no stored counts. xUnit makes a new instance per test, so the
 * constructor and Dispose create and delete one folder per test. Rotate calls Rotator on a new
 * LoadBalance each time, so any count carried between calls must live in that folder.
 */
using System;
using System.IO;
using Xunit;

namespace WebPage.Tests {

	public class LoadBalanceTests : IDisposable {

		protected string	data_folder;

		public LoadBalanceTests() {
			data_folder = Path.Combine( Path.GetTempPath() , Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( data_folder );
		} // LoadBalanceTests()

		public void Dispose() {
			Directory.Delete( data_folder , true );
		} // Dispose()

		protected string Xml( string sites ) {
			return "<LoadBalance DataFolder='" + data_folder + "'>" + sites + "</LoadBalance>";
		} // Xml()

		protected string Rotate( string xml , int n ) {
			string	urls = string.Empty;
			for ( int i=0 ; i<n ; i++ ) {
				urls += new LoadBalance().Rotator( xml );
			} // for
			return urls;
		} // Rotate()

		[Fact]
		public void Rotator_spreads_requests_by_share() {
			// For 10 calls with shares 50/30/20 the expected counts are 5, 3 and 2; Split on a
			// letter gives one more piece than its occurrences.
			string	urls = Rotate( Xml( "<Site Share='50' URL='A'/><Site Share='30' URL='B'/><Site Share='20' URL='C'/>" ) , 10 );
			Assert.Equal( 5 , urls.Split( 'A' ).Length - 1 );
			Assert.Equal( 3 , urls.Split( 'B' ).Length - 1 );
			Assert.Equal( 2 , urls.Split( 'C' ).Length - 1 );
			// The data file is named by the current year and month, as yyyy-MM.
			Assert.True( File.Exists( Path.Combine( data_folder , DateTime.Now.ToString( "yyyy-MM" ) + ".mdb" ) ) );
		} // Rotator_spreads_requests_by_share()

		[Fact]
		public void Rotator_counts_afresh_for_a_changed_configuration() {
			string	x = Xml( "<Site Share='50' URL='A'/><Site Share='50' URL='B'/>" );
			// Only a trailing space in the second URL differs, yet that makes y a separate
			// configuration with its own counts, while x keeps its one A and so gives B next.
			string	y = Xml( "<Site Share='50' URL='A'/><Site Share='50' URL='B '/>" );
			Assert.Equal( "A" , Rotate( x , 1 ) );
			Assert.Equal( "A" , Rotate( y , 1 ) );
			Assert.Equal( "B" , Rotate( x , 1 ) );
		} // Rotator_counts_afresh_for_a_changed_configuration()

		[Fact]
		public void Rotator_picks_a_site_without_share_only_when_the_others_are_on_target() {
			string	urls = Rotate( Xml( "<Site URL='Z'/><Site Share='50' URL='A'/><Site Share='50' URL='B'/>" ) , 6 );
			// Z has no share: after A and B both sit at 50%, so Z comes third; after ABZAB each
			// has 40%, under target, so A comes instead of Z.
			Assert.Equal( "ABZABA" , urls );
		} // Rotator_picks_a_site_without_share_only_when_the_others_are_on_target()

		[Theory]
		[InlineData( "<LoadBalance" , "Cannot parse XML document" )]
		[InlineData( "<Balance DataFolder='.'><Site Share='100'/></Balance>" , "Invalid \"LoadBalance\" element" )]
		[InlineData( "<LoadBalance><Site Share='100'/></LoadBalance>" , "Invalid \"DataFolder\"" )]
		[InlineData( "<LoadBalance DataFolder='.'/>" , "No \"Site\" elements" )]
		[InlineData( "<LoadBalance DataFolder='.'><Site/><Site/><Site/><Site/><Site/><Site/><Site/><Site/><Site/><Site/><Site Share='100'/></LoadBalance>" , "Too many \"Site\" elements" )]
		[InlineData( "<LoadBalance DataFolder='.'><Site Share='50'/><Site Share='40'/></LoadBalance>" , "must equal 100%" )]
		[InlineData( "<LoadBalance DataFolder='no/such/folder'><Site Share='100'/></LoadBalance>" , "Cannot create data file" )]
		public void Rotator_rejects( string xml , string message ) {
			// ThrowsAny also accepts derived exception types, and only part of the message is
			// checked.
			Exception	e = Assert.ThrowsAny<Exception>( () => new LoadBalance().Rotator( xml ) );
			Assert.Contains( message , e.Message );
		} // Rotator_rejects()

	} // LoadBalanceTests

} // WebPage.Tests
