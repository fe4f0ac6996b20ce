using System;

namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Arguments for <seealso cref="Rar.OnNewVolume" /> event.
	/// </summary>
	public class NewVolumeEventArgs
	{
		/// <summary>
		/// The name of the file or the last part of the volume chain that was/will be <br />
		/// successfully extracted before the event was fired.
		/// </summary>
		public string VolumeName;

		/// <summary>
		/// Set to false to abort the operation.
		/// </summary>
		public bool ContinueOperation;

		public NewVolumeEventArgs(string volumeName)
		{
			// Defaults to continuing, so a handler that ignores the flag lets extraction proceed.
			this.ContinueOperation = true;
			this.VolumeName = volumeName;
		}
	}

	/// <summary>
	/// Arguments for <seealso cref="Rar.OnMissingVolume" /> event.
	/// </summary>
	public class MissingVolumeEventArgs
	{
		/// <summary>
		/// Gets or sets the name of the missing volume.
		/// </summary>
		public string VolumeName;

		/// <summary>
		/// Set to true to continue the operation (you must make the <br />
		/// missing volume available, so extraction can continue) and set to <br />
		/// false to abort the operation (the next extraction attempt will <br />
		/// start off with the last successfully extracted file).
		/// </summary>
		public bool ContinueOperation;

		public MissingVolumeEventArgs(string volumeName)
		{
			// Unlike the other events, this defaults to abort. A handler must set it true, after
			// making the volume available, for extraction to go on.
			this.ContinueOperation = false;
			this.VolumeName = volumeName;
		}
	}

	/// <summary>
	/// Arguments for the OnDataAvailable event.
	/// </summary>
	public class DataAvailableEventArgs
	{
		/// <summary>
		/// Data available in RARFile stream.
		/// </summary>
		public readonly byte[] Data;

		/// <summary>
		/// Set to false to abort the operation.
		/// </summary>
		public bool ContinueOperation;

		public DataAvailableEventArgs(byte[] data)
		{
			this.ContinueOperation = true;
			this.Data = data;
		}
	}

	/// <summary>
	/// Arguments for <seealso cref="Rar.OnPasswordRequired" /> event.
	/// </summary>
	public class PasswordRequiredEventArgs
	{
		/// <summary>
		/// Contains the return value after the event is done.
		/// Set this to the password required to continue the operation. <br />
		/// To cancel the operation, make ContinueOperation false, and <br />
		/// leave this value unchanges.
		/// </summary>
		public string Password;

		/// <summary>
		/// Indicates whether the extraction process should continue or not.
		/// </summary>
		public bool ContinueOperation;

		public PasswordRequiredEventArgs()
		{
			// Starts empty rather than null, so a handler that leaves it unset passes back an
			// empty string.
			this.Password = String.Empty;
			this.ContinueOperation = true;
		}
	}

	/// <summary>
	/// Has no ContinueOperation field, so handlers of this event cannot cancel extraction.
	/// </summary>
	public class NewFileEventArgs
	{
		public RARFileInfo fileInfo;
		public NewFileEventArgs(RARFileInfo fileInfo)
		{
			this.fileInfo = fileInfo;
		}
	}
	
	public class ExtractionProgressEventArgs
	{
		/// <summary>
		/// Indicates to continue or stop the extraction progress.
		/// </summary>
		public bool ContinueOperation;

		/// <summary>
		/// Name of the file being extracted.
		/// </summary>
		public string FileName;

		/// <summary>
		/// Size of the file being extracted.
		/// </summary>
		public long FileSize;

		/// <summary>
		/// Bytes extracted so far.
		/// </summary>
		public long BytesExtracted;

		/// <summary>
		/// Percent extracted so far.
		/// </summary>
		public double PercentComplete;

		/// <summary>
		/// Only ContinueOperation is set here. Name, sizes and percent start at null or zero until
		/// filled in.
		/// </summary>
		public ExtractionProgressEventArgs()
		{
			this.ContinueOperation = true;
		}
	}
}
