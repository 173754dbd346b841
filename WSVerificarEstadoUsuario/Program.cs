using System.ServiceProcess;
using WSVerificarEstadoUsuario;

namespace WSVerificarEstadoUsuario
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new EstadoUService() 
			};
            // Run blocks until the service control manager stops every service in the array, so
            // the process must be started as a Windows service.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
