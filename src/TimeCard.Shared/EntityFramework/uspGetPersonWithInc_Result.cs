/*
 * Holds a short person record plus four nullable flags. Each flag has three states, so null must
 * be handled apart from false, for example with GetValueOrDefault() when null should count as
 * false.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetPersonWithInc_Result {
        public int Id { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public Nullable<long> PersonalNo { get; set; }
        public Nullable<bool> Core { get; set; }
        public Nullable<bool> NotExist { get; set; }
        public Nullable<bool> Inc { get; set; }
        public Nullable<bool> IncPrj { get; set; }
    }
}
