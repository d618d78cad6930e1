using System;
using System.Text;

namespace Library {

	/// <summary>
	/// The standard CRC-32 (reflected polynomial 0xEDB88320).
	/// </summary>
	public class CRC32 {

		protected uint	crc;

		public void Start() {
			crc = 0xFFFFFFFF;
		} // Start()

		public void DoText( string text ) {
			foreach ( byte b in Encoding.UTF8.GetBytes( text ) ) {
				crc ^= b;
				for ( int k=0 ; k<8 ; k++ ) {
					crc = ( crc & 1 ) != 0 ? ( crc >> 1 ) ^ 0xEDB88320 : crc >> 1;
				} // for
			} // foreach
		} // DoText()

		public void Stop() {
			crc ^= 0xFFFFFFFF;
		} // Stop()

		public uint CRC {
			get { return crc; }
		} // CRC

	} // CRC32

} // Library
