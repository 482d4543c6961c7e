// Records an audit entry the way the application's objects do, with execute and then executeSubmit,
// and lists CWSCONF50. Arguments: ID OBJETO USUARIO SERVICIO TEXT TEXT2
using System;
using System.IO;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;

// Loads the data stores named in datastores.json into a new context and creates CWSCONF50 in
// AFPrivado from CWSCONF50.sql. It records one entry with execute and then the same entry with
// executeSubmit, and prints every row once the table's row count has changed.
IGxContext context = new GxContext( );
DataStoreUtil.LoadDataStores( context);
SqliteCommand cmd = context.GetDataStore( "AFPrivado").Connection.CreateCommand( );
cmd.CommandText = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "CWSCONF50.sql"));
cmd.ExecuteNonQuery( );
// args[3] goes through long.Parse, so a non-numeric value throws FormatException, and fewer than
// six arguments throw IndexOutOfRangeException.
new aprc_cws_guardar_auditoria( context).execute( args[0], args[1], args[2], long.Parse( args[3]), args[4], args[5]);
cmd.CommandText = "SELECT COUNT(*) FROM [CWSCONF50]";
// Counted after execute, so it is the baseline the wait below compares against.
long count = (long)cmd.ExecuteScalar( );
new aprc_cws_guardar_auditoria( context).executeSubmit( args[0], args[1], args[2], long.Parse( args[3]), args[4], args[5]);
// Polls at most 100 times, 100 ms apart (about 10 s); on timeout it goes on and prints whatever
// the table holds.
for ( int i = 0 ; ( i < 100 ) && ( (long)cmd.ExecuteScalar( ) == count ) ; i++ )
{
   Thread.Sleep( 100);
}
cmd.CommandText = "SELECT * FROM [CWSCONF50] ORDER BY [CWS_Bit_Id]";
using ( SqliteDataReader reader = cmd.ExecuteReader( ) )
{
   while ( reader.Read( ) )
   {
      Object[] row = new Object[reader.FieldCount];
      reader.GetValues( row);
      Console.WriteLine( string.Join( " | ", row));
   }
}
context.CloseConnections( );
