namespace Brabenia.TimeCard.WebServer.Models
{
    /// <summary>
    /// The result of a stored procedure that creates or changes an application: Code 0 for
    /// success, else the error code and its text (the same shape as the eAU Manager's).
    /// </summary>
    public class ErrorResultView
    {
        public int Id;
        public int Code { get; set; }
        public string Text { get; set; }
    }
}
