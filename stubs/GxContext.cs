// Stand-in for the context, procedure and utilities of the GeneXus .NET runtime: only the members that src/ calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Resources;
namespace GeneXus.Application
{
   public interface IGxContext
   {
      int Gx_err { get; set; }
      Dictionary<string, IGxDataStore> DataStores { get; }
      IGxDataStore GetDataStore( string name );
      string GetMessage( string id , string lang );
      string GetRemoteAddress( );
      void SetDefaultTheme( string theme );
      void SetSubmitInitialConfig( IGxContext context );
      void CommitDataStores( string name , IDataStoreProvider provider );
      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      private string theme ;
      public int Gx_err { get; set; }
      public Dictionary<string, IGxDataStore> DataStores { get; } = new Dictionary<string, IGxDataStore>( StringComparer.OrdinalIgnoreCase);
      public IGxDataStore GetDataStore( string name )
      {
         return DataStores[name] ;
      }

      public string GetMessage( string id ,
                                string lang )
      {
         // The lang argument is ignored in this stub, while the GeneXus context looks the message
         // up for that language.
         return GXResourceManager.GetMessage( id) ;
      }

      /* No web request reaches this runtime */
      public string GetRemoteAddress( )
      {
         return "" ;
      }

      public void SetDefaultTheme( string theme )
      {
         this.theme = theme;
      }

      public void SetSubmitInitialConfig( IGxContext context )
      {
         theme = ((GxContext)context).theme;
      }

      public void CommitDataStores( string name ,
                                    IDataStoreProvider provider )
      {
         foreach ( IGxDataStore ds in DataStores.Values )
         {
            ds.Commit( );
         }
      }

      public void CloseConnections( )
      {
         foreach ( IGxDataStore ds in DataStores.Values )
         {
            ds.Connection.Close( );
         }
      }

   }

}

namespace GeneXus.Procedure
{
   public abstract class GXProcedure
   {
      protected IGxContext context ;
      protected bool IsMain ;
      public abstract void initialize( );
      public abstract void cleanup( );
      /* cleanup( ) has already committed and closed what this runtime holds */
      protected void exitApplication( )
      {
      }

      /* Runs the callback under the culture of the thread that asks for it */
      public static WaitCallback PropagateCulture( WaitCallback callback )
      {
         CultureInfo culture = CultureInfo.CurrentCulture;
         CultureInfo uiCulture = CultureInfo.CurrentUICulture;
         return ( Object state ) => {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            callback( state);
         };
      }

   }

}

namespace GeneXus.Utils
{
   public class GXUtil
   {
      public static string WrkSt( IGxContext context )
      {
         return Environment.MachineName ;
      }

      public static void SaveToEventLog( string source ,
                                         Exception e )
      {
         Console.Error.WriteLine( source + ": " + e);
      }

   }

   public class StringUtil
   {
      /* 1-based, cut to what the string holds */
      public static string Substring( string s ,
                                      int start ,
                                      int length )
      {
         int from = Math.Min( Math.Max( start, 1) - 1, s.Length);
         return s.Substring( from, Math.Min( length, s.Length - from)) ;
      }

      public static int StrCmp( string a ,
                                string b )
      {
         return string.CompareOrdinal( a, b) ;
      }

      public static string RTrim( string s )
      {
         return s.TrimEnd( ' ') ;
      }

   }

   public class DateTimeUtil
   {
      /* Now, to the second */
      public static DateTime ServerNow( IGxContext context ,
                                        IDataStoreProvider provider )
      {
         // Both arguments are ignored and the local clock is read, whereas the GeneXus ServerNow
         // takes its time from the data store's server.
         DateTime now = DateTime.Now;
         return now.AddTicks( - (now.Ticks % TimeSpan.TicksPerSecond)) ;
      }

   }

}

namespace GeneXus.Resources
{
   public class GXResourceManager
   {
      public static string GetMessage( string id )
      {
         return (id == "GXM_noupdate") ? "The record already exists" : id ;
      }

   }

}
