/*
 * Entity for a partner holding token, website, user name, password and licence strings.
 * refRegistrationData is nullable, so a partner may have no registration data.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblPARTNER
    {
        public int Id { get; set; }

        public int? refRegistrationData { get; set; }

        public string PartnerToken { get; set; }

        public string Website { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string License { get; set; }

        public virtual tblREGISTRATIONDATA tblREGISTRATIONDATA { get; set; }
    }
}
