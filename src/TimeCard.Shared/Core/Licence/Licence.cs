using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.Core.Licence
{
    /// <summary>
    /// The licences of the database: the certificate their signatures are checked with, and the
    /// tokens the licence server knows them by.
    /// </summary>
    public static class Licence
    {
        /// <summary>
        /// The licence server's public certificate: the first certificate resource (".cer" or
        /// ".crt") built into this assembly. The repository holds none, so it is null and every
        /// licence and token signature fails its check (TcLicenceSignature).
        /// </summary>
        public static readonly X509Certificate2 cert = LoadCertificate(typeof(Licence).Assembly);

        /// <summary>
        /// The tokens of the stored licences: with all, every token; otherwise only those of
        /// licences that have not expired.
        /// </summary>
        public static List<tblLICENSETOKEN> GetTokens(TIMECARDEntities ctx, bool all)
        {
            var tokens = ctx.tblLICENSETOKEN.Where(t => t.tblLICENSE != null);
            if (!all)
            {
                DateTime today = DateTime.Today;
                tokens = tokens.Where(t => t.tblLICENSE.LicenseExpirationDate >= today);
            }
            return tokens.ToList();
        }

        private static X509Certificate2 LoadCertificate(Assembly assembly)
        {
            string name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(".cer", StringComparison.OrdinalIgnoreCase) || n.EndsWith(".crt", StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;

            using (Stream stream = assembly.GetManifestResourceStream(name))
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return new X509Certificate2(buffer.ToArray());
            }
        }
    }
}
