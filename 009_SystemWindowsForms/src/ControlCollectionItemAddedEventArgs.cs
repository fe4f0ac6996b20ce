using System;

namespace System.Windows.Forms
{
    /// <summary>
    /// Allows for custom handling of adding controls to the collection.
    /// </summary>
    public class ControlCollectionItemAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once by the constructor. There is no setter, so handlers can read the added control
        /// but not replace it.
        /// </summary>
        private Control _Control;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ControlCollectionItemAddedEventArgs(Control Control)
        {
            _Control = Control;
        }
        
        /// <summary>
        /// Control
        /// </summary>
        public Control Control
        {
            get
            {
                return _Control;
            }
        }
    }
}
