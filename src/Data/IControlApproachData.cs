namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for control approaches; the generic base members do all the work.
    /// </summary>
    public interface IControlApproachData : IBaseData
    {
    }
}
