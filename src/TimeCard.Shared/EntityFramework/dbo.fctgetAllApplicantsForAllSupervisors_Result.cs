/*
 * Holds one row from EntitiesModel.fctgetAllApplicantsForAllSupervisors. It pairs refSupervisor
 * and typeSupervisor with a refPerson, queueNo, globalValidation flag and ruletype, all nullable.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public class fctgetAllApplicantsForAllSupervisors_Result
    {
        public Nullable<int> refSupervisor { get; set; }
        public Nullable<int> typeSupervisor { get; set; }
        public Nullable<int> refPerson { get; set; }
        public Nullable<int> queueNo { get; set; }
        public Nullable<bool> globalValidation { get; set; }
        public Nullable<int> ruletype { get; set; }
    }
}
