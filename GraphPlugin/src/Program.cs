using System;
using System.Windows.Forms;

namespace GraphPlugin
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Client());
        }
    }
}
