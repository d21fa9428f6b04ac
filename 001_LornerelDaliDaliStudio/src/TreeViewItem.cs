using System;
using System.Text;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Base class for things that go in the TreeView control.
	/// </summary>
	[Serializable]
	public abstract class TreeViewItem
	{


		#region Abstract properties - must be overridden
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Specifies if item is selected or not.
		/// </summary>
		///--------------------------------------------------------------------------------
		abstract public bool IsSelected { get; set; }
		#endregion

		#region Virtual properties - can be overridden
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Returns the object name as displayed in code.
		/// </summary>
		///--------------------------------------------------------------------------------
		public virtual string CodeObjectName => null;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Returns the object name as displayed by SQL.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public virtual string DbObjectName => null;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Returns the System.Type object that corresponds to the field's C# data type.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public virtual Type DataType { get => null; set { } }
        #endregion

        #region Protected methods
        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Makes a name singular.  This function is pretty crude at the moment.
        ///		
        ///		Given a table name like OrderLines, this function returns OrderLine.
        /// </summary>
        ///--------------------------------------------------------------------------------
        protected string depluralize( string name )
		{
			// Matches are case-sensitive, so an upper-case name such as ORDERLINES keeps its
			// trailing S. A null name throws here, and an empty name comes back empty.
			if ( name.EndsWith( "ies" ) )
			{
				// Replaces the three-letter "ies" ending with "y", so Categories becomes Category.
				name = name.Substring( 0, name.Length-3 ) + "y";
			}
			else if ( name.EndsWith( "ss" ) ) // If it ends in ss, the word is already singular
			{
				// Don't need to do anything
			}
			else if ( name.EndsWith( "s" ) ) // If it's a single s at the end, chop it off
			{
				// Only one trailing "s" is removed, so OrderLines becomes OrderLine. Names ending
				// in "ss", such as Address, are caught by the branch above and left alone.
				name = name.Substring( 0, name.Length-1 );
			}

			// Names with no plural ending come back unchanged.
			return name;
		}

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Converts a name into a valid C# name, removing non-alphanumeric characters
        ///		and converting the first letter of each word to a capital letter.
        /// </summary>
        ///--------------------------------------------------------------------------------
        protected static string fixName( string name )
		{
			// Characters that are not letters or digits are dropped, and each one that is dropped
			// marks a word break.
			StringBuilder sb = new StringBuilder();

			// Starts as true so that the first kept character is capitalised.
			bool nextUpper = true;

			foreach ( char c in name )
			{
				// This accepts Unicode letters and digits, not just ASCII. A leading digit is
				// kept, so "2nd item" becomes "2ndItem".
				if ( Char.IsLetterOrDigit( c ) )
				{
					char newChar = c;
					// Only the first character after a break is upper-cased and the rest keep
					// their case, so "order_LINES" becomes "OrderLINES". Several separators in a
					// row count as a single break.
					if ( nextUpper )
					{
						newChar = Char.ToUpper( c );
						nextUpper = false;
					}
					sb.Append( newChar );
				}
				else
				{
					nextUpper = true;
				}
			}

			// An empty name, or one made only of separators, gives an empty string.
			return sb.ToString();
		}

        #endregion
    }
}
