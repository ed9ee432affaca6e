// Stand-in for LogicNP CryptoLicensing, not the real library: it validates nothing and always refuses.
using System;

namespace LogicNP.CryptoLicensing
{
    public enum LicenseStorageMode
    {
        None,
        IsolatedStorage
    }

    public enum LicenseStatus
    {
        Valid,
        NotValidated,
        InvalidSignature
    }

    public class CryptoLicense
    {
        public CryptoLicense(string validationKey)
        {
            ValidationKey = validationKey;
        }

        public string ValidationKey { get; set; }

        public string LicenseServiceURL { get; set; }

        public LicenseStorageMode StorageMode { get; set; }

        public string LicenseCode { get; set; }

        // no code is ever checked, so none is valid
        public LicenseStatus Status
        {
            get { return LicenseCode == null ? LicenseStatus.NotValidated : LicenseStatus.InvalidSignature; }
        }

        public DateTime DateExpires
        {
            get { return DateTime.MinValue; }
        }

        // nothing is stored, so nothing loads
        public bool Load()
        {
            return false;
        }

        public void Save()
        {
        }
    }
}
