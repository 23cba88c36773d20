// Stand-in for Portable.Licensing.Validation: the chain of licence checks. The expiry check is real; the signature
// check cannot be done by this stand-in and always fails, so no licence passes.
namespace Portable.Licensing.Validation
{
    public interface IValidationFailure
    {
        string Message { get; }
        string HowToResolve { get; }
    }

    public class LicenseExpiredFailure : IValidationFailure
    {
        public string Message => "The licence has expired.";
        public string HowToResolve => "Obtain a new licence.";
    }

    public class InvalidSignatureFailure : IValidationFailure
    {
        public string Message => "The licence signature cannot be verified.";
        public string HowToResolve => "This build has no licence verification; only the free features are available.";
    }

    /// <summary>Checks added one after another; When limits the check added last to licences that match.</summary>
    public class ValidationChain
    {
        private readonly License license;
        private readonly List<Func<License, IValidationFailure>> checks = new List<Func<License, IValidationFailure>>();

        internal ValidationChain(License license)
        {
            this.license = license;
        }

        public ValidationChain ExpirationDate()
        {
            checks.Add(lic => lic.Expiration < DateTime.Now ? new LicenseExpiredFailure() : null);
            return this;
        }

        public ValidationChain When(Func<License, bool> predicate)
        {
            Func<License, IValidationFailure> check = checks[checks.Count - 1];
            checks[checks.Count - 1] = lic => predicate(lic) ? check(lic) : null;
            return this;
        }

        public ValidationChain And()
        {
            return this;
        }

        public ValidationChain Signature(string publicKey)
        {
            checks.Add(lic => new InvalidSignatureFailure());
            return this;
        }

        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            return checks.Select(check => check(license)).Where(failure => failure != null).ToList();
        }
    }
}
