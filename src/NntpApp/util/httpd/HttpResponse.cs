using System;
using System.IO;
using System.Text;

namespace NntpApp.util.httpd
{
	/// <summary>
	/// The answer to one request. Status and header fields may be changed until the first byte is
	/// written to Stream; that write sends the status line and the header first.
	/// </summary>
	public class HttpResponse
	{
		public HttpHeader Header = new HttpHeader();
		public Stream Stream;

		private int status = 200;
		private string statusText = "OK";
		private Stream connection;
		private bool headerSent = false;

		/// <summary>
		/// A response sent over the connection's stream.
		/// </summary>
		public HttpResponse(Stream connection)
		{
			this.connection = connection;
			Stream = new BodyStream(this);
		}

		public void SetStatus(int status, string statusText)
		{
			this.status = status;
			this.statusText = statusText;
		}

		#region Sending

		private void SendHeader()
		{
			if (headerSent)
				return;
			headerSent = true;

			StringBuilder sb = new StringBuilder();
			sb.Append("HTTP/1.1 ").Append(status).Append(' ').Append(statusText).Append("\r\n");
			Header.Set("Connection", "close");
			foreach (var field in Header.Fields)
				sb.Append(field.Key).Append(": ").Append(field.Value).Append("\r\n");
			sb.Append("\r\n");

			byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
			connection.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Ends the response: a response with nothing written yet is sent with an empty body.
		/// </summary>
		internal void Finish()
		{
			if (!headerSent)
			{
				Header.Set("Content-Length", "0");
				SendHeader();
			}
			connection.Flush();
		}

		private class BodyStream : Stream
		{
			private HttpResponse response;

			public BodyStream(HttpResponse response)
			{
				this.response = response;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				response.SendHeader();
				response.connection.Write(buffer, offset, count);
			}

			public override void Flush()
			{
				response.SendHeader();
				response.connection.Flush();
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}

		#endregion
	}
}
