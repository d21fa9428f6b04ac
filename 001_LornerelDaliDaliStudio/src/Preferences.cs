using System;


namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Settings that control how source code and assemblies are generated.
	/// </summary>
	[Serializable]
	public class Preferences
	{
		#region Private Data
		
		// Namespace pref
		private string	namespace_				= "";

		// Language pref
		private string 	language_				= "C#";

		// What features of Dali should be extended
		private bool 	extendDaliObject_ 		= true;
		/// <summary>
		/// Every override event below defaults to on, so a fresh Preferences generates all of the
		/// hooks.
		/// </summary>
		private bool 	loadingEvent_ 			= true;
		private bool 	loadedEvent_ 			= true;
		private bool 	savingEvent_ 			= true;
		private bool 	savedEvent_ 			= true;
		private bool 	insertingEvent_ 		= true;
		private bool 	insertedEvent_ 			= true;
		private bool 	updatingEvent_ 			= true;
		private bool 	updatedEvent_ 			= true;
		private bool 	deletingEvent_ 			= true;
		private bool 	deletedEvent_ 			= true;
		private bool 	fieldChangedEvent_ 		= true;
		private bool 	abortedEvent_ 			= true;

		// Prettification preferences
		private bool 	generateSource_			= true;
		/// <summary>
		/// By default only source code is generated. Building the assembly and the IntelliSense
		/// file are both opt-in.
		/// </summary>
		private bool 	generateAssembly_ 		= false;
		private bool 	generateIntelliSense_ 	= false;
		private bool 	blankLinesBetweenMembers_ = true;
		private bool 	braceOnSameLine_ = false;
		/// <summary>
		/// Defaults to a single tab. Any string is accepted, and no check is made that it is
		/// whitespace.
		/// </summary>
		private string 	indentString_ 			= "\t";
		
		// Output file locations
		private string 	sourceOutputFolder_ 	= "";
		/// <summary>
		/// The output locations default to empty strings rather than null, so string operations on
		/// an unset location do not throw.
		/// </summary>
		private string 	assemblyOutputFolder_ 	= "";
		private string 	assemblyOutputFile_ 	= "";
		/// <summary>
		/// This is stored on its own and is not computed from AssemblyOutputFolder and
		/// AssemblyOutputFile. Whoever changes those two must set this one as well.
		/// </summary>
		private string 	providerAssemblyFile_	= "";
		
		#endregion
		
		#region Public Properties
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Namespace to use when generating source code.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string Namespace
		{
			get { return namespace_; }
			set { namespace_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		C# or VB.NET
		/// </summary>
		///--------------------------------------------------------------------------------
		public string Language
		{
			get { return language_; }
			// No validation is done on set. An unsupported value only shows up later, when
			// FileExtension throws.
			set { language_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Indicates that all other properties of this class should be used.
		///		
		///		If set to false, the generator will only create derived class stubs without
		///		overriding any methods (Yuck, no one will want that case).
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool ExtendDaliObject
		{
			get { return extendDaliObject_; }
			set { extendDaliObject_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserLoading() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool LoadingEvent
		{
			get { return loadingEvent_; }
			set { loadingEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserLoaded() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool LoadedEvent
		{
			get { return loadedEvent_; }
			set { loadedEvent_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserSaving() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool SavingEvent
		{
			get { return savingEvent_; }
			set { savingEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserSaved() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool SavedEvent
		{
			get { return savedEvent_; }
			set { savedEvent_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserInserting() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool InsertingEvent
		{
			get { return insertingEvent_; }
			set { insertingEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserInserted() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool InsertedEvent
		{
			get { return insertedEvent_; }
			set { insertedEvent_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserUpdating() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool UpdatingEvent
		{
			get { return updatingEvent_; }
			set { updatingEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserUpdated() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool UpdatedEvent
		{
			get { return updatedEvent_; }
			set { updatedEvent_ = value; }
		}


		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserDeleting() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool DeletingEvent
		{
			get { return deletingEvent_; }
			set { deletingEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserDeleted() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool DeletedEvent
		{
			get { return deletedEvent_; }
			set { deletedEvent_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserFieldChanged() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool FieldChangedEvent
		{
			get { return fieldChangedEvent_; }
			set { fieldChangedEvent_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		If true, UserAborted() will be implemented.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool AbortedEvent
		{
			get { return abortedEvent_; }
			set { abortedEvent_ = value; }
		}


		///--------------------------------------------------------------------------------
		/// <summary>
		///		Whether or not to generate source code.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool GenerateSource
		{
			get { return generateSource_; }
			set { generateSource_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Whether or not to build a provider assembly.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool GenerateAssembly
		{
			get { return generateAssembly_; }
			set { generateAssembly_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Whether or not to generate an IntelliSense documentation file.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool GenerateIntelliSense
		{
			get { return generateIntelliSense_; }
			set { generateIntelliSense_ = value; }
		}

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		If set to true, the generated methods will be separated by a blank line.
        ///		The default setting is to have a blank line between them.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public bool BlankLinesBetweenMembers { get => blankLinesBetweenMembers_; set => blankLinesBetweenMembers_ = value; }

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		If set to true, the generated methods will have their opening brace on the same
        ///     line as the preceding code.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public bool BraceOnSameLine
		{
			get { return braceOnSameLine_; }
			set { braceOnSameLine_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		String that will be used to indent generated code.  Use a couple of spaces
		///		or use a tab.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string IndentString
		{
			get { return indentString_; }
			set { indentString_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Where to write generated source code.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string SourceOutputFolder
		{
			get { return sourceOutputFolder_; }
			set { sourceOutputFolder_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Where to temporarily write source code files before compiling
		///		the provider assembly.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string AssemblyOutputFolder
		{
			get { return assemblyOutputFolder_; }
			set { assemblyOutputFolder_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		Where to write the compiled provider assembly.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string AssemblyOutputFile
		{
			get { return assemblyOutputFile_; }
			set { assemblyOutputFile_ = value; }
		}
		
		///--------------------------------------------------------------------------------
		/// <summary>
		///		AssemblyOutputFolder + @"\" + AssemblyOutputFile.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string ProviderAssemblyFile
		{
			get { return providerAssemblyFile_; }
			set { providerAssemblyFile_ = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Filename extension based on the language selection.
		/// </summary>
		///--------------------------------------------------------------------------------
		public string FileExtension
		{
			get
			{
				// The comparison is made on an upper-cased copy, so "c#" and "vb" are also
				// accepted. A null Language throws here before the switch is reached.
				switch ( Language.ToUpper() )
				{
					case "C#" :
						return ".cs";
					case "VB" :
						return ".vb";
					default :
						// Any value other than C# or VB is rejected. This covers "VB.NET", so
						// callers must store exactly "VB" to get ".vb".
						throw new ApplicationException( "Unknown language '" + Language + "'" );
				}
			}
		}
		#endregion


		/// <summary>
		/// Copies all 25 settings one by one. FileExtension is derived and needs no copy. A new
		/// setting must be added here too, or clones will revert it to its default.
		/// </summary>
		public Preferences Clone()
		{
			Preferences pref = new Preferences();
			pref.Namespace = this.Namespace;
			pref.SourceOutputFolder = this.SourceOutputFolder;
			pref.AssemblyOutputFolder = this.AssemblyOutputFolder;
			pref.AssemblyOutputFile = this.AssemblyOutputFile;
			pref.ProviderAssemblyFile = this.ProviderAssemblyFile;
			pref.BlankLinesBetweenMembers = this.BlankLinesBetweenMembers;
			pref.BraceOnSameLine = this.BraceOnSameLine;
			pref.ExtendDaliObject = this.ExtendDaliObject;
			pref.FieldChangedEvent = this.FieldChangedEvent;
			pref.LoadingEvent = this.LoadingEvent;
			pref.LoadedEvent = this.LoadedEvent;
			pref.SavingEvent = this.SavingEvent;
			pref.SavedEvent = this.SavedEvent;
			pref.InsertingEvent = this.InsertingEvent;
			pref.InsertedEvent = this.InsertedEvent;
			pref.UpdatingEvent = this.UpdatingEvent;
			pref.UpdatedEvent = this.UpdatedEvent;
			pref.DeletingEvent = this.DeletingEvent;
			pref.DeletedEvent = this.DeletedEvent;
			pref.AbortedEvent = this.AbortedEvent;
			pref.IndentString = this.IndentString;
			pref.Language = this.Language;
			pref.GenerateAssembly = this.GenerateAssembly;
			pref.GenerateIntelliSense = this.GenerateIntelliSense;
			pref.GenerateSource = this.GenerateSource;
			return pref;
		}
	}
}
