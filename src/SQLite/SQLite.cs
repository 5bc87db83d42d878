using System;

namespace SQLite
{
	/// <summary>
	/// Flags for openning connections in "v2" enabled platforms.
	/// </summary>
	[Flags]
	public enum SQLiteOpenFlags {
		/// <summary>
		/// Values match the native SQLite open flags and are OR-ed together, such as ReadWrite |
		/// Create.
		/// </summary>
		ReadOnly = 1,
		ReadWrite = 2,
		Create = 4,
		NoMutex = 0x8000,
		FullMutex = 0x10000,
		SharedCache = 0x20000,
		PrivateCache = 0x40000,
        /// <summary>
        /// The protection values share bits: CompleteUntilFirstUserAuthentication (0x300000) is
        /// Complete | CompleteUnlessOpen, so test them by equality, not bit tests.
        /// </summary>
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000,
	}

	/// <summary>
	/// Combinable; FTS values select a virtual table type instead of a normal table.
	/// </summary>
	[Flags]
	public enum CreateFlags
	{
		/// <summary>
		/// No PK ID field and default rowid behaviour
		/// </summary>
		None = 0x0,
		/// <summary>
		/// Create PK ID AUTOINCREMENT field ('ID')
		/// </summary>
		ImplicitPK = 0x1,
		/// <summary>
		/// Create index for FK ID field ('TableId')
		/// </summary>
		ImplicitIndex = 0x2,
		/// <summary>
		/// Create both PK ID and FK ID field
		/// </summary>
		AllImplicit = ImplicitPK | ImplicitIndex,
		/// <summary>
		/// Use the 'AUTOINCREMENT' keyword on the primary key
		/// </summary>
		AutoIncPK = 0x4,
        /// <summary>
        /// Use an FTS3 virtual table
        /// </summary>
        FullTextSearch3 = 0x100,
        /// <summary>
        /// Use an FTS4 virtual table
        /// </summary>
        FullTextSearch4 = 0x200,
	}

    public enum NotifyTableChangedAction
    {
        /// <summary>
        /// A row was inserted into a table.
        /// </summary>
        Insert,

        /// <summary>
        /// A row was updated in a table.
        /// </summary>
        Update,

        /// <summary>
        /// A row was deleted from a table.
        /// </summary>
        Delete,
    }
}
