/*
 * Extends the context with a postcode lookup and bulk-delete helpers. Each delete only marks
 * entities as Deleted in the change tracker, and nothing reaches the database until SaveChanges.
 * That save, through the base class, also notifies clients of each deleted type.
 */
using Brabenia.TimeCard.EntityFramework;
using System.Linq;


namespace Brabenia.TimeCard.DbMgr
{
    public class CtxTcPerson : ContextTIMECARD
    {

        public CtxTcPerson(string connection)
            : base(connection)
        {

        }

        /// <summary>
        /// A new postcode is not added to tblPOSTCODE here, so it is saved only if the caller adds
        /// or links it.
        /// </summary>
        public tblPOSTCODE GetCity(string uniquePostCode, bool createIfNotExists = false)
        {
            tblPOSTCODE city = this.tblPOSTCODE.Where(p => p.PostCode == uniquePostCode).FirstOrDefault();
                
            
            if ((city == null) && createIfNotExists)
            {
                city = new tblPOSTCODE();
                city.PostCode = uniquePostCode;
            }
            return city;
        }

        public void DeleteAll()
        {
            // Only persons without any user rows are removed; persons linked to a user stay.
            this.tblPERSON.RemoveRange(tblPERSON.Where(person=>person.tblUSER.Count==0));

            this.tblPROJECT.RemoveRange(this.tblPROJECT);
            this.tblGROUP.RemoveRange(this.tblGROUP);
            this.tblWORK_OPERATIONS.RemoveRange(this.tblWORK_OPERATIONS);
            this.tblSURCHARGE.RemoveRange(this.tblSURCHARGE);
        }

        public void DeletePostCode()
        {
            this.tblPOSTCODE.RemoveRange(this.tblPOSTCODE);
        }

        public void DeleteEventLog()
        {
            this.tblEVENTLOG.RemoveRange(this.tblEVENTLOG);
        }

        public void DeleteSettings()
        {
            // Settings with Id 5 or lower are kept.
            this.tblSETTINGS.RemoveRange(tblSETTINGS.Where(s => s.Id > 5));
        }

        public void DeleteApplicationMessage()
        {
            this.tblAPPLICATIONMESSAGE.RemoveRange(this.tblAPPLICATIONMESSAGE);
        }

        public void DeleteLicense()
        {
            this.tblLICENSE.RemoveRange(this.tblLICENSE);
            this.tblREGISTRATIONDATA.RemoveRange(this.tblREGISTRATIONDATA);
        }
    }
}
