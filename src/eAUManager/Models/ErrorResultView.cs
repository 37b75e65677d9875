/*
 * Carries a numeric Code with its Text; Id is a field, not a property.
 */
namespace eAU_Manager.Models
{
    public class ErrorResultView
    {
        public int Id;
        public int Code { get; set; }
        public string Text { get; set; }
    }
}
