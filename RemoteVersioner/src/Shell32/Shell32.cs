/*
 * Declares the two Shell automation interfaces that LoadChecker calls late-bound over IDispatch.
 * Folder represents a shell namespace folder, which here is either a zip file or the target
 * directory. FolderItems enumerates that folder's entries. Calls are dispatched by the DispId
 * values given, so only the members declared here can be used.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Collections;

namespace Shell32
{
	[ComImport, DefaultMember("Title"), Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Folder
	{
		/// <summary>
		/// Gets folder name
		/// </summary>
		[DispId(0)]
		string Title { [ DispId(0), MethodImpl( MethodImplOptions.InternalCall ) ] [return: MarshalAs(UnmanagedType.BStr) ] get; }

		/// <summary>
		/// Returns the folder's entries, which LoadChecker walks with foreach.
		/// </summary>
		[ DispId(1610743812), MethodImpl( MethodImplOptions.InternalCall ) ]
		[return: MarshalAs(UnmanagedType.Interface)]
		FolderItems Items() ;

		/// <summary>
		/// Copies one item into this folder; both arguments are marshalled as VARIANTs.
		/// </summary>
		[ DispId( 1610743816 ), MethodImpl( MethodImplOptions.InternalCall ) ]
		void CopyHere( [In, MarshalAs( UnmanagedType.Struct )] object vItem, [In, Optional, MarshalAs( UnmanagedType.Struct )] object vOptions ) ;
	}

	[ ComImport, TypeIdentifier, Guid("744129E0-CBE5-11CE-8350-444553540000") ]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface FolderItems : IEnumerable
	{
		/// <summary>
		/// DispId -4 is the COM new-enum member; the custom marshaler turns the returned
		/// IEnumVARIANT into an IEnumerator so foreach works.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
}
