/*
 * Runs as a Windows service that calls EstadoUsuario.estado at start and then on a timer, writing
 * the outcome to the Windows event log. The constructor builds the event log component, registers
 * its source under a custom log if needed, and hooks the timer. OnStart logs, sets the interval
 * from settings, runs one check at once and then enables the timer, whose Elapsed handler repeats
 * the same check. Exceptions from a check become error entries instead of stopping the service.
 * OnStop halts the timer and logs.
 */
using System;
using System.Timers;


namespace WSVerificarEstadoUsuario
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceProcess;


    public class EstadoUService : System.ServiceProcess.ServiceBase
    {
        private System.Diagnostics.EventLog eventLog1;
        protected Timer timer = new Timer();

        private String sSource = "Servicio Bloqueo Usuario";
        private String sLog = "Gestion de Usuarios";

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Constructor
        public EstadoUService()
        {
            // Must run first: it creates eventLog1, which the Source and Log assignments below
            // dereference.
            InitializeComponent();
            //evaluar la ejecución del servicio 

            timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);

            // Creating an event source needs administrative rights, so this registers sSource
            // under sLog once and later starts skip the call.
            if (!EventLog.SourceExists(sSource))
            {
                //si no existe la sorce, la crea
                EventLog.CreateEventSource(sSource,sLog);
            }
            eventLog1.Source = sSource;
            eventLog1.Log = sLog;

        }
        #endregion

        #region Eventos Servicio:inicio, fin
        protected override void OnStart(string[] args)
        {
            this.eventLog1.WriteEntry("Servicio Iniciado");
            // The setting is taken as hours: a value of 2 gives 2 * 1000 * 3600 = 7,200,000 ms; a
            // non-numeric value throws here, outside the try, and the start fails.
            timer.Interval = System.Convert.ToDouble(Properties.Settings.Default.intervalo_timer) * 1000 * 3600;
            EstadoUsuario estado = new EstadoUsuario();
            try
            {
                estado.estado();
            }
            catch (Exception e)
            {
                this.eventLog1.WriteEntry("Error en " + e.Source + ": " + e.ToString(), EventLogEntryType.Error);
            }
            // Enabled only after the first check, so the next run comes one full interval later.
            timer.Enabled=true;

        }
        #endregion

        #region "Evento que lanza el servicio"

        /// <summary>
        /// Método de ejecución del Timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void timer_Elapsed(object sender, ElapsedEventArgs args)
        {
            EstadoUsuario estado = new EstadoUsuario();
            try
            {
                estado.estado();
            }
            catch (Exception e)
            {
                this.eventLog1.WriteEntry("Error en " + e.Source + ": " + e.ToString(), EventLogEntryType.Error);
            }

        }


        #endregion

        #region "OnStop"
        protected override void OnStop()
        {
            timer.Stop();
            this.eventLog1.WriteEntry("Servicio Detenido");

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region "Do nothing"
        private void eventLog1_EntryWritten(object sender, EntryWrittenEventArgs e)
        {

        }
        #endregion 
        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            // 
            // eventLog1
            // 
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            this.eventLog1.EntryWritten += new System.Diagnostics.EntryWrittenEventHandler(this.eventLog1_EntryWritten);
            // 
            // EstadoUService
            // 
            this.ServiceName = "VerificarEstadoUsuario";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();

        }



    }
}
