namespace Eltatra.Models
{
    /// <summary>
    /// A page of the application with its help text; Key is "/{Controller}/{Action}".
    /// </summary>
    public class PageModel : BaseIdentityModel
    {
        public virtual string Key { get; set; }
        public virtual string Title { get; set; }
        public virtual string HelpText { get; set; }
        public virtual int Index { get; set; }
    }
}
