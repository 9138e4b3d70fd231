/*
 * Entry point that hands one ESignWinService instance to the Windows service control manager.
 */
using System.ServiceProcess;

namespace LandaDor.ESignService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new ESignWinService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
