using System.Linq;
using Brabenia.TimeCard.EntityFramework;

namespace TcCore.ExchangeSync
{
    /// <summary>
    /// The licences of the Exchange calendar synchronisation.
    /// </summary>
    public static class ExchangeSyncLicence
    {
        /// <summary>
        /// Adds up the licence counts of the stored (signature-checked) licences of the Exchange
        /// calendar, keeps the total in the setting KeyExchangeSyncLic and returns it.
        /// </summary>
        public static int ImportAndGetTotalExchCalLicenses(TIMECARDEntities ctx)
        {
            int total = ctx.tblLICENSE
                .Where(l => l.NameType.Contains("Exch") && l.LicenseExpirationDate >= System.DateTime.Today)
                .Select(l => (int?)l.Count)
                .Sum() ?? 0;

            string key = ctx.viewSettingsKeyname.Select(k => k.KeyExchangeSyncLic).FirstOrDefault();
            if (key != null)
            {
                tblSETTINGS setting = ctx.tblSETTINGS.FirstOrDefault(s => s.Key == key);
                if (setting == null)
                {
                    setting = new tblSETTINGS { Key = key };
                    ctx.tblSETTINGS.Add(setting);
                }
                setting.IntValue = total;
                ctx.SaveChanges();
            }
            return total;
        }
    }
}
