using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DBPermissions.Tests
{
    public class LoadHandlerTests
    {
        [Fact]
        public void LoadHandlerReportsTheRefusedAclCallAndEndsTheProgram()
        {
            var form = new global::DBPermissions.DBPermissions();
            var messages = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    messages.Add(open.GetType().Name);
                    open.Close();
                }
            };
            timer.Start();
            // The load handler runs when the form is shown and calls Application.Exit, so Run returns.
            Application.Run(form);
            timer.Stop();
            // Mono refuses the ACL calls, so the handler shows its own message box for that error.
            Assert.Contains("MessageBoxForm", messages);
        }
    }
}
