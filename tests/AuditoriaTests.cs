/*
 * xUnit tests of aprc_cws_guardar_auditoria against the AFPrivado SQLite store: each test resets
 * CWSCONF50 through Open, calls the procedure, then checks what Rows reads back. Rows opens a
 * context of its own, so it sees only what the procedure committed, and closes it before
 * returning. The tests cover execute with its own context and with the caller's, execute when the
 * table is missing, and executeSubmit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using Xunit;

public class AuditoriaTests
{
   /* A context on the AFPrivado database, with CWSCONF50 made anew from the shipped schema, or dropped */
   static IGxContext Open( bool withTable )
   {
      IGxContext context = new GxContext( );
      DataStoreUtil.LoadDataStores( context);
      SqliteCommand cmd = context.GetDataStore( "AFPrivado").Connection.CreateCommand( );
      // The DROP runs first in the same command, so each test starts from an empty table or from
      // none at all.
      cmd.CommandText = "DROP TABLE IF EXISTS [CWSCONF50];" + (withTable ? File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "CWSCONF50.sql")) : "");
      cmd.ExecuteNonQuery( );
      return context ;
   }

   /* The committed rows of CWSCONF50, read on a connection of their own */
   static List<Object[]> Rows( )
   {
      IGxContext context = new GxContext( );
      DataStoreUtil.LoadDataStores( context);
      List<Object[]> rows = new List<Object[]>( );
      SqliteCommand cmd = context.GetDataStore( "AFPrivado").Connection.CreateCommand( );
      cmd.CommandText = "SELECT * FROM [CWSCONF50] ORDER BY [CWS_Bit_Id]";
      using ( SqliteDataReader reader = cmd.ExecuteReader( ) )
      {
         while ( reader.Read( ) )
         {
            Object[] row = new Object[reader.FieldCount];
            reader.GetValues( row);
            rows.Add( row);
         }
      }
      context.CloseConnections( );
      return rows ;
   }

   [Fact]
   public void ExecuteRecordsEachEntryWithWorkstationAndServerTime( )
   {
      // Only the table is wanted here; the procedure below is built without a context, so it is
      // not handed this one.
      Open( true).CloseConnections( );
      new aprc_cws_guardar_auditoria( ).execute( "C-1", "wprc_login", "ana", 12, "entrada", "ok");
      new aprc_cws_guardar_auditoria( ).execute( "C-2", "wprc_pagos", "luis", 34, "pago", "");
      List<Object[]> rows = Rows( );
      Assert.Equal( 2, rows.Count);
      // Column 0 is the id, which grows with each insert.
      Assert.True( (long)rows[0][0] < (long)rows[1][0]);
      // The slice 1..8 covers columns 1 to 7; the workstation is the third of them, and SQLite
      // returns integers as Int64, hence 12L.
      Assert.Equal( new Object[] { "C-1", "wprc_login", Environment.MachineName, "ana", 12L, "entrada", "ok" }, rows[0][1..8]);
      Assert.Equal( new Object[] { "C-2", "wprc_pagos", Environment.MachineName, "luis", 34L, "pago", "" }, rows[1][1..8]);
      // Column 8 comes back as text and must parse as a time within the last minute.
      Assert.InRange( DateTime.Parse( (string)rows[1][8]), DateTime.Now.AddMinutes( -1), DateTime.Now);
   }

   [Fact]
   public void ExecuteWithCallersContextCommitsAndLeavesConnectionsOpen( )
   {
      IGxContext context = Open( true);
      new aprc_cws_guardar_auditoria( context).execute( "C-3", "wprc_saldo", "eva", 5, "consulta", "x");
      // Read on a separate connection, so the row was committed even though the procedure ran on
      // the caller's context.
      Assert.Equal( "C-3", Assert.Single( Rows( ))[1]);
      Assert.Equal( ConnectionState.Open, context.GetDataStore( "AFPrivado").Connection.State);
      context.CloseConnections( );
   }

   [Fact]
   public void ExecuteWithoutTheTableReturnsWritesNothingAndCommits( )
   {
      IGxContext context = Open( false);
      new aprc_cws_guardar_auditoria( context).execute( "C-4", "wprc_error", "ivan", 9, "falla", "");
      SqliteCommand cmd = context.GetDataStore( "AFPrivado").Connection.CreateCommand( );
      /* a command outside any transaction fails while one is left open */
      cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE name = 'CWSCONF50'";
      // COUNT returns Int64, hence 0L; zero shows the procedure created no table.
      Assert.Equal( 0L, cmd.ExecuteScalar( ));
      context.CloseConnections( );
   }

   [Fact]
   public void ExecuteSubmitRecordsTheEntryInTheBackground( )
   {
      IGxContext context = Open( true);
      new aprc_cws_guardar_auditoria( context).executeSubmit( "S-1", "wprc_cola", "rosa", 77, "lote", "fin");
      List<Object[]> rows = Rows( );
      // Waits at most 100 times 100 ms for the background write to show up.
      for ( int i = 0 ; ( i < 100 ) && ( rows.Count == 0 ) ; i++ )
      {
         Thread.Sleep( 100);
         rows = Rows( );
      }
      // Assert.Single also fails if the entry was written more than once.
      Assert.Equal( new Object[] { "S-1", "wprc_cola", Environment.MachineName, "rosa", 77L, "lote", "fin" }, Assert.Single( rows)[1..8]);
      context.CloseConnections( );
   }
}
