/*
 * Checks that Redirect.PassThrough builds a page whose form submits itself on load, posting the
 * request's query string to the given URL, with every name, value and the action HTML-escaped.
 */
using System.Web;
using Xunit;

namespace WebPage.Tests {

	public class RedirectTests {

		[Fact]
		public void PassThrough_reposts_the_query_string() {
			HttpRequest	request = new HttpRequest( "Default.ashx" , "http://localhost/Default.ashx" ,
				"a=1&a=2&q=%27%221%3C2%3E" );
			string	page = Redirect.PassThrough( "http://site/a?x=1&y='2'" , request );
			Assert.Contains( "<body onload='document.forms[\"FormRedirect\"].submit()'>" , page );
			Assert.Contains( "<form name='FormRedirect' action='http://site/a?x=1&amp;y=&#39;2&#39;' method='post'>" , page );
			// Repeated key a appears once, its values joined by a comma.
			Assert.Contains( "<input type='hidden' name='a' value='1,2'>" , page );
			Assert.Contains( "<input type='hidden' name='q' value='&#39;&quot;1&lt;2&gt;'>" , page );
		} // PassThrough_reposts_the_query_string()

		[Fact]
		public void PassThrough_gives_an_empty_name_to_an_item_without_one() {
			// An item with no '=' has no name, so its text becomes the value.
			HttpRequest	request = new HttpRequest( "Default.ashx" , "http://localhost/Default.ashx" , "flag" );
			string	page = Redirect.PassThrough( "http://site/" , request );
			Assert.Contains( "<input type='hidden' name='' value='flag'>" , page );
		} // PassThrough_gives_an_empty_name_to_an_item_without_one()

	} // RedirectTests

} // WebPage.Tests
