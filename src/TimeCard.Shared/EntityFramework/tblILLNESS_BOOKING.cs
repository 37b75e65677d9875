/*
 * Link row tying one booking to one illness through int references and navigations, and storing an
 * eAUState code for that pair.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblILLNESS_BOOKING
    {
        public int Id { get; set; }

        public int refBooking { get; set; }

        public int refIllness { get; set; }

        public int eAUState { get; set; }

        public virtual tblBOOKING tblBOOKING { get; set; }

        public virtual tblILLNESS tblILLNESS { get; set; }
    }
}
