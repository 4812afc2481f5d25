namespace Eltatra.Validation.Spring
{
    /// <summary>
    /// One validation error: its text, the field (provider) it belongs to, and the context shown beside it.
    /// </summary>
    public class RuleError
    {
        public RuleError(string messageProvider, string message)
        {
            MessageProvider = messageProvider;
            Message = message;
        }

        public string MessageProvider { get; set; }

        public string Message { get; set; }

        public string Context { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1} ({2})", MessageProvider, Message, Context);
        }
    }
}
