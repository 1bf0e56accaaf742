// Stand-in for the plugin API of the host program that loads the plugins; only the members the
// plugins implement or call.
using System;
using System.Collections.Generic;

namespace CPluginProxy
{
    public enum PluginState { Stopped, Starting }

    [Flags]
    public enum PluginFlags { None = 0, NeedObject = 1, HasInfo = 2 }

    public delegate void CallBackDelegate(object sender, EventArgs e);
    public delegate void ExtendQueryDelegate(object sender, EventArgs e);

    public class SubPlugin
    {
        public SubPlugin(string text, int id, string info)
        {
            Text = text;
            Info = info;
        }

        public string Text { get; private set; }
        public string Info { get; private set; }
    }

    public class PluginParametr
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public interface IMirevelPlugin
    {
        string Name { get; }
        string UnicName { get; }
        string Comment { get; }
        PluginState State { get; }
        PluginFlags Flags { get; }
        int PluginClass { get; }
        List<SubPlugin> SubPluginList { get; }
        event CallBackDelegate CallBack;
        event ExtendQueryDelegate ExtendQuery;
        bool Start();
        bool Stop();
        void SetMainPath(string path);
        void InitializePlugin();
        void ReleasePlugin();
        string GetInfo(int idTask);
        int DoTask(int idTask);
        int ShowSettings();
        void SetParams(List<PluginParametr> parametres);
    }

    /// <summary>The same contract under the name the report plugin uses.</summary>
    public interface IStelsPlugin : IMirevelPlugin
    {
    }

    public static class StelsResourses
    {
        public static class MainFolders
        {
            /// <summary>Reports folder under the main path.</summary>
            public const string StelsReport = "Reports";
        }
    }
}
