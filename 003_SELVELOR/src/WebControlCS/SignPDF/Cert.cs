/*
 * Loads a signing key and its certificate chain from a password-protected PKCS#12 file with
 * BouncyCastle, and declares the COM-visible interface of SignDoc. The Cert constructor either
 * fills both Akp and Chain from one store entry or throws; Close clears them again.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace WebControlCS.SignPDF
{
    /// <summary>
    /// A signing certificate read from a PKCS#12 (.pfx) file: the private key and the
    /// certificate chain that goes with it.
    /// </summary>
    public class Cert
    {
        public AsymmetricKeyParameter Akp { get; private set; }
        public X509Certificate[] Chain { get; private set; }

        public Cert(string path, string password)
        {
            // The whole store is read while the read-only stream is open, and the stream is
            // disposed right after.
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                store.Load(fs, password.ToCharArray());
            // The first alias that holds a private key wins; aliases that hold only certificates
            // are skipped, and any later keys are ignored.
            foreach (string alias in store.Aliases)
            {
                if (store.IsKeyEntry(alias) && store.GetKey(alias).Key.IsPrivate)
                {
                    Akp = store.GetKey(alias).Key;
                    X509CertificateEntry[] entries = store.GetCertificateChain(alias);
                    // The chain is copied into plain certificates in the order the store gives.
                    Chain = new X509Certificate[entries.Length];
                    for (int i = 0; i < entries.Length; i++)
                        Chain[i] = entries[i].Certificate;
                    return;
                }
            }
            // Reached only when no alias held a private key, so a Cert is never left half filled.
            throw new ArgumentException("The file holds no private key.", "path");
        }

        /// <summary>
        /// Drops the references; after this call Akp and Chain are null.
        /// </summary>
        public void Close()
        {
            Akp = null;
            Chain = null;
        }
    }

    /// <summary>
    /// What SignDoc offers to COM clients.
    /// </summary>
    [ComVisible(true)]
    public interface ISignDoc
    {
        SignDoc.StampLocation SetStampLocation { get; set; }
        bool SetParameter(string Webarg_SignBY, string Webarg_certificatepath, string Webarg_certificatepassword, string WebFolderPath, string Reason, string Location);
        bool SetParameter(string Webarg_SignBY, string Webarg_certificatepath, string Webarg_certificatepassword, string WebFolderPath, string Reason, string Location, SignDoc.StampLocation stLocation);
        bool Sign(string WeInputFileName, string WebPassword);
        bool Sign(string WebSourceFileName, string WebDestinationFileName, string WebPassword);
        bool ValidateSignature(string Webstr);
        bool SignXml(string WebinputFileName, string PAN);
        bool ProtectPdf(string WebinputFileName, string Webpassword);
        void Close();
        bool ExportCertificate(string WebFileName, string WebPassword);
    }
}
