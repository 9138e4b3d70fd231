// Stand-in for the certification authority's KamuSM e-signature library and the user's smart card,
// neither of which can be had here. The card is the PKCS#12 file card.p12 in the working directory,
// its password the PIN; each document is signed for real as detached CMS (the .p7s form).
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace KamuSM
{
    public class SignedDocument
    {
        public string SignedFileName { get; set; }
        public byte[] SignedData { get; set; }
    }

    public static class DocumentSigner
    {
        private const string Card = "card.p12";

        public static void InitializeCert()
        {
            if (!File.Exists(Card))
                throw new InvalidOperationException("No e-signature card is inserted.");
        }

        public static SignedDocument[] SignDocuments(string baseAddress, string[] documents, string pin)
        {
            InitializeCert();
            X509Certificate2 certificate;
            try
            {
                certificate = new X509Certificate2(Card, pin);
            }
            catch (CryptographicException)
            {
                throw new UnauthorizedAccessException("Wrong PIN for the e-signature card.");
            }

            var signedDocuments = new SignedDocument[documents.Length];
            using (var client = new WebClient())
            {
                for (int i = 0; i < documents.Length; i++)
                {
                    var cms = new SignedCms(new ContentInfo(client.DownloadData(baseAddress + documents[i])), true);
                    cms.ComputeSignature(new CmsSigner(certificate));
                    signedDocuments[i] = new SignedDocument { SignedFileName = documents[i] + ".p7s", SignedData = cms.Encode() };
                }
            }
            return signedDocuments;
        }
    }
}
