// Stand-in for the host program that loads the plugins: does the host's part for one command.
// Usage: PluginHost.exe <plugin dll> <main folder> <command> [Name=Value ...]
// command: N (DoTask), "info N" (GetInfo), "settings" (ShowSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CPluginProxy;

namespace PluginHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length < 3)
            {
                Console.Error.WriteLine("Usage: PluginHost.exe <plugin dll> <main folder> <N | info N | settings> [Name=Value ...]");
                return 2;
            }
            string pluginFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            // The plugin's own dependencies are looked up beside it, whatever version is asked for.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(pluginFolder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var assembly = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            var type = assembly.GetTypes().First(t => typeof(IMirevelPlugin).IsAssignableFrom(t) && !t.IsAbstract);
            var plugin = (IMirevelPlugin)Activator.CreateInstance(type);
            plugin.SetMainPath(args[1]);
            plugin.InitializePlugin();
            plugin.Start();
            Console.WriteLine(plugin.Name);
            for (int i = 0; i < plugin.SubPluginList.Count; i++)
                Console.WriteLine(i + ": " + plugin.SubPluginList[i].Text);

            int next = 3;
            string command = args[2];
            if (command == "info" && args.Length > 3)
                command += " " + args[next++];
            var parametres = new List<PluginParametr>();
            for (; next < args.Length; next++)
            {
                int eq = args[next].IndexOf('=');
                if (eq > 0)
                    parametres.Add(new PluginParametr { Name = args[next].Substring(0, eq), Value = args[next].Substring(eq + 1) });
            }
            plugin.SetParams(parametres);

            if (command == "settings")
                Console.WriteLine(plugin.ShowSettings());
            else if (command.StartsWith("info "))
                Console.WriteLine(plugin.GetInfo(int.Parse(command.Substring(5))));
            else
                Console.WriteLine(plugin.DoTask(int.Parse(command)));

            if (Application.OpenForms.Count > 0)
            {
                var context = new ApplicationContext();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) => { if (Application.OpenForms.Count == 0) context.ExitThread(); };
                timer.Start();
                Application.Run(context);
            }
            plugin.Stop();
            plugin.ReleasePlugin();
            return 0;
        }
    }
}
