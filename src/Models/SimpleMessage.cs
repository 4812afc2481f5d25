namespace Eltatra.Models
{
    /// <summary>
    /// Message shown to the user at the top of the next page; IsError shows it as an error.
    /// </summary>
    public class SimpleMessage : BaseModel
    {
        public virtual string Message { get; set; }
        public virtual bool IsError { get; set; }

        public SimpleMessage(string message)
            : this(message, false)
        {
        }

        public SimpleMessage(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }
    }
}
