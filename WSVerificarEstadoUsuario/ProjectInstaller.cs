/*
 * Tells the installer utility how to register the service: RunInstaller marks ProjectInstaller for
 * discovery, and InitializeComponent, called from the constructor, adds a process installer that
 * runs under LocalSystem and a service installer set to start automatically.
 */
namespace WSVerificarEstadoUsuario
{
    using System.Configuration.Install;
    using System.ServiceProcess;
    using System.ComponentModel;

    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "Servicio para modificar automaticamente el estado de bloqueo de un usuario de SIE" +
                "WEB";
            this.serviceInstaller1.ServiceName = "VerificarEstadoUsuario";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        public ProjectInstaller()
        {
            // InitializeComponent sets ServiceName to the same value EstadoUService assigns
            // itself; the two must stay equal for the installed entry to match the running
            // service.
            InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }
    }
}
