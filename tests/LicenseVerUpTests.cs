/*
 * Opens the licence upgrade dialog and presses its OK button with a too-short key and then with a
 * full-length key. Each press must raise a message, leave the dialog open and leave its result
 * unset.
 */
using System.Windows.Forms;
using ISSupport;
using Xunit;

namespace InkSaver.Tests
{
    public class LicenseVerUpTests : IsolatedTest
    {
        [Fact]
        public void ShortKeysGetTheLengthMessageAndFullKeysAreRefused()
        {
            using (var dialog = new FLicenseVerUp())
            {
                dialog.Show();
                Application.DoEvents();
                // The indexer searches only the form's direct child controls. If a lookup returns
                // null, the cast still succeeds and the test fails at the next member access.
                var key = (MaskedTextBox)dialog.Controls["textLicenseKeyV5"];
                var ok = (Button)dialog.Controls["btnOK"];
                Assert.True(key.Enabled);

                key.Text = "ABC";
                // The short key and the full key produce different strings from MessageShownBy, so
                // each assertion shows which check refused the key.
                Assert.Equal("InkSaver 6 Pro", MessageShownBy(dialog, ok.PerformClick));
                Assert.True(dialog.Visible);

                key.Text = "ABCD1234-XYZ789";
                Assert.Equal("InkSaver", MessageShownBy(dialog, ok.PerformClick));
                Assert.True(dialog.Visible);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
            }
        }
    }
}
