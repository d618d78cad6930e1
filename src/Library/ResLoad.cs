using System;
using System.IO;
using System.Reflection;

namespace Library {

	/// <summary>
	/// Copies an embedded resource out of a resource file (a .NET assembly).
	/// </summary>
	public class ResLoad {

		/// <summary>
		/// source:  "resource file|resource name";  the file made must be new.
		/// </summary>
		public void Extract( string source , string file_name ) {
			string[]	part = source.Split( '|' );
			// Loaded from bytes:  LoadFrom on this extension aborts Mono inside ASP.NET
			Assembly	assembly = Assembly.Load( File.ReadAllBytes( part[0] ) );
			using ( Stream input = assembly.GetManifestResourceStream( part[1] ) ) {
				if ( input == null ) {
					throw new Exception( "Resource not found \"" + source + "\"" );
				} // if
				using ( FileStream output = new FileStream( file_name , FileMode.CreateNew ) ) {
					input.CopyTo( output );
				} // using
			} // using
		} // Extract()

	} // ResLoad

} // Library
