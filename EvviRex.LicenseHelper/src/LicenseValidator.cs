/*
 * Loads a signed license file for the running product, checks it, and turns it into a yes/no table
 * per feature that callers query through one lazily created instance. The constructor picks a
 * product key from the application name, loads the matching .lic file and collects validation
 * failures. The Instance getter then fills the feature table, which also checks the machine ID and
 * may show message boxes. The table is built only in that getter, so ContainsProductFeature keeps
 * answering for the license as it was at first access. With no readable license, only Free is
 * granted and the text getters return empty values.
 */
namespace EvviRex.LicenseHelper
{
    using EvviRex.LicenseHelper;
    using Portable.Licensing;
    using Portable.Licensing.Validation;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    public class LicenseValidator
    {
        private static LicenseValidator instance;
        private Portable.Licensing.License license;
        /// <summary>
        /// Null until a license file has been validated; HasValidationErrors treats null as no
        /// failures.
        /// </summary>
        private List<IValidationFailure> validationFailures;
        private Dictionary<ProductFeatures, bool> featuresValid;

        /// <summary>
        /// Keyed by the names GetLicenseFileName returns, so each of its three answers finds a
        /// signature key.
        /// </summary>
        private readonly Dictionary<string, string> publicKeyDict;

        public static LicenseValidator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LicenseValidator();
                    // Must run after the constructor because it reads the license and failures set
                    // there; until then featuresValid is empty and ContainsProductFeature would
                    // throw.
                    instance.FillFeatureValidDict();
                }
                return instance;
            }
        }

        private LicenseValidator()
        {
            publicKeyDict = new Dictionary<string, string>();
            publicKeyDict.Add("scenProc", "MIIBKjCB4wYHKoZIzj0CATCB1wIBATAsBgcqhkjOPQEBAiEA/////wAAAAEAAAAAAAAAAAAAAAD///////////////8wWwQg/////wAAAAEAAAAAAAAAAAAAAAD///////////////wEIFrGNdiqOpPns+u9VXaYhrxlHQawzFOw9jvOPD4n0mBLAxUAxJ02CIbnBJNqZnjhE50mt4GffpAEIQNrF9Hy4SxCR/i85uVjpEDydwN9gS3rM6D0oTlF2JjClgIhAP////8AAAAA//////////+85vqtpxeehPO5ysL8YyVRAgEBA0IABNJrpNBd2QpQ1Fmlm5yD/CoAhXO8QHUEAmI8Uc7jY8yMudVnRTd7BO/fBUyo/fXVXdOYYEvAU3Y4+HMcXeEX0x4=");
            publicKeyDict.Add("ModelConverterX", "MIIBKjCB4wYHKoZIzj0CATCB1wIBATAsBgcqhkjOPQEBAiEA/////wAAAAEAAAAAAAAAAAAAAAD///////////////8wWwQg/////wAAAAEAAAAAAAAAAAAAAAD///////////////wEIFrGNdiqOpPns+u9VXaYhrxlHQawzFOw9jvOPD4n0mBLAxUAxJ02CIbnBJNqZnjhE50mt4GffpAEIQNrF9Hy4SxCR/i85uVjpEDydwN9gS3rM6D0oTlF2JjClgIhAP////8AAAAA//////////+85vqtpxeehPO5ysL8YyVRAgEBA0IABOtxQa6GbTOmeH4MvZzWh47LaacrwHLWPmTpYHQP6G8gGUPXhmxcMTbw800btpglivv50KC30FGHC1sUNleZQ4Q=");
            publicKeyDict.Add("UnitTest", "MIIBKjCB4wYHKoZIzj0CATCB1wIBATAsBgcqhkjOPQEBAiEA/////wAAAAEAAAAAAAAAAAAAAAD///////////////8wWwQg/////wAAAAEAAAAAAAAAAAAAAAD///////////////wEIFrGNdiqOpPns+u9VXaYhrxlHQawzFOw9jvOPD4n0mBLAxUAxJ02CIbnBJNqZnjhE50mt4GffpAEIQNrF9Hy4SxCR/i85uVjpEDydwN9gS3rM6D0oTlF2JjClgIhAP////8AAAAA//////////+85vqtpxeehPO5ysL8YyVRAgEBA0IABB3yo3pnOM47G+rMZAFaQj1Rg34L2h9EpthVuV5gLaYd+uNDp4JBnFVkWTIZphOpPV6nPV3fUs2RkT01efj9NDI=");

            featuresValid = new Dictionary<ProductFeatures, bool>();
            license = null;
            try
            {
                // The same name serves as the .lic base name; for example, scenProcWorker loads
                // scenProc.lic from the directory of the assembly that Assembly.GetCallingAssembly
                // reports.
                string licFile = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), $"{GetLicenseFileName()}.lic");
                LoadNewLicense(licFile);
            }
            catch
            {
                // A failure while reading, parsing or validating leaves no license, which later
                // grants only Free.
                license = null;
            }
        }
        public string GetLicenseFileName()
        {
            // Three scenProc process names share one license file and key, and any other product
            // name falls back to UnitTest.
            if (Application.ProductName == "ModelConverterX") return "ModelConverterX";
            else if (Application.ProductName == "scenProc" || Application.ProductName == "scenProcBatchRunner" || Application.ProductName == "scenProcWorker") return "scenProc";
            else return "UnitTest";
        }

        /// <summary>
        /// Loads a new license and validates that it is valid
        /// </summary>
        public void LoadNewLicense(string filename)
        {
            // A missing file changes nothing, so a license loaded earlier and its failures stay in
            // place.
            if (File.Exists(filename))
            {
                using (FileStream fileStream = new FileStream(filename, FileMode.Open))
                {
                    license = Portable.Licensing.License.Load(fileStream);
                    fileStream.Close();

                    // Expiration is checked only for Trial licenses. The signature is always
                    // checked against this product's key, so a license signed for another product
                    // fails here.
                    IEnumerable<IValidationFailure> failures = license.Validate().ExpirationDate().When(lic => lic.Type == LicenseType.Trial).And().Signature(publicKeyDict[GetLicenseFileName()]).AssertValidLicense();
                    validationFailures = failures.ToList();
                }
            }
        }

        private void FillFeatureValidDict()
        {
            featuresValid = new Dictionary<ProductFeatures, bool>();
            featuresValid.Add(ProductFeatures.Free, true);

            // Computed once: a missing license or a failed check denies every paid feature below.
            bool noValidationErrors = (license != null && CheckNoValidationErrors());

            foreach (ProductFeatures feat in Enum.GetValues(typeof(ProductFeatures)))
            {
                // Free is already set, and GetName has no name for it.
                if (feat == ProductFeatures.Free) continue;
                if (noValidationErrors)
                {
                    // Only the exact string True enables a feature; a value such as true or yes
                    // yields false.
                    featuresValid.Add(feat, license.ProductFeatures.Get(ProductFeatureNames.GetName(feat)) == "True");
                }
                else featuresValid.Add(feat, false);
            }
        }

        public bool HasValidationErrors()
        {
            // No list, meaning no license was validated, counts as no errors, which is why
            // FillFeatureValidDict also tests the license for null.
            return (validationFailures != null && validationFailures.Count > 0);
        }

        public string GetValidationErrors()
        {
            StringWriter strOut = new StringWriter();
            if (validationFailures != null)
            {
                foreach (var failure in validationFailures)
                {
                    // One line per failure: type name, message and resolution hint.
                    strOut.WriteLine(failure.GetType().Name + ": " + failure.Message + " - " + failure.HowToResolve);
                }
            }
            return strOut.ToString();
        }

        public string GetCustomerName()
        {
            if (license != null) return license.Customer.Name;
            else return string.Empty;
        }
        public string GetCustomerEmail()
        {
            if (license != null) return license.Customer.Email;
            else return string.Empty;
        }
        public string GetLicenseType()
        {
            if (license != null) return license.Type.ToString();
            else return string.Empty;
        }
        public string GetAllowedIDs()
        {
            // An absent attribute reads as empty, so CheckNoValidationErrors refuses the machine.
            if (license != null && license.AdditionalAttributes != null) return license.AdditionalAttributes.Get("AllowedIDs") ?? string.Empty;
            else return string.Empty;
        }

        public bool IsTrial()
        {
            // Having no license is reported as a trial.
            return (license == null || license.Type == LicenseType.Trial);
        }

        public DateTime GetExpiration()
        {
            // Without a license the current time is returned, so the trial text shows today.
            if (license != null) return license.Expiration;
            else return DateTime.Now;
        }

        /// <summary>
        /// Checks for validation errors, if any are found a message box is displayed to notify the user
        /// </summary>
        private bool CheckNoValidationErrors()
        {
            // Both checks run even if the first fails, so the user can see two message boxes.
            bool validationErrors = false;
            bool noValidationErrors = !HasValidationErrors();
            if (!noValidationErrors)
            {
                string validationErrorText = GetValidationErrors();
                if (validationErrorText.Length > 0) MessageBox.Show(validationErrorText, "License validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // This is a substring test, so the ID may appear anywhere in the AllowedIDs text, for
            // example as one entry of a separated list.
            if (!GetAllowedIDs().Contains(SystemID.SID))
            {
                validationErrors = true;
                MessageBox.Show("The license SystemID is not valid for this computer.", "License validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // True only when the library found no failures and the machine ID is allowed.
            return noValidationErrors && !validationErrors;
        }


        /// <summary>
        /// Checks wether the license contains a certain product feature
        /// </summary>
        public bool ContainsProductFeature(ProductFeatures feat)
        {
            // Keys are the single enum values; a combined value such as Pro | BGL (6) is not a key
            // and throws KeyNotFoundException.
            return featuresValid[feat];
        }

        public string GetLicensedToInformation()
        {
            // With no license, the name is empty, IsTrial is true and the expiration is now, so
            // the text reads licensed to, then TRIAL until today's short date, in brackets.
            return $"[licensed to {LicenseValidator.Instance.GetCustomerName()}{(LicenseValidator.Instance.IsTrial() ? $" TRIAL until {LicenseValidator.Instance.GetExpiration().ToShortDateString()}" : "")}]";
        }

    }
}
