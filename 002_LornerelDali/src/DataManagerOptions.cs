/*
 * Holds the settings a data manager reads: object state, transactions and their isolation level,
 * conflict handling, explicit mapping flags and field access. The members marked Obsolete with the
 * error flag set turn any use into a compile error that names the replacement.
 */
using System;
using System.Data;

namespace Lornerel.Dali
{
    public class DataManagerOptions
    {
        public bool UseObjectState;
        public IsolationLevel IsolationLevel = IsolationLevel.Unspecified;
        public bool ExplicitMembers = false;
        public bool ExplicitColumnNames = false;
        public bool ExplicitTableNames = false;
        public bool UseTransactions;
        public ConflictOption ConflictOption = ConflictOption.OverwriteChanges;
        public bool AccessOnlyPublicFields;

        [Obsolete("No longer supported.  Use DaliProvider.QuotedIdentifierFormat instead.", true)]
        public char StartQuoteChar = '[';
        [Obsolete("No longer supported.  Use DaliProvider.QuotedIdentifierFormat instead.", true)]
        public char EndQuoteChar = ']';

        [Obsolete("No longer supported.  Use various properties in this class as well as the DaliProvider derived classes instead.", true)]
        public void SetFlags(OptionFlags flags)
        {
            return;
        }

        [Obsolete("No longer needed.  Quoted identifiers are now always used if supported by the database.", true)]
        public bool UseQuotedIdentifiers;
        [Obsolete("No longer supported.  Use the ConflictOption property instead.", true)]
        public bool CheckForConcurrentUpdates;
    }
}
