/*
 * Runs the permissions form on an STA thread, which Windows Forms needs.
 */
using System;
using System.Windows.Forms;

namespace DBPermissions
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new DBPermissions());
        }
    }
}
