using System;
using System.IO;
using System.Reflection;

namespace Library {

	/// <summary>
	/// Where the library's assembly lies.
	/// </summary>
	public class AssemblyInfo {

		protected string	r_path;

		public AssemblyInfo() {
			// CodeBase, not Location:  ASP.NET runs a shadow copy of the assemblies in bin/
			string	file = new Uri( Assembly.GetExecutingAssembly().CodeBase ).LocalPath;
			r_path = Path.GetDirectoryName( file ) + Path.DirectorySeparatorChar;
		} // AssemblyInfo()

		/// <summary>
		/// Folder of the assembly, ending with the directory separator.
		/// </summary>
		public string RPath {
			get { return r_path; }
		} // RPath

	} // AssemblyInfo

} // Library
