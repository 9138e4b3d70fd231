/*
 * Runs as a Windows service that starts each executable found directly inside the subfolders of a
 * fixed UBYS projects folder, hidden and with its own folder as working directory, and kills them
 * all when the service stops. Started processes go into a static list that the start and stop
 * paths share, and an Exited handler refreshes a process object when its program ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace LandaDor.ESignService
{
    class ESignWinService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Static, so it outlives the service instance; OnStop kills only what startProcesses added
        /// here.
        /// </summary>
        private static List<Process> PROCESSES = new List<Process>();


        public ESignWinService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            startProcesses();
        }

        protected override void OnStop()
        {
            foreach (Process process in PROCESSES)
            {
                try
                {
                    // Errors from Kill, such as on a process that has already exited, are
                    // swallowed so the remaining processes still get killed.
                    process.Kill();
                }
                catch (Exception) { }
            }
        }

        private void startProcesses()
        {
            var projectsUbysPath = Directory.GetDirectories("C:\\Program Files (x86)\\UBYS\\UBYSHost\\Projects");
            // An exe is skipped when its full path contains any comma-separated entry, e.g. entry
            // "Updater" skips ...\Projects\A\Updater.exe.
            var excludedExtensions = ConfigurationManager.AppSettings["ExcludedExtensions"].Split(new char[] { ',' });

            if (projectsUbysPath != null && projectsUbysPath.Length > 0)
            {
                foreach (var projectPath in projectsUbysPath)
                {
                    // Only the top level of each project folder is searched.
                    var exeFiles = Directory.GetFiles(projectPath, "*.exe");

                    if (exeFiles != null && exeFiles.Length > 0)
                    {
                        foreach (var file in exeFiles)
                        {
                            if (!excludedExtensions.Any(x => file.Contains(x)))
                            {
                                Process process = new System.Diagnostics.Process();

                                process.StartInfo.FileName = file;
                                process.StartInfo.CreateNoWindow = true;
                                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                // Relative paths used by the started program resolve against its
                                // own folder.
                                process.StartInfo.WorkingDirectory = new FileInfo(file).Directory.FullName;
                                process.Start();
                                
                                // Exited is raised only with EnableRaisingEvents set.
                                process.EnableRaisingEvents = true;
                                process.Exited += new EventHandler(process_Exited);

                                PROCESSES.Add(process);
                            }
                        }
                    }
                }
            }
        }

        private void process_Exited(object sender, EventArgs e)
        {
            var process = (Process)sender;
            process.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ESignWinService";
        }
    }
}
