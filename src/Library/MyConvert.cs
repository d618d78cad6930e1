using System;
using System.Globalization;

namespace Library {

	/// <summary>
	/// Conversions in the invariant culture; null gives 0.
	/// </summary>
	public class MyConvert {

		public static decimal ToDecimal( object o ) {
			return Convert.ToDecimal( o , CultureInfo.InvariantCulture );
		} // ToDecimal()

		public static int ToInt32( object o ) {
			return Convert.ToInt32( o , CultureInfo.InvariantCulture );
		} // ToInt32()

		public static long ToInt64( object o ) {
			return Convert.ToInt64( o , CultureInfo.InvariantCulture );
		} // ToInt64()

		public static double ToDouble( object o ) {
			return Convert.ToDouble( o , CultureInfo.InvariantCulture );
		} // ToDouble()

	} // MyConvert

} // Library
