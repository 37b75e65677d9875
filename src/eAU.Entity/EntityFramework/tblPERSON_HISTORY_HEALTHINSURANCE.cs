/*
 * History row for a person, holding a HealthInsuranceBN, an int type code and a required DateTo
 * date, with PersonalNo kept both as a long and as PersonalNoAlpha.
 */
namespace eAU_Entity.EntityFramework
{
    public class tblPERSON_HISTORY_HEALTHINSURANCE
    {
        public int Id { get; set; }
        public long PersonalNo { get; set; }
        public string HealthInsuranceBN { get; set; }
        public int HealthInsuranceType { get; set; }
        public System.DateTime DateTo { get; set; }
        public string PersonalNoAlpha { get; set; }
    }
}
