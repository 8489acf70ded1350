/*
 * Persists one license response to a single file as a binary record: response code, message length
 * and bytes, signature length and bytes, then retry count. WriteResponse overwrites the whole file
 * each time. ReadResponse reads the fields back in the same order and returns false when the file
 * is missing, empty or a read throws. DeleteResponse removes the file.
 */
using System.IO;

public class LVLResponseCacher{

	private string filePath;

	public LVLResponseCacher(string path){
		this.filePath = path;
	}


	public void WriteResponse(int responseCode, byte[] messageBytes, byte[] signatureBytes, int retryCount = 0) {
		
		using (var writer = new BinaryWriter (File.Open (filePath, FileMode.Create))) {
			writer.Write (responseCode);
			writer.Write (messageBytes.Length);
			writer.Write (messageBytes);
			writer.Write (signatureBytes.Length);
			writer.Write (signatureBytes);
			writer.Write (retryCount);
		}
	}


	/// <summary>
	/// The out values are set to defaults first, so callers get defined values even when false is
	/// returned.
	/// </summary>
	public bool ReadResponse(out int lastResponseCode, out byte[] lastMessage, out byte[] lastSignature, out int retryCount) {

		//defaults
		lastResponseCode = -100;
		lastMessage = null;
		lastSignature = null;
		retryCount = 0;

		if (!File.Exists (filePath))
			return false;
		
		// read file
		using (var reader = new BinaryReader (File.Open (filePath, FileMode.Open))) {
			// if file is empty then we get a -1
			if (reader.PeekChar () < 0)
				return false;

			try {
				lastResponseCode = reader.ReadInt32 ();
				int bytes = reader.ReadInt32 ();
				lastMessage = reader.ReadBytes (bytes);
				bytes = reader.ReadInt32 ();
				lastSignature = reader.ReadBytes (bytes);
				retryCount = reader.ReadInt32 ();
			} catch (System.Exception) {
				reader.Close ();
				return false;
			}
		}

		return true;
	}

	public void DeleteResponse () {
		File.Delete (filePath);
	}
}
