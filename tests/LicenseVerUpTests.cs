using System.Windows.Forms;
using ISSupport;
using Xunit;

namespace InkSaver.Tests
{
    public class LicenseVerUpTests : IsolatedTest
    {
        /// <summary>
        /// Presses the button and gives back the caption of the message box it shows, closing it.
        /// </summary>
        private static string PressAndReadMessage(Form inDialog, Button inButton)
        {
            string caption = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form != inDialog)
                        {
                            caption = form.Text;
                            form.Close();
                            timer.Stop();
                            break;
                        }
                    }
                };
                timer.Start();
                inButton.PerformClick();
            }
            return caption;
        }

        [Fact]
        public void ShortKeysGetTheLengthMessageAndFullKeysAreRefused()
        {
            using (var dialog = new FLicenseVerUp())
            {
                dialog.Show();
                Application.DoEvents();
                var key = (MaskedTextBox)dialog.Controls["textLicenseKeyV5"];
                var ok = (Button)dialog.Controls["btnOK"];
                Assert.True(key.Enabled);

                key.Text = "ABC";
                Assert.Equal("InkSaver 6 Pro", PressAndReadMessage(dialog, ok));
                Assert.True(dialog.Visible);

                key.Text = "ABCD1234-XYZ789";
                Assert.Equal("InkSaver", PressAndReadMessage(dialog, ok));
                Assert.True(dialog.Visible);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
            }
        }
    }
}
