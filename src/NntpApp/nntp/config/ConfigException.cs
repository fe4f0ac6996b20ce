using System;

namespace NntpApp.nntp.config
{
	/// <summary>
	/// An exception for configuration errors that can name the control concerned; Control is set
	/// only by the two-argument constructor.
	/// </summary>
	public class ConfigException : Exception
	{
        public System.Windows.Forms.Control Control = null;

		public ConfigException() : base ( "" ) {}

		public ConfigException( string msg ) : base ( msg )
		{}

        public ConfigException( string msg, System.Windows.Forms.Control control )
            : base( msg )
        {
            Control = control;
        }
	}
}
