/*
 * Three WinForms windows from separately aliased assemblies are built and shown, and each one's
 * title is checked; one test also reads a resource string. Pump shows a form and drains queued
 * messages before any assertion. The last test closes one instance and checks that a new instance
 * reports the same bounds.
 */
extern alias dpme;
extern alias dpme2;
extern alias dtprog;

using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Forms are shown one at a time: WinForms under Mono keeps one UI thread per process.
    /// </summary>
    [Collection("UI")]
    public class StartTests
    {
        /// <summary>
        /// Shows the form and drains the message queue twenty times, so load and layout handlers
        /// run before callers read form properties.
        /// </summary>
        internal static void Pump(Form form)
        {
            form.Show();
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
            }
        }

        [Fact]
        public void DpmeStartsWithProductTitle()
        {
            using (var form = new dpme::DPME.FrmDPME())
            {
                Pump(form);
                Assert.Equal("dBeamerDPM Explorer", form.Text);
                form.Close();
            }
        }

        [Fact]
        public void Dpme2StartsWithProductTitleAndTexts()
        {
            // The resource manager is initialised before the frame is built, and the later
            // assertion reads a GUI string through it.
            dpme2::GALVEVO.CppWraper.ResourcesManagerInit();
            using (var form = new dpme2::DPME.MainFrame())
            {
                Pump(form);
                Assert.Equal("dBeamer!DPM Explorer", form.Text);
                Assert.NotEqual("", dpme2::GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_LAST_REFRESHED"));
                form.Close();
            }
        }

        [Fact]
        public void DtprogStartsWithProductTitle()
        {
            using (var form = new dtprog::DTPROG.MainFrame())
            {
                Pump(form);
                Assert.Equal("dBeamer Progress Meter", form.Text);
                form.Close();
            }
        }

        [Fact]
        public void SecondStartRestoresSavedBounds()
        {
            // These bounds are set on a first instance before it closes, and a fresh instance must
            // report them, so they have to outlive the first form.
            var bounds = new Rectangle(40, 50, 700, 520);
            using (var form = new dpme::DPME.FrmDPME())
            {
                Pump(form);
                form.Bounds = bounds;
                form.Close();
            }
            using (var form = new dpme::DPME.FrmDPME())
            {
                Pump(form);
                Assert.Equal(bounds.Size, form.Size);
                Assert.Equal(bounds.Location, form.Location);
                form.Close();
            }
        }
    }
}
