namespace System.Windows.Forms
{
	/// <summary>
	/// Collection of the child controls of a control.
	/// </summary>
	public class ControlCollection:NamedBaseCollection<Control>
	{
		// the control which's controls this is
		private Control Owner;

		/// <summary>
		/// ItemAdded
		/// </summary>
		public event ControlCollectionItemAddedEventHandler ItemAdded;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Owner">the owner</param>
		public ControlCollection(Control Owner)
		{
			this.Owner = Owner;
		}

		/// <summary>
		/// Add
		/// </summary>
		public override void Add(Control Item)
		{
			// Runs before Parent is set, so if it throws, the item is left unparented and no
			// native widget is created for it.
			base.Add(Item); // this will check if it's valid

			Item.Parent = Owner;

			// The native widget is created only when the owner's widget is usable; otherwise the
			// item is added and parented without one.
			if (Owner.CanWxWidgetsControlBeUsed) {
				Item.CreateControl();
			}

            // tell whoever wants to
            if (ItemAdded != null)
            {
                // Handlers see the item already in the collection and parented.
                ItemAdded(this, new ControlCollectionItemAddedEventArgs(Item));
            }
        }
        
        /// <summary>
        /// Removes the first control with the specified Name from the collection.
        /// </summary>
        public void Remove(string Name)
        {
			for (int a = 0; a < Count; a++) 
			{
				// Matches InitialName, not the current name. Only the first match is removed, and
				// nothing happens when none match.
				if (this[a].InitialName == Name) 
				{
					RemoveAt(a);
					// Returning right away keeps the loop from going on over indices that RemoveAt
					// has shifted.
					return;
				}
			}
        }
        
        /// <summary>
        /// GetAllControls
        /// </summary>
        public Control[] GetAllControls()
        {
			return ToArray();
		}
	} // class
}
