/*
 * Uploads a local file to a named chat user over an RPC connection and reports progress as Status
 * snapshots. Run checks the file and records its size, connects, sends the destination user, room
 * ID, bare file name and size, then loops reading integer result codes from the server. On a data
 * request it streams chunks read from the file, and error codes or the finished code end the loop.
 * Status changes pass through SetStatusMessage and ProgressPercent to the overridable SetStatus.
 * The finally block marks the run finished and closes the file and connection.
 */
using System;
using System.IO;
using System.Threading;
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.chat {
	public class ChatFileSender {
		private static readonly XResource resource;
		private string inFilePath;
		private string serverDstUser;
		private long inFilesize;
		private long totalRead;
		private Stream inStream;
		private string statusMessage;
		private bool statusIsError;
		private int statusPercent;
		private bool statusFinished;
		/// <summary>
		/// Volatile so that a DoCancel call from another thread is seen by Run, which checks it
		/// before connecting and before reading each server reply.
		/// </summary>
		protected volatile bool canceled;
		private RpcClient client;

		public ChatFileSender(string path, string dstUser) {
			totalRead = 0;
			inStream = null;
			statusMessage = "";
			statusIsError = false;
			statusPercent = 0;
			statusFinished = false;
			canceled = false;
			client = null;
			this.inFilePath = path;
			this.serverDstUser = dstUser;
		}
		public void DoCancel() {
			canceled = true;
		}
		static ChatFileSender() {
			resource = new XResource("chatpost");
		}
		public class Status {
			public string Message;
			public bool Error;
			public int Percent;
			public bool Finished;
		}
		/// <summary>
		/// Codes not tested in Run make the loop read the next code.
		/// </summary>
		const int RESULT_ERROR = 1;
		const int RESULT_SERVER_ERROR = 2;
		const int RESULT_NOTLOGIN = 3;
		const int RESULT_NOTFOUND_USER = 4;
		const int RESULT_IGNORED_USER = 5;
		const int RESULT_SENDDATA_START = 6;
		const int RESULT_REQUEST_SENDDATA = 7;
		const int RESULT_SENDDATA = 8;
		const int RESULT_SENDDATA_FINISHED = 9;
		const int RESULT_CANCELED = 10;
		public void Run() {
			Program.SetLanguage();
			try {
				if(!CheckFile()) {
					return;
				}
				SetStatusSucsess(resource.GetString("connect_server"));
				if(canceled) {
					return;
				}
				if(!OpenServer()) {
					SetStatusError(resource.GetString("open_server_failure"));
					return;
				}

				// The header fields must follow this order; CheckError runs only after all of them
				// are written.
				client.Call(ChatServer.CMDNAME_SENDTOUSER, false);
				client.str.SendString(serverDstUser);
				client.str.SendLong(Settings.ChatRoomID);
				client.str.SendString(FileNameUtil.GetFilenameWithoutFolder(inFilePath));
				client.str.SendLong(inFilesize);
				client.CheckError();

				SetStatusSucsess(resource.GetString("send_data"));
				for(; ; ) {
					if(canceled) {
						return;
					}
					int command = client.str.GetInt();
					if(command == RESULT_IGNORED_USER) {
						SetStatusError(resource.GetString("post_ignored_user"));
						return;
					}
					if(command == RESULT_ERROR) {
						SetStatusError(resource.GetString("post_error"));
						return;
					}
					if(command == RESULT_SERVER_ERROR) {
						SetStatusError(resource.GetString("post_server_error"));
						return;
					}
					if(command == RESULT_NOTFOUND_USER) {
						SetStatusError(resource.GetString("post_not_found_user"));
						return;
					}
					if(command == RESULT_NOTLOGIN) {
						SetStatusError(resource.GetString("post_not_login"));
						return;
					}
					if(command == RESULT_SENDDATA_FINISHED) {
						// Finishing counts as success only if the bytes read reached the size
						// recorded by CheckFile.
						if(totalRead >= inFilesize) {
							SetStatusSucsess(resource.GetString("post_completion"));
						} else {
							SetStatusError(resource.GetString("post_send_incomplete"));
						}
						return;
					}
					if(command == RESULT_REQUEST_SENDDATA) {
						int bufferSize = client.str.GetInt();
						int requestCount = client.str.GetInt();
						// A negative size or count would break the buffer allocation or the loop,
						// so it is reported as a server error.
						if(bufferSize < 0 || requestCount < 0) {
							SetStatusError(resource.GetString("post_server_error"));
							return;
						}
						// Clamps the chunk to the bytes left, e.g. size 1000, totalRead 900,
						// requested 512 gives a 100-byte buffer; at end of file it becomes 0 and
						// empty chunks are sent.
						long remaining = inFilesize - totalRead;
						if(bufferSize > remaining) {
							bufferSize = (int)Math.Max(0, remaining);
						}
						byte[] buffer = new byte[bufferSize];
						// Each chunk is preceded by true, and the batch is closed by false and a
						// flush.
						for(int i=0;i<requestCount;i++) {
							int readSize = 0;
							SetStatusSucsess(resource.GetString("chat_post_reading"));
							try {
								// The stream is opened on the first request and kept open, so
								// later batches continue from where the last read stopped.
								if(inStream == null) {
									inStream = File.OpenRead(inFilePath);
								}
								readSize = StreamUtil.ReadFully(inStream, buffer, 0, buffer.Length);
								if(readSize <= 0) {
									readSize = 0;
								}
							} catch(Exception) {
								SetStatusError(resource.GetString("chat_post_readerror"));
								return;
							}
							totalRead += readSize;
							if(inFilesize > 0) {
								// The product is computed as a long, so large files do not
								// overflow, e.g. 250 of 1000 bytes gives 25.
								int percent = (int)(totalRead * 100 / inFilesize);
								ProgressPercent(percent);
							}
							client.str.SendBool(true);
							client.str.SendByteArray(buffer, 0, readSize);
						}
						client.str.SendBool(false);
						client.str.Flush();
					}
				}
			} catch(Exception ex) {
				SetStatusError(ex.Message);
				AppLog.Log("ChatFileSender", ex);
			} finally {
				FinishThread();
				if(inStream != null) {
					try {
						inStream.Close();
					} catch(Exception) {
					}
					inStream = null;
				}
				CloseServerIfNeed();
			}
		}
		/// <summary>
		/// On failure, reports a path error and returns false, so Run stops before connecting.
		/// </summary>
		bool CheckFile() {
			try {
				if(!File.Exists(inFilePath)) {
					SetStatusError(resource.GetString("chatpost_path_error"));
					return false;
				}
				inFilesize = new FileInfo(inFilePath).Length;
				return true;
			} catch(Exception ex) {
				SetStatusError(resource.GetString("chatpost_path_error"));
				AppLog.Log("ChatFileSender CheckFile", ex);
				return false;
			}
		}
		void SetStatusError(string message) {
			SetStatusMessage(message, true);
		}
		void SetStatusSucsess(string message) {
			SetStatusMessage(message, false);
		}
		void SetStatusMessage(string message, bool isError) {
			// Skips notification when neither text nor error flag changed.
			if(this.statusMessage != message || statusIsError != isError) {
				this.statusMessage = message;
				this.statusIsError = isError;
				SendStatus();
			}
		}
		/// <summary>
		/// Clamps to 0..100 and notifies only when the value changes.
		/// </summary>
		void ProgressPercent(int percent) {
			if(percent < 0) {
				percent = 0;
			}
			if(percent > 100) {
				percent = 100;
			}
			if(this.statusPercent != percent) {
				this.statusPercent = percent;
				SendStatus();
			}
		}

		void FinishThread() {
			statusFinished = true;
			SendStatus();
		}

		void SendStatus() {
			Status status = new Status();
			status.Message = statusMessage;
			status.Error = statusIsError;
			status.Percent = statusPercent;
			status.Finished = statusFinished;
			SetStatus(status);
		}
		/// <summary>
		/// Does nothing here; subclasses receive a new Status object on each change, on the thread
		/// running Run.
		/// </summary>
		protected virtual void SetStatus(Status status) {
		}

		bool OpenServer() {
			// Up to three attempts, pausing one second between them but not after the last.
			int tryMax = 3;
			for(int tryCount = 0; tryCount < tryMax; tryCount++) {
				try {
					this.client = new RpcClient(RpcClient.ServerType.Chat);
					return true;
				} catch(Exception ex) {
					if(tryCount != tryMax - 1) {
						Thread.Sleep(new System.TimeSpan(0, 0, 1));
					}
					AppLog.Log("ChatFileSender.OpenServer", ex);
				}
			}
			return false;
		}

		/// <summary>
		/// If Close throws, the exception is swallowed and client stays set.
		/// </summary>
		void CloseServerIfNeed() {
			if(client != null) {
				try {
					client.Close();
					client = null;
				} catch(Exception) {
				}
			}
		}
	}
}
