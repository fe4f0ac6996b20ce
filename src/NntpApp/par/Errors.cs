/*
 * Groups the exception types for failed file renames, reads and writes. Each one stores the file
 * name in its public File field and also passes it to the base Exception as the message.
 */
using System;

namespace NntpApp.par
{
	/// <summary>
	/// Summary description for Errors.
	/// </summary>
	public class Errors
	{
		private Errors()
		{
		}

		public class RenameFileException : Exception
		{
			public string File;
			
			/// <summary>
			/// Rename failures are the only ones here that can be raised without an inner
			/// exception.
			/// </summary>
			public RenameFileException(string file) : base(file) 
			{
				File = file;
			}
			
			public RenameFileException(string file, Exception e) : base(file, e) 
			{
				File = file;
			}
		}

		public class ReadFileException : Exception
		{
			public string File;
			
			public ReadFileException(string file, Exception e) : base(file, e) 
			{
				File = file;
			}
		}

		public class WriteFileException : Exception
		{
			public string File;
			
			public WriteFileException(string file, Exception e) : base(file, e) 
			{
				File = file;
			}
		}
	}
}
