using System;

namespace Eltatra.Models
{
    /// <summary>
    /// One entry of the event log (audit, authentication, errors).
    /// </summary>
    public class AppEventModel : BaseIdentityModel
    {
        public virtual EventType Type { get; set; }
        public virtual DateTime? On { get; set; }
        public virtual string Username { get; set; }
        public virtual string Text { get; set; }
        public virtual string Data { get; set; }
        public virtual EventRecordType RecordType { get; set; }
        public virtual int RecordId { get; set; }

        /// <summary>
        /// Where the event came from, e.g. the client's host address.
        /// </summary>
        public virtual string Source { get; set; }

        public AppEventModel()
        {
        }

        /// <summary>
        /// An event stamped with the current time.
        /// </summary>
        public AppEventModel(EventType type, string username, string text, string source)
        {
            Type = type;
            On = DateTime.Now;
            Username = username;
            Text = text;
            Source = source;
        }
    }
}
