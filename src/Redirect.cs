/*
 * Builds an HTML page whose form submits itself on load, posting a set of name/value pairs to a
 * target URL. The HttpRequest overload picks the request's query string, or else its form fields,
 * and hands them to the collection overload. That overload writes each pair as an escaped hidden
 * input.
 */
using System.Data.OleDb;
using System.Web;
using System.Collections.Specialized;

using Library;

/*
	Requires reference to LibAssembly.dll, LibMyXML.dll, LibMyConvert.dll
	LibCRC16.dll LibResource.dll
*/

namespace WebPage {
	public class Redirect {

		//---------------------------------------------------------------------
		// Parameters passed in HTTP request

		public static string PassThrough( string url_redirect , HttpRequest request ) {
			NameValueCollection	parameters = null;
			// The query string wins over form data; when both are empty the parameters stay null
			// and the form posts no fields.
			if ( request.QueryString.Count > 0 ) {
				parameters = request.QueryString;
			} else if ( request.Form.Count > 0 ) {
				parameters = request.Form;
			} // if
			return PassThrough( url_redirect , parameters );
		} // PassThrough()

		//---------------------------------------------------------------------
		// Parameters passed to Redirect URL

		public static string PassThrough( string url_redirect , NameValueCollection parameters ) {
			string	page = string.Empty;
			page += "<html>\r\n";
			// The onload script submits the form by name, so the form name must match
			// FormRedirect.
			page += "<body onload='document.forms[\"FormRedirect\"].submit()'>\r\n";
			page += "<form name='FormRedirect' action='" + MyHTMLTextEscape.Out( url_redirect ) 
				+ "' method='post'>\r\n";
			if ( parameters != null ) {
				int	i;
				int	n = parameters.Count;
				for ( i=0 ; i<n ; i++ ) {
					string	name = parameters.GetKey( i );
					// Get by index returns all values for a repeated key joined by commas, so each
					// key becomes a single hidden input.
					string	value = parameters.Get( i );
					page += "<input type='hidden' name='" + MyHTMLTextEscape.Out( name )
						+ "' value='" + MyHTMLTextEscape.Out( value ) + "'>\r\n";
				} // for
			} // if
			page += "</form>\r\n";
			page += "</body>\r\n";
			page += "</html>\r\n";
			return page;
		} // PassThrough()


	} // Redirect

} // WebPage
