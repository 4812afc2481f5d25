namespace Eltatra.Models
{
    /// <summary>
    /// NAICS code of an agency facility (M_FAC_NAICS).
    /// </summary>
    public class AgencyFacilityNaicsModel : FacilityNaicsModel
    {
    }
}
