using System.Collections;

/// <summary>
/// Shared static tables with no initialiser; they remain null until something assigns them.
/// </summary>
internal class TableStore
{
	internal static Hashtable Entries;
	internal static Hashtable Lookup;
	internal static Hashtable Index;
}
