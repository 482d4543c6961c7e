// Stand-in for the data access of the GeneXus .NET runtime: only the members that src/ calls.
// Its data stores are SQLite databases (Microsoft.Data.Sqlite) in place of SQL Server.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.Json;
using GeneXus.Application;
using GeneXus.Data.NTier.ADO;
using Microsoft.Data.Sqlite;
using SQLitePCL;
namespace GeneXus.Data
{
   public interface IGxDataStore
   {
      GxSmartCacheProvider SmartCacheProvider { get; }
      SqliteConnection Connection { get; }
      SqliteTransaction BeginTransaction( );
      void Commit( );
   }

   public class GxDataStore : IGxDataStore
   {
      private SqliteTransaction transaction ;
      public GxDataStore( string connectionString )
      {
         Connection = new SqliteConnection( connectionString);
         /* SQL Server's SCOPE_IDENTITY( ): the last row id inserted on this connection */
         Connection.CreateFunction( "SCOPE_IDENTITY", ( ) => raw.sqlite3_last_insert_rowid( Connection.Handle));
         Connection.Open( );
      }

      public GxSmartCacheProvider SmartCacheProvider { get; } = new GxSmartCacheProvider( );
      public SqliteConnection Connection { get; }
      public SqliteTransaction BeginTransaction( )
      {
         if ( transaction == null )
         {
            transaction = Connection.BeginTransaction( );
         }
         return transaction ;
      }

      public void Commit( )
      {
         if ( transaction != null )
         {
            transaction.Commit( );
            transaction = null;
         }
      }

   }

   public class GxSmartCacheProvider
   {
      private Dictionary<string, DateTime> updated = new Dictionary<string, DateTime>( );
      public void SetUpdated( string table )
      {
         updated[table] = DateTime.Now;
      }

   }

}

namespace GeneXus.Data.NTier
{
   public enum GxErrorMask
   {
      GX_NOMASK
   }

   public class CursorDef
   {
      public string stmt ;
      public Object[] parms ;
      public CursorDef( string name ,
                        string stmt ,
                        GxErrorMask mask ,
                        Object[] parms )
      {
         this.stmt = stmt;
         this.parms = parms;
      }

   }

   public interface ICursor
   {
   }

   public interface IFieldGetter
   {
      long getLong( int i );
   }

   public interface IFieldSetter
   {
      void setNull( int i , SqlDbType type );
      void SetParameter( int i , string value );
      void SetParameter( int i , long value );
      void SetParameterDatetime( int i , DateTime value );
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
      void getResults( int cursor , IFieldGetter rslt , Object[] buf );
      void setParameters( int cursor , IFieldSetter stmt , Object[] parms );
      string getDataStoreName( );
   }

   public class DataStoreHelperBase
   {
      public string getDataStoreName( )
      {
         return "Default";
      }

   }

   public interface IDataStoreProvider
   {
      void execute( int cursor , Object[] parms );
      int getStatus( int cursor );
      void close( int cursor );
   }

   public class DataStoreProvider : IDataStoreProvider
   {
      private IDataStoreHelper helper ;
      private Object[][] buffers ;
      private IGxDataStore store ;
      private ICursor[] cursors ;
      private int[] status ;
      private SqliteDataReader[] readers ;
      public DataStoreProvider( IGxContext context ,
                                IDataStoreHelper helper ,
                                Object[][] buffers )
      {
         this.helper = helper;
         this.buffers = buffers;
         store = context.GetDataStore( helper.getDataStoreName( ));
         cursors = helper.getCursors( );
         status = new int[cursors.Length];
         readers = new SqliteDataReader[cursors.Length];
      }

      public void execute( int cursor ,
                           Object[] parms )
      {
         SqliteCommand cmd = store.Connection.CreateCommand( );
         cmd.Transaction = store.BeginTransaction( );
         CursorDef def = ((Cursor)cursors[cursor]).def;
         cmd.CommandText = def.stmt;
         SqliteFields fields = new SqliteFields( cmd, def.parms);
         helper.setParameters( cursor, fields, parms);
         status[cursor] = 0;
         try
         {
            readers[cursor] = fields.reader = cmd.ExecuteReader( );
         }
         catch ( SqliteException e ) when ( e.SqliteExtendedErrorCode == raw.SQLITE_CONSTRAINT_PRIMARYKEY || e.SqliteExtendedErrorCode == raw.SQLITE_CONSTRAINT_UNIQUE )
         {
            status[cursor] = 1;
            return;
         }
         // Only the first row is fetched and this provider has no readNext, unlike the GeneXus
         // one, where generated code moves a for-each cursor on row by row.
         if ( cursors[cursor] is ForEachCursor )
         {
            if ( fields.reader.Read( ) )
            {
               helper.getResults( cursor, fields, buffers[cursor]);
            }
            else
            {
               status[cursor] = 101;
            }
         }
      }

      public int getStatus( int cursor )
      {
         return status[cursor] ;
      }

      public void close( int cursor )
      {
         readers[cursor]?.Dispose( );
         readers[cursor] = null;
      }

   }

   public class DataStoreUtil
   {
      /* Puts into the context each data store that datastores.json names, with its connection */
      public static void LoadDataStores( IGxContext context )
      {
         string settings = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "datastores.json"));
         foreach ( KeyValuePair<string, string> ds in JsonSerializer.Deserialize<Dictionary<string, string>>( settings) )
         {
            context.DataStores[ds.Key] = new GxDataStore( ds.Value);
         }
      }

   }

}

namespace GeneXus.Data.NTier.ADO
{
   public class Cursor : ICursor
   {
      public CursorDef def ;
      public Cursor( CursorDef def )
      {
         this.def = def;
      }

   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base( def)
      {
      }

   }

   /* Binds a cursor's parameters by position, with the names and sizes of its definitions, and reads its row */
   public class SqliteFields : IFieldSetter, IFieldGetter
   {
      private SqliteCommand cmd ;
      private Object[] parms ;
      public SqliteDataReader reader ;
      public SqliteFields( SqliteCommand cmd ,
                           Object[] parms )
      {
         this.cmd = cmd;
         this.parms = parms;
      }

      private void add( int i ,
                        Object value )
      {
         cmd.Parameters.AddWithValue( (string)((Object[])parms[i-1])[0], value);
      }

      public void setNull( int i ,
                           SqlDbType type )
      {
         add( i, DBNull.Value);
      }

      public void SetParameter( int i ,
                                string value )
      {
         int size = (int)((Object[])parms[i-1])[2];
         add( i, (value.Length > size) ? value.Substring( 0, size) : value);
      }

      public void SetParameter( int i ,
                                long value )
      {
         add( i, value);
      }

      public void SetParameterDatetime( int i ,
                                        DateTime value )
      {
         add( i, value);
      }

      public long getLong( int i )
      {
         return reader.GetInt64( i-1) ;
      }

   }

}
