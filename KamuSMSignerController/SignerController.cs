using System;
using System.Net.Http;
using System.Web.Http;
using KamuSM;
using System.IO;
using System.Net.Http.Headers;
using System.Collections.Concurrent;

namespace KamuSMSignerController
{
    /// <summary>
    /// Web API controller whose GET actions sign documents through DocumentSigner and initialise
    /// its certificate.
    /// </summary>
    public class SignerController : ApiController
    {
        static readonly ConcurrentBag<StreamWriter> _Writers = new ConcurrentBag<StreamWriter>();
        static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }


        [HttpGet]
        public SignedDocument[] SignDocuments(string baseadress,string documents,string pin,bool xlong)
        {
            // The documents parameter is a comma-separated list, e.g. "a.pdf,b.pdf" yields two
            // entries passed together with baseadress and pin.
            string[] docs = documents.Split(',');
            SignedDocument[] signedDocs;
            try
            {
                signedDocs =DocumentSigner.SignDocuments(baseadress, docs, pin);
            }
            catch(Exception ex)
            {
                // Uses the inner exception's message when there is one, otherwise the exception's
                // own, and rethrows it as ArgumentException.
                throw new ArgumentException((ex.InnerException ?? ex).Message);
            }

            if (xlong)
            {
               
                // Results are matched to docs by index, so signedDocs must have no more entries
                // than docs; "a.pdf" becomes "a.pdf.p7s".
                for (int i = 0; i < signedDocs.Length; i++)
                {
                    signedDocs[i].SignedFileName = docs[i] + ".p7s";
                }

                try
                {
                    using (var client = new HttpClient())
                    {
                        string UrlBase = new Uri(baseadress).GetLeftPart(UriPartial.Authority);
                        client.BaseAddress = new Uri(UrlBase);
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/json"));
                        // Blocks on .Result until the conversion service answers.
                        HttpResponseMessage response = client.PostAsJsonAsync("ERMS/Sign/esign/ConvertToXLong", signedDocs).Result;
                        if (!response.IsSuccessStatusCode)
                        {
                            LOGGER.Debug(response.Content.ReadAsStringAsync().Result);
                            // The response body is only logged; the caller sees the reason phrase,
                            // rewrapped by the catch below as a plain Exception.
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LOGGER.Debug("SignDocument exception"+ex.Message);
                    throw new Exception(ex.Message);
                }
            }


            // File names are changed only when xlong is set.
            return signedDocs;
        }

        [HttpGet]
        public bool InitializeCert()
        {
            try
            {
                // Returns true only when initialisation completes; any exception reaches the
                // caller.
                DocumentSigner.InitializeCert();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
