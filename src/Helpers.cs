/*
 * Copies one stream into another through a reusable buffer.
 */
using System.IO;

namespace DopravaBaliky {
	public static class Helpers {
		public static void CopyTo(this Stream input, Stream output) {
			var buffer = new byte[16 * 1024];
			int bytesRead;

			// Read returns 0 at end of input, and only bytesRead bytes are written.
			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0) {
				output.Write(buffer, 0, bytesRead);
			}
		}

	}
}
