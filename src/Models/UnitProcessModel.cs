/*
 * Models an emission unit process and its agency variant. It holds scalar values copied from a
 * list item and child objects for release points, regulation programs, the control approach and
 * the control device. The three constructors fill different subsets: the parameterless one creates
 * three lists, the list-item one copies scalars and creates none, and the flag constructor creates
 * every child object and picks an agency or public control approach. SetContext builds a
 * validation string from the parent context, emission identifier and identifier, then passes it
 * down to the device, regulation programs and unit-process release points. The agency subclass
 * adds identifier and master-comment lists and reads master status from its facility.
 */
using System;
using System.Collections.Generic;

namespace Eltatra.Models
{
    public abstract class UnitProcess : ListItemModel
    {
        public virtual Int32 EmissionUnitId { get; set; }
        public virtual String UnitProcessClassCode { get; set; }
        public virtual EpaUnitProcessClass Scc { get; set; }
        public virtual String EmissionIdentifier { get; set; }
        public virtual String Comment { get; set; }
        
        #region Child Objects

        public virtual EmissionUnit EmissionUnit { get; set; }
        public virtual FacilityModel Facility { get; set; }
        public virtual Int32? MasterUnitProcessId { get; set; }

        public virtual List<ReleasePoint> UnitProcessReleasePointSelectionList { get; set; }

        /// <summary>
        /// Associated Entity Control Devices
        /// </summary>
        public virtual UnitProcessControlDevice EntityControlDevice { get; set; }

        /// <summary>
        /// Associated Regulation Programs
        /// </summary>
        public virtual List<UnitProcessRegulationProgram> RegulationPrograms { get; set; }

        public virtual UnitProcessControlApproach ControlApproach { get; set; }

        /// <summary>
        /// Gets or sets the Associated Unit Process Release Points
        /// </summary>
        public virtual List<UnitProcessReleasePoint> UnitProcessReleasePoints { get; set; }

        public virtual List<ReleasePoint> ReleasePoints { get; set; }

        public virtual List<SimpleLookupItem> EpaRegulationPrograms { get; set; }

        public virtual ProcessEmission ProcessEmission { get; set; }

        #endregion

        /// <summary>
        /// Joins the emission identifier and identifier, so "E1" and "P2" give "E1 - P2"; a null
        /// part formats as empty text.
        /// </summary>
        public virtual String UniqueIdentifier
        {
            get
            {
                return String.Format("{0} - {1}", this.EmissionIdentifier, this.Identifier);
            }
        }

        #region Constructor

        public UnitProcess()
        {
            EpaRegulationPrograms = new List<SimpleLookupItem>();
            RegulationPrograms = new List<UnitProcessRegulationProgram>();
            UnitProcessReleasePoints = new List<UnitProcessReleasePoint>();
        }
        
        /// <summary>
        /// Copies scalar values only, so every child collection and object stays null until a
        /// caller assigns it. A null listItem or a null EmissionUnit on it causes a
        /// NullReferenceException.
        /// </summary>
        public UnitProcess(UnitProcessListItem listItem)
        {
            Description = listItem.Description;
            FacilityId = listItem.FacilityId;
            Id = listItem.Id;
            Identifier = listItem.Identifier;
            LastEmissionsYear = listItem.LastEmissionsYear;
            Scc = listItem.Scc;
            Type = listItem.Type;
            TypeCode = listItem.TypeCode;
            Status = listItem.Status;
            StatusCode = listItem.StatusCode;
            EmissionUnitId = listItem.EmissionUnit.Id;
            StatusEffectiveDate = listItem.StatusEffectiveDate;
        }

        /// <summary>
        /// Both branches build the same children except the control approach, which is an agency or
        /// public subtype; Type and the selection list are created in either case.
        /// </summary>
        public UnitProcess(Boolean isAgency)
        {
            Type = new SimpleLookupItem();
            UnitProcessReleasePointSelectionList = new List<ReleasePoint>();

            if (isAgency)
            {
                RegulationPrograms = new List<UnitProcessRegulationProgram>();
                
                ControlApproach = new AgencyUnitProcessControlApproach();
                UnitProcessReleasePoints = new List<UnitProcessReleasePoint>();
                ReleasePoints = new List<ReleasePoint>();
                EntityControlDevice = new UnitProcessControlDevice();
                EpaRegulationPrograms = new List<SimpleLookupItem>();
            }
            else
            {                
                RegulationPrograms = new List<UnitProcessRegulationProgram>();
               
                ControlApproach = new PublicUnitProcessControlApproach();
                UnitProcessReleasePoints = new List<UnitProcessReleasePoint>();
                ReleasePoints = new List<ReleasePoint>();
                EntityControlDevice = new UnitProcessControlDevice();
                EpaRegulationPrograms = new List<SimpleLookupItem>();
            }
        }

        #endregion

        /// <summary>
        /// For parent "Facility X", emission identifier "E1" and identifier "P2", the context is
        /// "Facility X Emission Unit: E1 Unit Process:P2". Null children are skipped, so which ones
        /// receive the context depends on the constructor used.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            ValidationContxt = String.Format("{0} Emission Unit: {1} Unit Process:{2}", parentContext, EmissionIdentifier, Identifier);
            base.ValidationContxt = ValidationContxt;
            if (EntityControlDevice != null) EntityControlDevice.SetContext(ValidationContxt);
            if (RegulationPrograms != null) RegulationPrograms.ForEach(x => x.SetContext(ValidationContxt));
            if (UnitProcessReleasePoints != null) UnitProcessReleasePoints.ForEach(x => x.SetContext(ValidationContxt));
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
        }
    }

    public class AgencyUnitProcess : UnitProcess
    {
        public virtual IList<Identifier> Identifiers { get; set; }
        public virtual IList<Comment> MasterRecordComments { get; set; }

        /// <summary>
        /// True only when Facility is an AgencyFacilityModel whose IsMaster is true; a null or
        /// non-agency facility gives false.
        /// </summary>
        public virtual Boolean IsMaster
        {
            get
            {
                if (Facility != null && Facility is AgencyFacilityModel)
                {
                    return ((AgencyFacilityModel)Facility).IsMaster;
                }

                return false;
            }
        }

        /// <summary>
        /// The base parameterless constructor runs first and creates its three lists, so this
        /// instance starts with five empty lists.
        /// </summary>
        public AgencyUnitProcess()
        {
            MasterRecordComments = new List<Comment>();
            Identifiers = new List<Identifier>();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this leaves Identifiers and MasterRecordComments
        /// null.
        /// </summary>
        public AgencyUnitProcess(UnitProcessListItem listItem)
            : base(listItem)
        {
           
        }
    }
}
