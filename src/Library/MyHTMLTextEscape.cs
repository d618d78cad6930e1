using System;

namespace Library {

	/// <summary>
	/// Escapes text for HTML, quoted attributes included.
	/// </summary>
	public class MyHTMLTextEscape {

		public static string Out( string text ) {
			if ( text == null ) {
				return string.Empty;
			} // if
			return text.Replace( "&" , "&amp;" ).Replace( "<" , "&lt;" ).Replace( ">" , "&gt;" )
				.Replace( "\"" , "&quot;" ).Replace( "'" , "&#39;" );
		} // Out()

	} // MyHTMLTextEscape

} // Library
