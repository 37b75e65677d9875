/*
 * Holds a person's master data and finds the insurer that applies to them. getHealthInsurance
 * matches the current HealthInsuranceBN. GetHealthInsuranceByDate first consults the insurance
 * history for the given date. It then falls back to the current BN and after that to the newest
 * history entry whose BN is not "0", and finally swaps an expired insurer for its successor.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    using System.Linq;
    
    public class tblPERSON
    {
        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string NamePrefix { get; set; }
        public string NameAffix { get; set; }
        public string NameTitel { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string Birthname { get; set; }
        public string Birthplace { get; set; }
        public Nullable<System.DateTime> Birthday { get; set; }
        public System.DateTime DateOfEntry { get; set; }
        public Nullable<System.DateTime> DateOfTermination { get; set; }
        public string HealthInsuranceBN { get; set; }
        public long PersonalNoTimeCard { get; set; }
        public string Gender { get; set; }
        public string Nationality { get; set; }
        public System.DateTime LastSyncEAP { get; set; }
        public string CompanyNumber { get; set; }
        public string PersonalNoAlpha { get; set; }
        private string HealthInsuranceName { get; set; }


        #region Methoden

        public tblHEALTH_INSURANCE getHealthInsurance(eAU_Entity.EntityFramework.eAU_TIMECARDEntities ctx)
        {
            // Returns the first insurer whose BN equals HealthInsuranceBN, or null; with no
            // orderby, which row wins among duplicate BNs is up to the database.
            return (from h in ctx.tblHEALTH_INSURANCE where h.BN == this.HealthInsuranceBN select h).FirstOrDefault();
        }

        public tblHEALTH_INSURANCE GetHealthInsuranceByDate(eAU_Entity.EntityFramework.eAU_TIMECARDEntities ctx, DateTime date)
        {
            tblHEALTH_INSURANCE healthInsurance = null;

            // Takes the history row with the earliest DateTo strictly after date: with rows ending
            // on day 10 and day 20 and date on day 15, the day-20 row wins, and a row ending
            // exactly on date is skipped.
            tblPERSON_HISTORY_HEALTHINSURANCE personHealthInsurance = (from h in ctx.tblPERSON_HISTORY_HEALTHINSURANCE orderby h.DateTo where h.PersonalNoAlpha == PersonalNoAlpha && h.DateTo > date select h).FirstOrDefault();

            if (personHealthInsurance != null)
            {
                healthInsurance = (from h in ctx.tblHEALTH_INSURANCE where h.BN == personHealthInsurance.HealthInsuranceBN select h).FirstOrDefault();
            }
            else
            {
                healthInsurance = (from h in ctx.tblHEALTH_INSURANCE where h.BN == this.HealthInsuranceBN select h).FirstOrDefault();
            }

            if (healthInsurance == null)
            {
                // This fallback ignores date and takes the newest history row whose BN is not "0";
                // if no insurer matches that BN either, the method returns null.
                tblPERSON_HISTORY_HEALTHINSURANCE personHealthInsuranceGKV = (from h in ctx.tblPERSON_HISTORY_HEALTHINSURANCE orderby h.DateTo descending where h.PersonalNoAlpha == PersonalNoAlpha && h.HealthInsuranceBN != "0" select h).FirstOrDefault();
                if (personHealthInsuranceGKV != null)
                {
                    healthInsurance = (from h in ctx.tblHEALTH_INSURANCE where h.BN == personHealthInsuranceGKV.HealthInsuranceBN select h).FirstOrDefault();
                }
                if (healthInsurance == null)
                {
                    return null;
                }
            }

            // The comparison is strict, so an insurer still applies on its Gueltig_bis day; only
            // one successor step is taken, and the result is null when no insurer has that
            // NachfolgeBN.
            if (healthInsurance.Gueltig_bis != null && date > healthInsurance.Gueltig_bis)
            {
                healthInsurance = (from h in ctx.tblHEALTH_INSURANCE where h.BN == healthInsurance.NachfolgeBN select h).FirstOrDefault();
            }

            return healthInsurance;
        }

        #endregion
    }
}
