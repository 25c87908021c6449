/*
 * Wraps the library's BZip2 stream classes to decompress or compress one whole stream into
 * another, copying through a 4096-byte buffer.
 */
using ICSharpCode.SharpZipLib.Core;
using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.BZip2
{
	public static class BZip2
	{
		public static void Decompress(Stream inStream, Stream outStream, bool isStreamOwner)
		{
			if (inStream == null || outStream == null)
			{
				throw new Exception("Null Stream");
			}
			try
			{
				using (BZip2InputStream bZip2InputStream = new BZip2InputStream(inStream))
				{
					// With isStreamOwner true, disposing the wrapper closes inStream and the
					// finally block closes outStream, so both end up closed even if copying
					// throws. With false, this code closes neither stream.
					bZip2InputStream.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy(bZip2InputStream, outStream, new byte[4096]);
				}
			}
			finally
			{
				if (isStreamOwner)
				{
					outStream.Close();
				}
			}
		}

		public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
		{
			if (inStream == null || outStream == null)
			{
				throw new Exception("Null Stream");
			}
			try
			{
				using (BZip2OutputStream bZip2OutputStream = new BZip2OutputStream(outStream, level))
				{
					bZip2OutputStream.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy(inStream, bZip2OutputStream, new byte[4096]);
				}
			}
			finally
			{
				if (isStreamOwner)
				{
					inStream.Close();
				}
			}
		}
	}
}
