/*
 * Holds one postal address: two street lines, city, state and zip, plus the integer Id it inherits
 * from BaseIdentityModel.
 */
namespace Eltatra.Models
{
    /// <summary>
    /// ORM Mapping model for Address
    /// </summary>
    public class AddressModel : BaseIdentityModel
    {
        public virtual string StreetLine1 { get; set; }
        public virtual string StreetLine2 { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string Zip { get; set; }
    }
}
