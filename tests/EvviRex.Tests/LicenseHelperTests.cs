using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvviRex.LicenseHelper;
using Xunit;

namespace EvviRex.Tests
{
    public class LicenseHelperTests
    {
        /// <summary>
        /// Every feature except Free. Without a valid licence, the checks below expect none of
        /// these to be on.
        /// </summary>
        private static readonly ProductFeatures[] Paid = Enum.GetValues(typeof(ProductFeatures)).Cast<ProductFeatures>().Where(f => f != ProductFeatures.Free).ToArray();

        // Builds the validator afresh, as a program start does, and closes the message boxes it shows.
        private static LicenseValidator Start()
        {
            // Clears the private static singleton, so Instance builds a new validator that reads
            // the licence file again.
            typeof(LicenseValidator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            LicenseValidator validator = null;
            // Instance is taken on a second thread because building it shows modal message boxes,
            // and this thread has to stay free to close them.
            Thread thread = new Thread(() => validator = LicenseValidator.Instance);
            thread.Start();
            // Every 100 ms until the thread ends, close each open form through BeginInvoke, so
            // that Close runs on the form's own thread.
            while (!thread.Join(100))
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.BeginInvoke(new Action(form.Close));
            return validator;
        }

        [Fact]
        public void WithoutLicenceOnlyFreeFeaturesAndHandWrittenLicenceIsRefused()
        {
            // The validator reads UnitTest.lic from beside its own assembly.
            string licFile = Path.Combine(Path.GetDirectoryName(typeof(LicenseValidator).Assembly.Location), "UnitTest.lic");
            File.Delete(licFile);
            LicenseValidator validator = Start();
            Assert.True(validator.ContainsProductFeature(ProductFeatures.Free));
            Assert.All(Paid, f => Assert.False(validator.ContainsProductFeature(f)));
            Assert.True(validator.IsTrial());
            Assert.False(validator.HasValidationErrors());

            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "EvviRex.LicenseHelper", "UnitTest.lic"), licFile);
            try { validator = Start(); }
            finally { File.Delete(licFile); }
            Assert.Equal("Jane Doe", validator.GetCustomerName());
            Assert.False(validator.IsTrial());
            Assert.All(Paid, f => Assert.False(validator.ContainsProductFeature(f)));
            // The copied licence names a customer but is refused on its signature, so no paid
            // feature is turned on.
            Assert.Contains("signature", validator.GetValidationErrors());
        }
    }
}
