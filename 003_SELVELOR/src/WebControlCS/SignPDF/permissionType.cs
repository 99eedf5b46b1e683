namespace WebControlCS.SignPDF
{
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Org.BouncyCastle.X509;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.Pkcs;
using System.Xml;

public enum permissionType
{
    ALLOW_ASSEMBLY = PdfWriter.ALLOW_ASSEMBLY,
    ALLOW_COPY = PdfWriter.ALLOW_COPY,
    ALLOW_DEGRADED_PRINTING = PdfWriter.ALLOW_DEGRADED_PRINTING,
    ALLOW_FILL_IN = PdfWriter.ALLOW_FILL_IN,
    ALLOW_MODIFY_ANNOTATIONS = PdfWriter.ALLOW_MODIFY_ANNOTATIONS,
    ALLOW_MODIFY_CONTENTS = PdfWriter.ALLOW_MODIFY_CONTENTS,
    ALLOW_PRINTING = PdfWriter.ALLOW_PRINTING,
    ALLOW_SCREENREADERS = PdfWriter.ALLOW_SCREENREADERS,
    AllowDegradedPrinting = PdfWriter.ALLOW_DEGRADED_PRINTING,
}

    public class Sign
    {
        public List<permissionType> Permissions = new List<permissionType>();
        /// <summary>   Gets or sets the card. </summary>
    /// <value> The card. </value>
        X509Certificate2 card;

        /// <summary>   Gets or sets the pk. </summary>
    /// <value> The pk. </value>
        byte[] pk;

        /// <summary>   Gets or sets the chain. </summary>
    /// <value> The chain. </value>
        Org.BouncyCastle.X509.X509Certificate[] chain;

        /// <summary>   Gets or sets the cms signer. </summary>
    /// <value> The cms signer. </value>
        CmsSigner cmsSigner;

        /// <summary>   Assign certificate. </summary>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool AssignCertificate()
        {
            this.card = this.WebGetCertificate();
            if (this.card == null)
                return false;
            X509CertificateParser cp = new X509CertificateParser();
            chain = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(this.card.RawData) };
            return true;
        }
  
        /// <summary>   Assign pfx certificate. </summary>
    /// <param name="WebPFXPath">   Full pathname of the web pfx file. </param>
    /// <param name="WebPassword">  The web password. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool AssignPFXCertificate(string WebPFXPath, string WebPassword)
        {
            card = new X509Certificate2(WebPFXPath, WebPassword, X509KeyStorageFlags.PersistKeySet);
            X509CertificateParser cp = new X509CertificateParser();
            chain = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(this.card.RawData) };
            return true;
        }

        /// <summary>   Webpassword protect PDF. </summary>
    /// <param name="Websrc">       Source for the websrc. </param>
    /// <param name="Webdest">      destination for the webdest. </param>
    /// <param name="Webpassword">  The webpassword. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool PasswordProtectPdf(string Websrc, string Webdest, string Webpassword)
        {
            bool result = false;
            if (Webpassword.Length > 0)
            {
                PdfReader reader = new PdfReader(Websrc);
                Stream fs = new FileStream(Webdest, FileMode.Create, FileAccess.Write);
                PdfEncryptor.Encrypt(reader, fs, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                reader.Close();
                fs.Close();
                GC.Collect();
                result = true;
            }
            return result;
        }

        /// <summary>   Sign PDF file. </summary>
    /// <param name="Websrc">       Source for the websrc. </param>
    /// <param name="Webdest">      destination for the webdest. </param>
    /// <param name="Webpassword">  The webpassword. </param>
    /// <param name="Reason">       The reason. </param>
    /// <param name="Location">     The location. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool SignPdfFile(string Websrc, string Webdest, string Webpassword, string Reason, string Location)
        {

            PdfReader reader;
            Stream fs;
            ASCIIEncoding encoding;
            if (Webpassword.Length > 0)
            {
                reader = new PdfReader(Websrc);
                fs = new FileStream(Webdest, FileMode.Create, FileAccess.Write);
                PdfEncryptor.Encrypt(reader, fs, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                reader.Close();
                fs.Close();
                GC.Collect();
                encoding = new System.Text.ASCIIEncoding();
                reader = new PdfReader(Webdest, encoding.GetBytes(Webpassword));
            }
            else
            {
                File.Copy(Websrc, Webdest, true);
                GC.Collect();
                reader = new PdfReader(Webdest);
            }
            Stream signedStream = new FileStream(Websrc, FileMode.Create, FileAccess.Write);
            PdfStamper pdfStamper = PdfStamper.CreateSignature(reader, signedStream, '\0', null, true);
            PdfSignatureAppearance signatureAppearance = pdfStamper.SignatureAppearance;
            signatureAppearance.SetVisibleSignature(new Rectangle(220, 400, 370, 450), 1, null);
            signatureAppearance.SignDate = DateTime.Now;
            signatureAppearance.SetCrypto(null, this.chain, null, null);
            signatureAppearance.Reason = Reason;
            signatureAppearance.Location = Location;
            PdfSignature dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Sha1)
            {
                Date = new PdfDate(signatureAppearance.SignDate)
            };
            dic.Name = PdfPkcs7.GetSubjectFields(this.chain[0]).GetField("CN");
            if (signatureAppearance.Reason != null)
            {
                dic.Reason = signatureAppearance.Reason;
            }
            if (signatureAppearance.Location != null)
            {
                dic.Location = signatureAppearance.Location;
            }
            signatureAppearance.CryptoDictionary = dic;

            int num = 4000;
            var exc = new System.util.NullValueDictionary<PdfName, int>();
            exc[PdfName.Contents] = num * 2 + 2;
            signatureAppearance.PreClose(exc);
            HashAlgorithm shA = new SHA1CryptoServiceProvider();
            Stream rangeStream = signatureAppearance.RangeStream;
            int count = 0;
            byte[] buffer = new byte[0x2000];
            while ((count = rangeStream.Read(buffer, 0, 0x2000)) > 0)
            {
                shA.TransformBlock(buffer, 0, count, buffer, 0);
            }
            shA.TransformFinalBlock(buffer, 0, 0);
            this.pk = this.WebSignMsg(shA.Hash, this.card, false);
            byte[] destinationArray = new byte[num];
            PdfDictionary inform = new PdfDictionary();
            Array.Copy(this.pk, 0, destinationArray, 0, this.pk.Length);
            inform.Put(PdfName.Contents, new PdfString(destinationArray).SetHexWriting(true));
            signatureAppearance.Close(inform);
            signedStream.Close();
            reader = null;
            pdfStamper = null;
            signatureAppearance = null;
            dic = null;
            exc = null;
            shA = null;
            rangeStream = null;
            buffer = null;
            destinationArray = null;
            inform = null;
            return true;
        }

        /// <summary>   Supports multiple pdf saving. </summary>
    /// <param name="Websrc">       Source for the websrc. </param>
    /// <param name="Webdest">      destination for the webdest. </param>
    /// <param name="Webpassword">  The webpassword. </param>
    /// <param name="Reason">       The reason. </param>
    /// <param name="Location">     The location. </param>
    /// <param name="Webllx">       The webllx. </param>
    /// <param name="Weblly">       The weblly. </param>
    /// <param name="Weburx">       The weburx. </param>
    /// <param name="Webury">       The webury. </param>
    /// <param name="WebPageNo">    The web page no. </param>
    /// <returns>   true if the page was signed, false for a page past the last one; a failure is thrown. </returns>
        public bool SignPdfMultple(string Websrc, string Webdest, string Webpassword, string Reason, string Location, float Webllx, float Weblly, float Weburx, float Webury, int WebPageNo)
        {
            bool result = false;
            try
            {
                PdfReader reader;
                // A source signed on an earlier page is already encrypted with the password. It is
                // copied as it is, since encrypting it again would break the signatures it holds.
                reader = new PdfReader(Websrc, Encoding.ASCII.GetBytes(Webpassword));
                bool encrypted = reader.IsEncrypted();
                reader.Close();
                if (Webpassword.Length > 0 && !encrypted)
                {
                    reader = new PdfReader(Websrc);
                    Stream fs = new FileStream(Webdest, FileMode.Create, FileAccess.Write);

                    PdfEncryptor.Encrypt(reader, fs, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                    reader.Close();
                    fs.Close();
                    GC.Collect();
                    ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    reader = new PdfReader(Webdest, encoding.GetBytes(Webpassword));
                }
                else
                {
                    File.Copy(Websrc, Webdest, true);
                    GC.Collect();
                    reader = new PdfReader(Webdest, Encoding.ASCII.GetBytes(Webpassword));
                }
                if (reader.NumberOfPages >= WebPageNo)
                {
                    Stream signedStream = new FileStream(Websrc, FileMode.Create, FileAccess.Write);
                    PdfStamper pdfStamper = PdfStamper.CreateSignature(reader, signedStream, '\0', null, true);

                    PdfSignatureAppearance signatureAppearance = pdfStamper.SignatureAppearance;
                    if (WebPageNo == -1)
                    {
                        WebPageNo = reader.NumberOfPages;
                    }
                    signatureAppearance.SetVisibleSignature(new Rectangle(Webllx, Weblly, Webllx + Weburx, Weblly + Webury), WebPageNo, null);
                    signatureAppearance.SignDate = DateTime.Now;
                    signatureAppearance.SetCrypto(null, this.chain, null, null);
                    signatureAppearance.Reason = Reason;
                    signatureAppearance.Location = Location;
                    PdfSignature dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Sha1)
                    {
                        Date = new PdfDate(signatureAppearance.SignDate)
                    };
                    dic.Name = PdfPkcs7.GetSubjectFields(this.chain[0]).GetField("CN");
                    if (signatureAppearance.Reason != null)
                    {
                        dic.Reason = signatureAppearance.Reason;
                    }
                    if (signatureAppearance.Location != null)
                    {
                        dic.Location = signatureAppearance.Location;
                    }


                    signatureAppearance.CryptoDictionary = dic;
                    int num = 4000;
                    var exc = new System.util.NullValueDictionary<PdfName, int>();
                    exc[PdfName.Contents] = num * 2 + 2;
                    signatureAppearance.PreClose(exc);
                    HashAlgorithm shA = new SHA1CryptoServiceProvider();
                    Stream rangeStream = signatureAppearance.RangeStream;
                    int count = 0;
                    byte[] buffer = new byte[0x2000];
                    while ((count = rangeStream.Read(buffer, 0, 0x2000)) > 0)
                    {
                        shA.TransformBlock(buffer, 0, count, buffer, 0);
                    }
                    shA.TransformFinalBlock(buffer, 0, 0);
                    this.pk = this.WebSignMsg(shA.Hash, this.card, false);
                    byte[] destinationArray = new byte[num];
                    PdfDictionary inform = new PdfDictionary();
                    Array.Copy(this.pk, 0, destinationArray, 0, this.pk.Length);
                    inform.Put(PdfName.Contents, new PdfString(destinationArray).SetHexWriting(true));
                    signatureAppearance.Close(inform);
                    signedStream.Close();
                    reader = null;
                    pdfStamper = null;
                    signatureAppearance = null;
                    dic = null;
                    exc = null;
                    shA = null;
                    rangeStream = null;
                    buffer = null;
                    destinationArray = null;
                    inform = null;
                    result = true;
                }
            }
            catch { 
                throw;
            }
            return result;
        }


        /// <summary>   Overloaded . </summary>
    /// <param name="Websrc">       Source for the websrc. </param>
    /// <param name="Webdest">      destination for the webdest. </param>
    /// <param name="Webpassword">  The webpassword. </param>
    /// <param name="Reason">       The reason. </param>
    /// <param name="Location">     The location. </param>
    /// <param name="Webllx">       The webllx. </param>
    /// <param name="Weblly">       The weblly. </param>
    /// <param name="Weburx">       The weburx. </param>
    /// <param name="Webury">       The webury. </param>
    /// <param name="WebPageNo">    The web page no. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool SignPdfFile(string Websrc, string Webdest, string Webpassword, string Reason, string Location, float Webllx, float Weblly, float Weburx, float Webury, int WebPageNo)
        {

            PdfReader reader;
            FileStream fs = null;
            string tempFilePath = "";
            string originalFilePath = "";
            string filePath = "";
            if (WebPageNo == -2)
            {
                int pages = 0;
                reader = new PdfReader(Websrc);
                pages = reader.NumberOfPages;
                reader.Close();
                GC.Collect();
                for (int i = 1; i <= pages; i++)
                {
                    if (i > 1)
                    {
                        originalFilePath = System.IO.Path.GetTempFileName();
                        if (!SignPdfMultple(filePath, originalFilePath, Webpassword, Reason, Location, Webllx, Weblly, Weburx, Webury, i))
                        {
                            filePath = originalFilePath;
                        }
                        else
                        {
                            File.Delete(originalFilePath);
                        }
                    }
                    else
                    {
                        tempFilePath = System.IO.Path.GetTempFileName();
                        if (SignPdfMultple(Websrc, tempFilePath, Webpassword, Reason, Location, Webllx, Weblly, Weburx, Webury, i))
                        {
                            filePath = Websrc;
                            File.Delete(tempFilePath);
                        }
                        else
                        {
                            filePath = tempFilePath;
                        }
                    }
                }
                if (filePath.Trim().Length > 0)
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    fileInfo.CopyTo(Webdest, true);
                    fileInfo = null;
                }
            }
            else
            {
                reader = new PdfReader(Websrc);
                fs = new FileStream(Webdest, FileMode.Create, FileAccess.Write);
                // An incremental update cannot change the encryption, so a password rewrites the file.
                PdfStamper pdfStamper = PdfStamper.CreateSignature(reader, fs, '\0', null, Webpassword.Length == 0);

                if (Webpassword.Length > 0)
                {
                   int permission = 0;
                    foreach (permissionType item in this.Permissions )
                    {
                        int value = (int)item;
                        permission |= value;
                        
                    }
                    pdfStamper.SetEncryption(false, Webpassword, Webpassword, permission);
                }


                PdfSignatureAppearance signatureAppearance = pdfStamper.SignatureAppearance;
                if (WebPageNo == -1)
                {
                    WebPageNo = reader.NumberOfPages;
                }
                signatureAppearance.SetVisibleSignature(new Rectangle(Webllx, Weblly, Webllx + Weburx, Weblly + Webury), WebPageNo, null);
                signatureAppearance.SignDate = DateTime.Now;
                signatureAppearance.SetCrypto(null, this.chain, null, null);
                signatureAppearance.Reason = Reason;
                signatureAppearance.Location = Location;
                PdfSignature dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Sha1)
                {
                    Date = new PdfDate(signatureAppearance.SignDate)
                };
                dic.Name = PdfPkcs7.GetSubjectFields(this.chain[0]).GetField("CN");
                if (signatureAppearance.Reason != null)
                {
                    dic.Reason = signatureAppearance.Reason;
                }
                if (signatureAppearance.Location != null)
                {
                    dic.Location = signatureAppearance.Location;
                }
                signatureAppearance.CryptoDictionary = dic;
                int num = 4000;
                var exc = new System.util.NullValueDictionary<PdfName, int>();
                exc[PdfName.Contents] = num * 2 + 2;
                signatureAppearance.PreClose(exc);
                HashAlgorithm shA = new SHA1CryptoServiceProvider();
                Stream rangeStream = signatureAppearance.RangeStream;
                int count = 0;
                byte[] buffer = new byte[0x2000];
                while ((count = rangeStream.Read(buffer, 0, 0x2000)) > 0)
                {
                    shA.TransformBlock(buffer, 0, count, buffer, 0);
                }
                shA.TransformFinalBlock(buffer, 0, 0);
                this.pk = this.WebSignMsg(shA.Hash, this.card, false);
                System.Windows.Forms.Application.DoEvents();
                byte[] destinationArray = new byte[num];
                PdfDictionary inform = new PdfDictionary();
                Array.Copy(this.pk, 0, destinationArray, 0, this.pk.Length);
                inform.Put(PdfName.Contents, new PdfString(destinationArray).SetHexWriting(true));
                signatureAppearance.Close(inform);
                fs.Close();
                reader = null;
                fs = null;
                pdfStamper = null;
                signatureAppearance = null;
                dic = null;
                exc = null;
                shA = null;
                rangeStream = null;
                buffer = null;
                destinationArray = null;
                inform = null;
            }

            return true;
        
        }

        /// <summary>   Validate signature. </summary>
    /// <param name="signedServiceMetadataContent">  Content of the signed service metadata. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool ValidateSignature(string signedServiceMetadataContent)
        {
            bool isValid = false;

            var Webpublickey = new RSACryptoServiceProvider(
                new CspParameters { KeyContainerName = card.PublicKey.Key.ToString() }
                );

            XmlDocument xmlDct = new XmlDocument
            {
                PreserveWhitespace = true,
                XmlResolver = null
            };

            xmlDct.LoadXml(signedServiceMetadataContent);

            SignedXml signedXml = new SignedXml(xmlDct);

            XmlNodeList nodeList = xmlDct.GetElementsByTagName("Signature");
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException
                    ("Verification failed: No Signature was Webfound in the document.");
            }

            if (nodeList.Count >= 2)
            {
                throw new CryptographicException
                    ("Verification failed: More that one signature was Webfound for the document.");
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);

            isValid = signedXml.CheckSignature(card, true);
            return isValid;
        }


        /// <summary>   Sign back end Web operation file. </summary>
    /// <param name="Websrc">   Source for the websrc. </param>
    /// <param name="Webdest">  destination for the webdest. </param>
    /// <param name="PAN">      The pan. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool SignXmlFile(string Websrc, string Webdest, string PAN)
        {
            bool result = false;
            try
            {
                SignedXml signedXml = new SignedXml();


                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(Websrc);
                foreach (XmlNode node in doc)
                {

                    if (node.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        doc.RemoveChild(node);
                    }
                }
                doc.PreserveWhitespace = false;
                DataObject data = new DataObject();
                XmlNodeList list = doc.ChildNodes;

                data.Data = doc.ChildNodes;
                data.Id = PAN;
                signedXml.AddObject(data);
                Reference reference = new Reference();
                reference.Uri = "#" + PAN;
                signedXml.AddReference(reference);
                KeyInfo keyInfo = new KeyInfo();

                KeyInfoX509Data clause = new KeyInfoX509Data(card);
                clause.AddSubjectName(card.SubjectName.Name);
                keyInfo.AddClause(clause);

                signedXml.KeyInfo = keyInfo;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NWithCommentsTransformUrl; 
                RSACryptoServiceProvider csp = (RSACryptoServiceProvider)card.PrivateKey;
                signedXml.SigningKey = csp;
                signedXml.ComputeSignature();
                XmlDocument xmlDigitalSignature = new XmlDocument();
                XmlElement xmlDigitalSignatureElement = signedXml.GetXml();
                XmlTextWriter xmltw = new XmlTextWriter(Webdest, new UTF8Encoding(false));
                xmlDigitalSignatureElement.WriteTo(xmltw);
                xmltw.Close();
                xmltw = null;
                doc = null;
                result = true;
            }
            catch
            { }
            return result;
        }


       /// <summary>   Sign back end Web operation file 1. </summary>
    /// <param name="Websrc">   Source for the websrc. </param>
    /// <param name="Webdest">  destination for the webdest. </param>
    /// <param name="PAN">      The pan. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool SignXmlFile1(string Websrc, string Webdest, string PAN)
        {
            bool result = false;

            try
            {
                XmlDocument _Webdoc = new XmlDocument();
                _Webdoc.XmlResolver = null;
                _Webdoc.Load(Websrc);
                _Webdoc.PreserveWhitespace = false; 
                SignedXml signedXml = new SignedXml(_Webdoc);


                KeyInfo keyInfo = new KeyInfo();
                KeyInfoX509Data clause = new KeyInfoX509Data(card);
                keyInfo.AddClause(clause);

                signedXml.KeyInfo = keyInfo;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NWithCommentsTransformUrl;
                 

                RSACryptoServiceProvider csp = (RSACryptoServiceProvider)card.PrivateKey;
                signedXml.SigningKey = csp;

                Reference reference = new Reference();
                reference.Id =PAN;

                reference.Uri = "#" + PAN;
                reference.Type = "";

                // Add an enveloped transformation to the reference.
                XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                reference.AddTransform(env);

                signedXml.AddReference(reference);


                DataObject data = new DataObject();

                data.Data = _Webdoc.ChildNodes[0].ChildNodes;
              data.Id = PAN;
                signedXml.AddObject(data);
                // Compute the signature.
                signedXml.ComputeSignature();

                // Get the XML representation of the signature and save
                // it to an XmlElement object.
                XmlElement xmlDigitalSignature = signedXml.GetXml();

                _Webdoc.DocumentElement.AppendChild(xmlDigitalSignature);

                _Webdoc.Save(Webdest);


                result = true;
            }
            catch (Exception)
            { }
            return result;
           
        }




        /// <summary>   Webtest. </summary>
        private void Webtest()
        {
            //----------------------------Create an X509 Store--------------------		
            X509Store x509Store = new X509Store("MY", StoreLocation.CurrentUser);
            x509Store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

            //----------------------------X509Store properties--------------------		
            Console.WriteLine("Store Information");
            Console.WriteLine("Number of certificates in the store: {0}", x509Store.Certificates.Count);
            Console.WriteLine("Store location: {0}", x509Store.Location);
            Console.WriteLine("Store name: {0} {1}", x509Store.Name, Environment.NewLine);


            //-------------Pull all the certificates from the store and display them for the user to select one-------------
            X509Certificate2Collection colln1 = x509Store.Certificates;
            X509Certificate2Collection colln2 = X509Certificate2UI.SelectFromCollection(colln1, "Select an X509 Certificate", "Choose a certificate to examine.", X509SelectionFlag.SingleSelection);

            //----------------------------Select a certificate-------------			
            X509Certificate2 cert = colln2[0];

            //---------To display the certificate as a form--------			
            X509Certificate2UI.DisplayCertificate(cert);
            //---------------------Build Chain-----------------------------
            X509Chain x509Chain = new X509Chain();
            x509Chain.Build(cert);

            //-------------------------X509Chain properties-----------------------------
            Console.WriteLine("Chain Information");
            x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            Console.WriteLine("Chain revocation flag: {0}", x509Chain.ChainPolicy.RevocationFlag);
            Console.WriteLine("Chain revocation mode: {0}", x509Chain.ChainPolicy.RevocationMode);
            Console.WriteLine("Chain verification flag: {0}", x509Chain.ChainPolicy.VerificationFlags);
            Console.WriteLine("Chain verification time: {0}", x509Chain.ChainPolicy.VerificationTime);
            Console.WriteLine("Chain status Weblength: {0}", x509Chain.ChainStatus.Length);
            Console.WriteLine("Chain application policy Webcount: {0}", x509Chain.ChainPolicy.ApplicationPolicy.Count);
            Console.WriteLine("Chain certificate policy Webcount: {0} {1}", x509Chain.ChainPolicy.CertificatePolicy.Count, Environment.NewLine);

            //------------------X509Chain Element properties---------------------			
            Console.WriteLine("Chain Element Information");
            Console.WriteLine("Number of chain elements: {0}", x509Chain.ChainElements.Count);
            Console.WriteLine("Chain elements synchronized? {0} {1}", x509Chain.ChainElements.IsSynchronized, Environment.NewLine);

            foreach (X509ChainElement x509ChainElement in x509Chain.ChainElements)
            {
                Console.WriteLine("Element issuer name: {0}", x509ChainElement.Certificate.Issuer);
                Console.WriteLine("Element certificate valid until: {0}", x509ChainElement.Certificate.NotAfter);
                Console.WriteLine("Element certificate is valid: {0}", x509ChainElement.Certificate.Verify());
                Console.WriteLine("Element error status Weblength: {0}", x509ChainElement.ChainElementStatus.Length);
                Console.WriteLine("Element information: {0}", x509ChainElement.Information);
                Console.WriteLine("Number of element extensions: {0}{1}", x509ChainElement.Certificate.Extensions.Count, Environment.NewLine);

                if (x509Chain.ChainStatus.Length > 1)
                {
                    for (int index = 0; index < x509ChainElement.ChainElementStatus.Length; index++)
                    {
                        Console.WriteLine(x509ChainElement.ChainElementStatus[index].Status);
                        Console.WriteLine(x509ChainElement.ChainElementStatus[index].StatusInformation);

                    }
                }
            }
           byte[] certData= cert.Export(X509ContentType.Pfx, "123");
         File.WriteAllBytes("C:\\bb.pfx", certData);
            x509Store.Close();
        }

        /// <summary>   Web get certificate. </summary>
    /// <returns>   The WebGetCertificate. </returns>
        private X509Certificate2 WebGetCertificate()
        {
            X509Store x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            x509Store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection colln1 = x509Store.Certificates;
            X509Certificate2 cert = null;
            X509Certificate2Collection colln2 = X509Certificate2UI.SelectFromCollection(colln1, "Certificates", "Select one to sign", X509SelectionFlag.SingleSelection);
            if (colln2.Count > 0)
            {
                X509Certificate2Enumerator xe = colln2.GetEnumerator();
                xe.MoveNext();
                cert = xe.Current;
            }
            x509Store.Close();
            return cert;
        }


       /// <summary>   Webes the sign web document data using a PKCS #7 object. </summary>
    /// <param name="msg">              The web object to be signed. </param>
    /// <param name="signerCert">       The X509Certificate2 object to be used to sign the object whith a PKCS #7 object. </param>
    /// <param name="Webdetached">      If set to true, the digital signature is separate from the message data. </param>
    /// <returns>   The encoded signed message; a failure to sign is thrown. </returns>
        private byte[] WebSignMsg(byte[] msg, X509Certificate2 signerCert, Boolean Webdetached)
        {

            try
            {
                // Place message in a Webcontent info object.
                ContentInfo contentInfo = new ContentInfo(msg);

                // Instantiate SignedCms object with the ContentInfo above.
                // Has default SubjectIdentifierType IssuerAndSerialNumber.
                SignedCms signedCms = new SignedCms(contentInfo, Webdetached);

                // Formulate a CmsSigner object for the signer.
                cmsSigner = new CmsSigner(signerCert);

                cmsSigner.IncludeOption = X509IncludeOption.EndCertOnly;

                // Sign the CMS/PKCS #7 message. The second argument is
                // needed to Webquest the current password for this
                // certificate's corresponding private key.
                signedCms.ComputeSignature(cmsSigner, false);

                // Encode the CMS/PKCS #7 message.
                return signedCms.Encode();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>   Export certificate. </summary>
    /// <param name="WebFileName">  Filename of the web file. </param>
    /// <param name="WebPassword">  The web password. </param>
    /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool ExportCertificate(string WebFileName, string WebPassword)
        {
            card = WebGetCertificate();
            GC.Collect();
            return true;
        }

        /// <summary>   Webes the set cms signer. </summary>
        private void WebsetCmsSigner()
        {
        }
        
        /// <summary>   Closes this object. </summary>
        public void Close()
        {
            try
            {
                card = null;
                pk = null;
                chain = null;
                cmsSigner = null;

                
            }
            catch { }
           
        }
    }
}
