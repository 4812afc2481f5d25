namespace Eltatra.Models
{
    /// <summary>
    /// ViewData keys of lists handed to views.
    /// </summary>
    public static class Lists
    {
        public const string EltatraSecQuestions = "EltatraSecQuestions";
    }
}
