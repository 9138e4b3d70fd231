/*
 * Gives Web API its list of assemblies to scan for controllers. The list is every assembly already
 * loaded in the current app domain, plus one controller library loaded from a fixed install path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Net.Http;
using System.Net.Http.Headers; 
using System.Web.Http.SelfHost;

namespace KamuSMHost
{
    public class CustomAssemblyResolver : IAssembliesResolver 
    { 
        public ICollection<Assembly> GetAssemblies() 
        { 
            List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();

            // LoadFrom throws if this file is missing, so controller discovery fails.
            Assembly assembly = Assembly.LoadFrom(@"C:\Program Files (x86)\UBYS\UBYSHost\Projects\KamuSM\KamuSMSignerController.dll");                       
            assemblies.Add(assembly);
 
            return assemblies; 
        }  
    }
}
