/*
 * Fills table objects from a binary TextAsset loaded through ResourcesBundle, using three
 * near-identical readers for different table types. Each stream holds an Int32 column count and
 * that many length-prefixed column names, then an Int32 key count and the key-column names. After
 * that comes an Int32 row count, with each row stored as an Int32 field count followed by its
 * strings. Each row is stored under a key built by joining its key-column values with "_" in
 * key-name order. BinaryKeyDBParser keeps the first row for a repeated key.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class BinaryDBParser
{
	// MultiOverLabKey타입 2Lab이상 겹치는 경우 //
	public static void BinaryMultiOverLabKeyDBParser(string tableName, string tablePathName, TableMultiOverLabKey table)
	{
		bool result = true;
		
		TextAsset tablefile = ResourcesBundle.Load(tablePathName, typeof(TextAsset)) as TextAsset;
		// The reader works on the byte array taken from the asset, so the asset is unloaded right
		// after the stream is built.
		MemoryStream ms = new MemoryStream( tablefile.bytes );
		BinaryReader Br = new BinaryReader( ms );
		Resources.UnloadAsset (tablefile);
		
		int col = Br.ReadInt32();
		for( int i = 0; i < col; ++i )
		{
			string colname = Br.ReadString();
			table._colNames.Add( colname );
		}
		
		// Unlike the other two readers, this one keeps the key names on the table itself.
		int key = Br.ReadInt32();
		for( int i = 0; i < key; ++i )
		{
			string colname = Br.ReadString();
			table._keyNames.Add( colname );
		}
		
		int rowCount = Br.ReadInt32();
		for( int i = 0; i < rowCount; ++i )
		{
			int infonum = Br.ReadInt32();
			List<string> _rowInfo = new List<string>();
			
			for( int j = 0; j < infonum; ++j )
			{
				string colname = Br.ReadString();
				_rowInfo.Add( colname );
			}
			
			// Key example: key names [id, lv] with row values id "3" and lv "2" give "3_2"; a
			// single key name gives its value unchanged.
			string tmpRowString = string.Empty;
			foreach( var s in table._keyNames )
			{
				// result is always true, so this asserts that every key name is a column; if one
				// is not, IndexOf returns -1 and indexing the row throws.
				Util.Assert( table._colNames.Contains( s ) == result, string.Empty );
				if( tmpRowString.Length > 0 )
				{
					tmpRowString += "_";
				}
				int idx = table._colNames.IndexOf( s );
				tmpRowString += _rowInfo[idx];
			}
			
			table._rows.Add( tmpRowString, _rowInfo );
		}
	}
	
	// OverLabKey타입 2Lab이상 겹치는 경우 //
	public static void BinaryOverLabKeyDBParser( string tableName, string tablePathName, TableOverLabKey table )
	{
		bool result = true;
		
		TextAsset tablefile = ResourcesBundle.Load(tablePathName, typeof(TextAsset)) as TextAsset;
		MemoryStream ms = new MemoryStream( tablefile.bytes );
		BinaryReader Br = new BinaryReader( ms );
		Resources.UnloadAsset (tablefile);
		
		int col = Br.ReadInt32();
		for( int i = 0; i < col; ++i )
		{
			string colname = Br.ReadString();
			table._colNames.Add( colname );
		}
		
		// Key names are local here and are not stored on the table.
		List<string> _tableKeyNames = new List<string>();
		{
			int key = Br.ReadInt32();
			for( int i = 0; i < key; ++i )
			{
				string colname = Br.ReadString();
				_tableKeyNames.Add( colname );
			}
		}
		
		int rowCount = Br.ReadInt32();
		for( int i = 0; i < rowCount; ++i )
		{
			int infonum = Br.ReadInt32();
			List<string> _rowInfo = new List<string>();
			
			for( int j = 0; j < infonum; ++j )
			{
				string colname = Br.ReadString();
				_rowInfo.Add( colname );
			}
			
			string tmpRowString = string.Empty;
			foreach( var s in _tableKeyNames )
			{
				Util.Assert( table._colNames.Contains( s ) == result, string.Empty );
				if( tmpRowString.Length > 0 )
				{
					tmpRowString += "_";
				}
				int idx = table._colNames.IndexOf( s );
				tmpRowString += _rowInfo[idx];
			}
			
			table._rows.Add( tmpRowString, _rowInfo );
		}
		_tableKeyNames.Clear();
	}
	
	public static void BinaryKeyDBParser( string tableName, string tablePathName, Table table )
	{		
		bool result = true;
		
		TextAsset tablefile = ResourcesBundle.Load(tablePathName, typeof(TextAsset)) as TextAsset;
		MemoryStream ms = new MemoryStream( tablefile.bytes );
		BinaryReader Br = new BinaryReader( ms );
		ResourcesBundle.UnloadAsset( tablefile );

		int col = Br.ReadInt32();
		for( int i = 0; i < col; ++i )
		{
			string colname = Br.ReadString();
			table._colNames.Add( colname );
		}
		
		List<string> _tableKeyNames = new List<string>();
		{
			int key = Br.ReadInt32();
			for( int i = 0; i < key; ++i )
			{
				string colname = Br.ReadString();
				_tableKeyNames.Add( colname );
			}
		}
		
		int rowCount = Br.ReadInt32();
		for( int i = 0; i < rowCount; ++i )
		{
			int infonum = Br.ReadInt32();
			List<string> _rowInfo = new List<string>();
			
			for( int j = 0; j < infonum; ++j )
			{
				string colname = Br.ReadString();
				_rowInfo.Add( colname );
			}
			
			string tmpRowString = string.Empty;
			foreach( var s in _tableKeyNames )
			{
				Util.Assert( table._colNames.Contains( s ) == result, string.Empty );
				if( tmpRowString.Length > 0 )
				{
					tmpRowString += "_";
				}
				int idx = table._colNames.IndexOf( s );
				tmpRowString += _rowInfo[idx];
			}
			
			// A repeated key keeps the first row read, and later rows with that key are dropped.
			if( !table._rows.ContainsKey( tmpRowString ) )
			{
				table._rows.Add( tmpRowString, _rowInfo );
			}
		}
		_tableKeyNames.Clear();
		
		Br.Close();
		ms.Close();
	}
}
