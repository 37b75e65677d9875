/*
 * Holds one named phone number for a person; its required int key pairs with the tblPERSON
 * navigation property.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblCALL_NUMBER
    {
        public int Id { get; set; }
        public int refPerson { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
    }
}
