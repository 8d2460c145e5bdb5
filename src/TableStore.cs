/*
 * Holds three static Hashtable fields shared process-wide; none are initialized here.
 */
using System.Collections;

internal class TableStore
{
	internal static Hashtable Commands;
	internal static Hashtable Contacts;
	internal static Hashtable ChatContacts;
}
