/*
 * Inserts one audit row into table CWSCONF50 through the AFPrivado data store and reads back the
 * identity the database generated for it. Callers either run execute on the current thread or use
 * executeSubmit, which copies the six arguments into a new instance and runs it on a thread-pool
 * thread. executePrivate fills the column fields from the arguments, the workstation or remote
 * address and the server clock, then passes them with their null flags to cursor P004N2. The
 * afprivado helper defines that insert and binds its parameters, while the default helper defines
 * no cursors and serves only the clock read and the commit in cleanup.
 */
using System;
using System.Data;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Application;
using GeneXus.Utils;
using GeneXus.Resources;
using GeneXus.Procedure;
namespace GeneXus.Programs {
   public class aprc_cws_guardar_auditoria : GXProcedure
   {
      /// <summary>
      /// Standalone entry: builds its own context and loads the data stores, and sets IsMain so
      /// that cleanup closes the connections it opened.
      /// </summary>
      public aprc_cws_guardar_auditoria( )
      {
         context = new GxContext( );
         DataStoreUtil.LoadDataStores( context);
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
         context.SetDefaultTheme("TemaAdminLTE");
         IsMain = true;
      }

      /// <summary>
      /// Runs inside a caller's context, so IsMain stays false and cleanup leaves the shared
      /// connections open.
      /// </summary>
      public aprc_cws_guardar_auditoria( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsAFPrivado = context.GetDataStore("AFPrivado");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// initialize must run before executePrivate, because it resets the column fields and builds
      /// the cursor providers that the insert uses.
      /// </summary>
      public void execute( string aP0_Id ,
                           string aP1_objeto ,
                           string aP2_usuario ,
                           long aP3_servicio ,
                           string aP4_text ,
                           string aP5_text2 )
      {
         this.AV14Id = aP0_Id;
         this.AV10objeto = aP1_objeto;
         this.AV9usuario = aP2_usuario;
         this.AV8servicio = aP3_servicio;
         this.AV12text = aP4_text;
         this.AV13text2 = aP5_text2;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Returns at once; the work runs later on a thread-pool thread, in a separate instance whose
      /// own context takes its submit configuration from this one.
      /// </summary>
      public void executeSubmit( string aP0_Id ,
                                 string aP1_objeto ,
                                 string aP2_usuario ,
                                 long aP3_servicio ,
                                 string aP4_text ,
                                 string aP5_text2 )
      {
         aprc_cws_guardar_auditoria objaprc_cws_guardar_auditoria;
         objaprc_cws_guardar_auditoria = new aprc_cws_guardar_auditoria();
         objaprc_cws_guardar_auditoria.AV14Id = aP0_Id;
         objaprc_cws_guardar_auditoria.AV10objeto = aP1_objeto;
         objaprc_cws_guardar_auditoria.AV9usuario = aP2_usuario;
         objaprc_cws_guardar_auditoria.AV8servicio = aP3_servicio;
         objaprc_cws_guardar_auditoria.AV12text = aP4_text;
         objaprc_cws_guardar_auditoria.AV13text2 = aP5_text2;
         objaprc_cws_guardar_auditoria.context.SetSubmitInitialConfig(context);
         objaprc_cws_guardar_auditoria.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(GeneXus.Procedure.GXProcedure.PropagateCulture(new System.Threading.WaitCallback(executePrivateCatch)),objaprc_cws_guardar_auditoria);
      }

      /// <summary>
      /// Exceptions inside the insert are caught in executePrivate, so this mostly sees failures
      /// from cleanup; it logs them and rethrows.
      /// </summary>
      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((aprc_cws_guardar_auditoria)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw;
         }
      }

      void executePrivate( )
      {
         try
         {
            // The address is cut to 60 characters, matching the NVarChar(60) column; a blank or
            // all-space workstation value falls back to the remote address.
            AV16CWS_Bit_IP = StringUtil.Substring( GXUtil.WrkSt( context), 1, 60);
            if ( StringUtil.StrCmp(StringUtil.RTrim( AV16CWS_Bit_IP), "") == 0 )
            {
               AV16CWS_Bit_IP = context.GetRemoteAddress();
            }
            // Every null flag is set to false, so setParameters binds all eight columns as values
            // and never as NULL; empty strings are stored as empty text.
            A254CWS_Bit_ConsId = AV14Id;
            n254CWS_Bit_ConsId = false;
            A58CWS_Bit_Obj = AV10objeto;
            n58CWS_Bit_Obj = false;
            A255CWS_Bit_IP = AV16CWS_Bit_IP;
            n255CWS_Bit_IP = false;
            A57CWS_Bit_Usu = AV9usuario;
            n57CWS_Bit_Usu = false;
            A56CWS_Bit_Servicio = AV8servicio;
            n56CWS_Bit_Servicio = false;
            A256CWS_Bit_Txt = AV12text;
            n256CWS_Bit_Txt = false;
            A257CWS_Bit_Txt2 = AV13text2;
            n257CWS_Bit_Txt2 = false;
            // The timestamp comes from the server clock through the default store, not from the
            // local machine.
            A59CWS_Bit_HorCon = DateTimeUtil.ServerNow( context, pr_default);
            n59CWS_Bit_HorCon = false;
            /* Using cursor P004N2 */
            pr_afprivado.execute(0, new Object[] {n254CWS_Bit_ConsId, A254CWS_Bit_ConsId, n58CWS_Bit_Obj, A58CWS_Bit_Obj, n255CWS_Bit_IP, A255CWS_Bit_IP, n57CWS_Bit_Usu, A57CWS_Bit_Usu, n56CWS_Bit_Servicio, A56CWS_Bit_Servicio, n256CWS_Bit_Txt, A256CWS_Bit_Txt, n257CWS_Bit_Txt2, A257CWS_Bit_Txt2, n59CWS_Bit_HorCon, A59CWS_Bit_HorCon});
            // getResults has already written the identity into slot 0 of this buffer while the
            // cursor ran.
            A55CWS_Bit_Id = P004N2_A55CWS_Bit_Id[0];
            pr_afprivado.close(0);
            // Marks the table as changed in the smart cache, so cached reads of CWSCONF50 are
            // fetched again.
            dsAFPrivado.SmartCacheProvider.SetUpdated("CWSCONF50");
            // A status of 1 sets Gx_err to 1 with the GXM_noupdate message; any other status
            // clears both.
            if ( (pr_afprivado.getStatus(0) == 1) )
            {
               context.Gx_err = 1;
               Gx_emsg = context.GetMessage( "GXM_noupdate", "");
            }
            else
            {
               context.Gx_err = 0;
               Gx_emsg = "";
            }
         }
         catch ( Exception e )
         {
            // The exception is swallowed: its message stays in a private field, nothing reaches
            // the caller, and cleanup still runs.
            AV15msgerror = e.Message;
         }
         cleanup();
      }

      public override void cleanup( )
      {
         // The commit runs after a successful insert and after a caught failure alike.
         context.CommitDataStores("prc_cws_guardar_auditoria",pr_default);
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// The one-element identity array is passed as the result buffer of cursor 0, which ties
      /// P004N2_A55CWS_Bit_Id to getResults.
      /// </summary>
      public override void initialize( )
      {
         AV16CWS_Bit_IP = "";
         A254CWS_Bit_ConsId = "";
         A58CWS_Bit_Obj = "";
         A255CWS_Bit_IP = "";
         A57CWS_Bit_Usu = "";
         A256CWS_Bit_Txt = "";
         A257CWS_Bit_Txt2 = "";
         A59CWS_Bit_HorCon = DateTime.MinValue;
         P004N2_A55CWS_Bit_Id = new long[1] ;
         Gx_emsg = "";
         AV15msgerror = "";
         pr_afprivado = new DataStoreProvider(context, new GeneXus.Programs.aprc_cws_guardar_auditoria__afprivado(),
            new Object[][] {
                new Object[] {
               P004N2_A55CWS_Bit_Id
               }
            }
         );
         pr_default = new DataStoreProvider(context, new GeneXus.Programs.aprc_cws_guardar_auditoria__default(),
            new Object[][] {
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private int GX_INS40 ;
      private long AV8servicio ;
      private long A56CWS_Bit_Servicio ;
      private long A55CWS_Bit_Id ;
      private string Gx_emsg ;
      private DateTime A59CWS_Bit_HorCon ;
      /// <summary>
      /// Null flags paired with the column fields; true makes setParameters bind SQL NULL in place
      /// of the value.
      /// </summary>
      private bool n254CWS_Bit_ConsId ;
      private bool n58CWS_Bit_Obj ;
      private bool n255CWS_Bit_IP ;
      private bool n57CWS_Bit_Usu ;
      private bool n56CWS_Bit_Servicio ;
      private bool n256CWS_Bit_Txt ;
      private bool n257CWS_Bit_Txt2 ;
      private bool n59CWS_Bit_HorCon ;
      private string AV14Id ;
      private string AV10objeto ;
      private string AV9usuario ;
      private string AV12text ;
      private string AV13text2 ;
      private string AV16CWS_Bit_IP ;
      private string A254CWS_Bit_ConsId ;
      private string A58CWS_Bit_Obj ;
      private string A255CWS_Bit_IP ;
      private string A57CWS_Bit_Usu ;
      private string A256CWS_Bit_Txt ;
      private string A257CWS_Bit_Txt2 ;
      private string AV15msgerror ;
      private IDataStoreProvider pr_afprivado ;
      private IDataStoreProvider pr_default ;
      private IGxDataStore dsAFPrivado ;
      private IGxDataStore dsDefault ;
      /// <summary>
      /// Single-slot buffer that receives the identity of the inserted row.
      /// </summary>
      private long[] P004N2_A55CWS_Bit_Id ;
   }

   /// <summary>
   /// Describes and binds the one insert statement the procedure runs against the AFPRIVADO store.
   /// </summary>
   public class aprc_cws_guardar_auditoria__afprivado : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Static, so it is built once on first use and then shared by every instance.
      /// </summary>
      private static CursorDef[] def;
      public ICursor[] getCursors()
      {
         cursorDefinitions();
         return new Cursor[] {
             new ForEachCursor(def[0])
         };
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP004N2 ;
            // Sizes follow the columns, for example 40 characters for the ID, 60 for object, IP
            // and user, and 400 for each text.
            prmP004N2 = new Object[] {
            new Object[] {"@CWS_Bit_ConsId",SqlDbType.NVarChar,40,0} ,
            new Object[] {"@CWS_Bit_Obj",SqlDbType.NVarChar,60,0} ,
            new Object[] {"@CWS_Bit_IP",SqlDbType.NVarChar,60,0} ,
            new Object[] {"@CWS_Bit_Usu",SqlDbType.NVarChar,60,0} ,
            new Object[] {"@CWS_Bit_Servicio",SqlDbType.Decimal,10,0} ,
            new Object[] {"@CWS_Bit_Txt",SqlDbType.NVarChar,400,0} ,
            new Object[] {"@CWS_Bit_Txt2",SqlDbType.NVarChar,400,0} ,
            new Object[] {"@CWS_Bit_HorCon",SqlDbType.DateTime,10,8}
            } ;
            // The insert and SELECT SCOPE_IDENTITY() go in one batch, so the identity belongs to
            // this insert's scope, and ForEachCursor returns it as a one-row result.
            def = new CursorDef[] {
                new CursorDef("P004N2", "INSERT INTO [CWSCONF50]([CWS_Bit_ConsId], [CWS_Bit_Obj], [CWS_Bit_IP], [CWS_Bit_Usu], [CWS_Bit_Servicio], [CWS_Bit_Txt], [CWS_Bit_Txt2], [CWS_Bit_HorCon]) VALUES(@CWS_Bit_ConsId, @CWS_Bit_Obj, @CWS_Bit_IP, @CWS_Bit_Usu, @CWS_Bit_Servicio, @CWS_Bit_Txt, @CWS_Bit_Txt2, @CWS_Bit_HorCon); SELECT SCOPE_IDENTITY()", GxErrorMask.GX_NOMASK,prmP004N2)
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // SCOPE_IDENTITY yields a numeric value, which is read as a long into the caller's
               // buffer.
               case 0 :
                  ((long[]) buf[0])[0] = rslt.getLong(1);
                  return;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         switch ( cursor )
         {
               case 0 :
                  // The parms array alternates a null flag at an even index with its value at the
                  // next index, and the SQL position is index/2+1; for example, parms[8] and
                  // parms[9] bind position 5, the service number.
                  if ( (bool)parms[0] )
                  {
                     stmt.setNull( 1 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(1, (string)parms[1]);
                  }
                  if ( (bool)parms[2] )
                  {
                     stmt.setNull( 2 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(2, (string)parms[3]);
                  }
                  if ( (bool)parms[4] )
                  {
                     stmt.setNull( 3 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(3, (string)parms[5]);
                  }
                  if ( (bool)parms[6] )
                  {
                     stmt.setNull( 4 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(4, (string)parms[7]);
                  }
                  if ( (bool)parms[8] )
                  {
                     stmt.setNull( 5 , SqlDbType.Decimal );
                  }
                  else
                  {
                     // The long service number is bound to a Decimal(10,0) parameter.
                     stmt.SetParameter(5, (long)parms[9]);
                  }
                  if ( (bool)parms[10] )
                  {
                     stmt.setNull( 6 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(6, (string)parms[11]);
                  }
                  if ( (bool)parms[12] )
                  {
                     stmt.setNull( 7 , SqlDbType.NVarChar );
                  }
                  else
                  {
                     stmt.SetParameter(7, (string)parms[13]);
                  }
                  if ( (bool)parms[14] )
                  {
                     stmt.setNull( 8 , SqlDbType.DateTime );
                  }
                  else
                  {
                     stmt.SetParameterDatetime(8, (DateTime)parms[15]);
                  }
                  return;
         }
      }

      public string getDataStoreName( )
      {
         // This name ties the helper to the AFPrivado data store used by the procedure.
         return "AFPRIVADO";
      }

   }

   /// <summary>
   /// Placeholder helper for the Default store; with no cursors, pr_default only supplies the
   /// connection used for the clock and the commit.
   /// </summary>
   public class aprc_cws_guardar_auditoria__default : DataStoreHelperBase, IDataStoreHelper
   {
      private static CursorDef[] def;
      public ICursor[] getCursors()
      {
         cursorDefinitions();
         // An empty cursor array means pr_default runs no statements of its own.
         return new Cursor[] {};
      }

      private void cursorDefinitions()
      {
         if ( def == null )
         {
            def = new CursorDef[] {
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
      }

   }

}
