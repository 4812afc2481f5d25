/*
 * Reads, saves and deletes release points. The abstract base class holds the data-access
 * dependencies and two shared helpers: `LoadModel` turns stored codes into lookup objects, and
 * `CleanReleasePointValues` normalizes measurement fields before a save.
 * `AgencyReleasePointService` implements the abstract queries and writes. An update cleans the
 * values and checks identifier uniqueness. It then saves the release point, an optional first
 * identifier row, an optional master comment and the custom field values in one NHibernate session
 * and transaction. Facility, user and custom-field data members are inherited from `BaseService`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    /// <summary>
    /// The paged, single-item, count, save and delete operations are left abstract; master-record
    /// and by-unit-process queries are shared here.
    /// </summary>
    public abstract class ReleasePointService : BaseService, IReleasePointService
    {
        //********************************************************
        // Dependency Injections
        //********************************************************
        public IReleasePointData ReleasePointData { get; set; }
        /// <summary>
        /// `Init` checks this and `ReleasePointData`, but not the three below.
        /// </summary>
        public IUnitProcessData UnitProcessData { get; set; }
        /// <summary>
        /// Not checked by `Init`; it must be set before saves of new master records or any delete.
        /// </summary>
        public IReleasePointIdentifierData ReleasePointIdentifierData { get; set; }
        /// <summary>
        /// Not checked by `Init`; `AgencyReleasePointService.GetReleasePoint` dereferences it for
        /// every related unit process.
        /// </summary>
        public IEmissionUnitData EmissionUnitData { get; set; }
        /// <summary>
        /// Not checked by `Init`; used only by `DeleteReleasePoint`.
        /// </summary>
        public ICommentData CommentData { get; set; }

        /// <summary>
        /// Default init method for all classes that extend BaseService.  Used to check for a valid state.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when any dependency is not set</exception>
        public override void Init()
        {
            // Runs the base class checks before the checks for this class's own dependencies.
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(this.ReleasePointData, "ReleasePointData");
            ArgumentValidationUtility.ThrowOnNull(this.UnitProcessData, "UnitProcessData");
        }


        //********************************************************
        // Public Methods
        //********************************************************
        public abstract List<ReleasePoint> GetReleasePoints(int reportId);
        /// <summary>
        /// In the agency implementation the report is first resolved to its facility, and the
        /// facility's release points are paged.
        /// </summary>
        public abstract List<ReleasePoint> GetReleasePoints(int reportId, int pageNum, int pageSize);

        /// <summary>
        /// This method returns a paged list of release points for the facility provided.
        /// The release point list will be ordered by identifier ascending.
        /// </summary>
        /// <param name="facilityId">The ID for the facility you wish to get release points for</param>
        /// <param name="pageNum">The page number of the paged list</param>
        /// <param name="pageSize">The number of release points per page</param>
        /// <returns>The paged list of release points</returns>
        public abstract List<ReleasePoint> GetReleasePointsByFacility(int facilityId, int pageNum, int pageSize);

        /// <summary>
        /// Returns the data layer's list as-is, without `LoadModel`, so `Status`, `Type` and
        /// location lookups are not filled here.
        /// </summary>
        public List<ReleasePoint> GetReleasePointsByUnitProcess(int unitProcessId)
        {
            return this.ReleasePointData.GetReleasePointsByUnitProcess(unitProcessId);
        }

        public List<ReleasePoint> GetReleasePointsByEmissionUnit(int emissionUnitId)
        {
            return ReleasePointData.GetReleasePointsByEmissionUnit(emissionUnitId);
        }

        /// <summary>
        /// This method returns a list of master release points, for the specified facility, master release point ID and
        /// all child (agency) release points.
        /// </summary>
        /// <param name="facilityId">The ID for the facility you wish to get release points for</param>
        /// <returns>The list of release points</returns>
        public List<ReleasePoint> GetMasterReleasePoints(int facilityId)
        {
            // Each result is enriched below with its facility, lookups and master comments.
            List<ReleasePoint> masterRPs = ReleasePointData.GetMasterReleasePoints(facilityId);
            // Every element is cast to `AgencyReleasePoint`, because `MasterRecordComments` and
            // the facility load are set through that type.
            foreach (AgencyReleasePoint masterRP in masterRPs)
            {
                // One facility query per release point; a list of N masters costs N facility reads
                // plus N comment reads.
                masterRP.Facility = FacilityData.GetById<AgencyFacilityModel>(masterRP.FacilityId);
                LoadModel(masterRP);
                // The comment rows are upcast to the base `Comment` type so they fit
                // `MasterRecordComments`.
                masterRP.MasterRecordComments = ReleasePointData.Get<AgencyReleasePointComment>(c => c.ReleasePointId == masterRP.Id).ToList<Comment>();
            }
            return masterRPs;
        }

        public List<ReleasePoint> GetOperationalMasterReleasePoints(int facilityId)
        {
            // A record is kept when its status code is "OP" in any letter case, or when its
            // status-as-of year is after the current year. For example, status "op" passes, and
            // status "PS" dated next year passes. The date is read only when the status test
            // fails, because `||` short-circuits.
            var masterRPs =
                ReleasePointData.GetMasterReleasePoints(facilityId).Where(
                    x => x.StatusCode.ToUpper() == "OP" || x.StatusAsOfDate.Value.Year > DateTime.Now.Year).ToList();
            foreach (AgencyReleasePoint masterRP in masterRPs)
            {
                masterRP.Facility = FacilityData.GetById<AgencyFacilityModel>(masterRP.FacilityId);
                LoadModel(masterRP);
                masterRP.MasterRecordComments = ReleasePointData.Get<AgencyReleasePointComment>(c => c.ReleasePointId == masterRP.Id).ToList<Comment>();
            }
            return masterRPs;
        }

        /// <summary>
        /// `reportId` scopes the related unit processes; in the agency version a `reportId` of 0
        /// also loads comments and identifier history.
        /// </summary>
        public abstract ReleasePoint GetReleasePoint(int reportId, int id);
        /// <summary>
        /// The agency version hands the work to `UpdateReleasePoint`.
        /// </summary>
        public abstract void AddReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields);
        public abstract bool UpdateReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields);
        /// <summary>
        /// Counts release points belonging to a facility, without paging.
        /// </summary>
        public abstract int CountReleasePointsByFacility(int facilityId);
        /// <summary>
        /// The agency version resolves the report to its facility and throws when none is found.
        /// </summary>
        public abstract int CountReleasePointsByReport(int reportId);
        public abstract void DeleteReleasePoint(int id, List<CustomFieldView> customFields);

        //********************************************************
        // Protected Methods
        //********************************************************
        protected void LoadModel(List<ReleasePoint> list)
        {
            // Fills lookups on each element in place; an empty list does nothing.
            foreach (ReleasePoint rp in list)
            {
                LoadModel(rp);
            }
        }

        /// <summary>
        /// Replaces codes with lookup objects. A null `Location` is swapped for an empty
        /// `GeographicLocation`, so callers and views can read location fields without null checks.
        /// </summary>
        protected void LoadModel(ReleasePoint model)
        {
            model.Status = LookupUtility.Get<EpaReleasePointStatus>(model.StatusCode);
            model.Type = LookupUtility.Get<EpaReleasePointType>(model.TypeCode);
            if (model.Location != null)
            {
                model.Location.CollectionMethod = LookupUtility.Get<EpaFacilityCollectionMethod>(model.Location.CollectionMethodCode);
                model.Location.ReferencePoint = LookupUtility.Get<EpaFacilityGeoReferencePoint>(model.Location.ReferencePointCode);
                model.Location.ReferenceSystem = LookupUtility.Get<EpaFacilityGeodeticRefSystem>(model.Location.ReferenceSystemCode);
            }
            else
            {
                model.Location = new GeographicLocation();
            }
        }


        /// <summary>
        /// Normalizes a release point before it is saved: it clears fields that do not apply to its
        /// type and fixes units of measure to "FEET".
        /// </summary>
        protected void CleanReleasePointValues(ReleasePoint releasePoint)
        {
            // Locally entered coordinates are discarded when the facility site location is used;
            // `GetReleasePoint` later copies the facility's location back in for display.
            if (releasePoint.UsesFacilitySiteLocation)
            {
                releasePoint.Location = new GeographicLocation();
            }
            // Type code "1" keeps the fugitive dimensions and drops the stack measurements; every
            // other code does the reverse. The unit codes of the kept group are forced to "FEET".
            if (releasePoint.TypeCode != "1")
            {
                releasePoint.FugitiveAngle = null;
                releasePoint.FugitiveHeight = null;
                releasePoint.FugitiveHeightUom = null;
                releasePoint.FugitiveLength = null;
                releasePoint.FugitiveLengthUom = null;
                releasePoint.FugitiveWidth = null;
                releasePoint.FugitiveWidthUom = null;
                releasePoint.StackHeightUomCode = "FEET";
                releasePoint.StackDiameterUomCode = "FEET";
            } else
            {
                releasePoint.StackDiameterMeasurement = null;
                releasePoint.StackDiameterUomCode = null;
                releasePoint.StackHeightMeasurement = null;
                releasePoint.StackHeightUomCode = null;
                releasePoint.FugitiveHeightUom = "FEET";
                releasePoint.FugitiveLengthUom = "FEET";
                releasePoint.FugitiveWidthUom = "FEET";
            }
            // The fence-line unit is set to "FEET" for every type.
            releasePoint.FenceLineDistanceUomCode = "FEET";        
        }
    }

    /// <summary>
    /// AgencyReleasePointService class (stateless)
    /// </summary>
    public class AgencyReleasePointService : ReleasePointService
    {

        //********************************************************
        // Public Methods
        //********************************************************
        public override List<ReleasePoint> GetReleasePoints(int reportId)
        {
            // Lookups are filled in place on the returned list.
            List<ReleasePoint> rpList = this.ReleasePointData.GetReleasePointsByReport(reportId);
            this.LoadModel(rpList);
            return rpList;
        }

        public override List<ReleasePoint> GetReleasePoints(int reportId, int pageNum, int pageSize)
        {
            // The agency paged query works per facility, so the report is first mapped to its
            // facility.
            AgencyFacilityModel facility = this.FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);
            // A missing facility, or one with Id 0 or below, yields an empty list rather than an
            // error, unlike `CountReleasePointsByReport`.
            if (facility != null && facility.Id > 0)
            {
                return this.GetReleasePointsByFacility(facility.Id, pageNum, pageSize);
            }
            else
            {
                return new List<ReleasePoint>();
            }
        }

        public override List<ReleasePoint> GetReleasePointsByFacility(int facilityId, int pageNum, int pageSize)
        {
            // The data layer filters by facility, sorts by `Identifier` ascending and applies
            // `pageNum` and `pageSize`; `ToList<ReleasePoint>` upcasts the agency records to the
            // base type.
            List<ReleasePoint> list = ReleasePointData.Get<AgencyReleasePoint>(x => x.FacilityId == facilityId, o => o.Asc(rp => rp.Identifier), pageNum, pageSize).ToList<ReleasePoint>();
            LoadModel(list);
            return list;
        }

        public override int CountReleasePointsByFacility(int facilityId)
        {
            // The count uses the same facility filter as the paged query, so it can size its
            // pages.
            return this.ReleasePointData.Count<AgencyReleasePoint>(x => x.FacilityId == facilityId);
        }

        public override int CountReleasePointsByReport(int reportId)
        {
            // Resolves the report's facility the same way as the paged `GetReleasePoints`.
            AgencyFacilityModel facility = this.FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);
            if (facility != null && facility.Id > 0) {
                return this.CountReleasePointsByFacility(facility.Id);
            } else {
                // Here a missing facility is an error, whereas the paged list simply comes back
                // empty.
                throw new Exception("No facility assoicated with current report.");
            }
        }

        public override ReleasePoint GetReleasePoint(int reportId, int id)
        {
            // When no record matches, the enrichment below is skipped and the null or empty result
            // is returned as is.
            AgencyReleasePoint rp = ReleasePointData.GetSingle<AgencyReleasePoint>(r => r.Id == id);
            if (rp != null && rp.Id > 0)
            {
                // The stored reference holds only an Id; it is replaced with the full user record
                // when the Id is positive.
                if (rp.LastUpdatedBy != null && rp.LastUpdatedBy.Id > 0) {
                    rp.LastUpdatedBy = this.UserData.GetById(rp.LastUpdatedBy.Id);
                }
                // Only unit processes linked to this release point within the given report are
                // attached.
                rp.RelatedUnitProcesses = this.UnitProcessData.GetReleasePointUnitProcesses(reportId, id);

                foreach (UnitProcess up in rp.RelatedUnitProcesses)
                {
                    // Each unit process gets its emission unit, and that unit's identifier is
                    // copied onto the process for display.
                    up.EmissionUnit = this.EmissionUnitData.GetById<AgencyEmissionUnit>(up.EmissionUnitId);
                    up.EmissionIdentifier = up.EmissionUnit.Identifier;
                }

                rp.Facility = this.FacilityData.GetSingle<AgencyFacilityModel>(f => f.Id == rp.FacilityId);

                if (rp.UsesFacilitySiteLocation)
                {
                    // When the facility site location is used, the location shown is the
                    // facility's own, matching the clearing done in `CleanReleasePointValues`.
                    rp.Location = this.FacilityData.GetById<AgencyFacilityModel>(rp.FacilityId).Location;
                }

                // Comments with their authors and the identifier history are loaded only when
                // `reportId` is 0.
                if (reportId == 0)
                {
                    rp.MasterRecordComments = ReleasePointData.Get<AgencyReleasePointComment>(c => c.ReleasePointId == rp.Id).ToList<Comment>();
                    foreach (Comment comment in rp.MasterRecordComments)
                    {
                        // One user query per comment.
                        comment.User = this.UserData.GetSingle(u => u.Id == comment.UserId);
                    }
                    rp.Identifiers = ReleasePointData.Get<AgencyReleasePointIdentifier>(i => i.ReleasePointId == rp.Id).ToList<Identifier>();
                }

                // The same lookup filling as `LoadModel`, including the fallback to an empty
                // location.
                rp.Status = LookupUtility.Get<EpaReleasePointStatus>(rp.StatusCode);
                rp.Type = LookupUtility.Get<EpaReleasePointType>(rp.TypeCode);
                if (rp.Location != null)
                {
                    rp.Location.CollectionMethod = LookupUtility.Get<EpaFacilityCollectionMethod>(rp.Location.CollectionMethodCode);
                    rp.Location.ReferencePoint = LookupUtility.Get<EpaFacilityGeoReferencePoint>(rp.Location.ReferencePointCode);
                    rp.Location.ReferenceSystem = LookupUtility.Get<EpaFacilityGeodeticRefSystem>(rp.Location.ReferenceSystemCode);
                }
                else
                {
                    rp.Location = new GeographicLocation();
                }

                // Custom field values are loaded by release point Id.
                rp.CustomFieldValues = CustomFieldValueData.GetReleasePointCustomFieldValues(id);
            }
            return rp;
        }

        public override void AddReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields)
        {
            // Adding and updating share one path; whether a record is new is decided inside, from
            // `Id < 1`.
            this.UpdateReleasePoint(releasePoint, customFields);
        }

        public override bool UpdateReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields)
        {
            bool isNew = releasePoint.Id < 1;
            // Cleaning happens before the session opens, so the normalized values are what gets
            // saved.
            this.CleanReleasePointValues(releasePoint);
            using (ISession session = this.ReleasePointData.GetSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    // Audit fields are stamped on every save, new or existing.
                    releasePoint.LastUpdated = DateTime.Now;
                    releasePoint.LastUpdatedBy = SessionUtility.CurrentUser;

                    string masterRecordComment = "";
                    // For a master record, a non-blank comment is moved off the record into a
                    // separate comment row. For example, a comment "Relocated" leaves `Comment`
                    // empty on the saved release point and becomes one `AgencyReleasePointComment`
                    // row.
                    if (((AgencyReleasePoint)releasePoint).IsMaster && !string.IsNullOrWhiteSpace(releasePoint.Comment))
                    {
                        masterRecordComment = releasePoint.Comment;
                        releasePoint.Comment = "";
                    }

                    // The uniqueness check runs before any write; when it throws
                    // `UniqueIdentifierException`, nothing has been saved.
                    if (!ReleasePointData.IsIdentifierUnique(releasePoint))
                    {
                        throw new UniqueIdentifierException("Release Point Identifier must be unique.");
                    }

                    transaction.Begin();
                    this.ReleasePointData.SaveOrUpdate(releasePoint, session);

                    // isNew is captured before SaveOrUpdate, because saving assigns an Id and
                    // would make a new record look like an existing one. Only a newly created
                    // master gets its first identifier row, stamped with the ELTATRA system code.
                    if (((AgencyReleasePoint)releasePoint).IsMaster && isNew)
                    {
                        var rpIdentifier = new AgencyReleasePointIdentifier
                        { ReleasePointId = releasePoint.Id
                        , IdentifierText = releasePoint.Identifier
                        , ProSysCode = "ELTATRA"
                        , EffectiveDate = DateTime.Now};
                        // This uses the same session as the release point save, so it commits or
                        // is dropped together with it.
                        ReleasePointIdentifierData.SaveOrUpdate(rpIdentifier, session);
                    }
                    if (((AgencyReleasePoint)releasePoint).IsMaster && !string.IsNullOrWhiteSpace(masterRecordComment))
                    {
                        var masterComment = new AgencyReleasePointComment();
                        masterComment.Text = masterRecordComment;
                        masterComment.ReleasePointId = releasePoint.Id;
                        // The comment is attributed to the current user, like `LastUpdatedBy`
                        // above.
                        masterComment.UserId = SessionUtility.CurrentUser.Id;
                        masterComment.Date = DateTime.Now;
                        ReleasePointData.SaveOrUpdate(masterComment, session);
                    }

                    // Custom field values are keyed by `releasePoint.Id`, which for a new record
                    // is available only after the save above.
                    this.SaveCustomFields<AgencyReleasePointCustomFieldValue>(customFields, releasePoint.Id, session);

                    transaction.Commit();
                    // An exception thrown earlier leaves the using blocks without reaching
                    // `Commit`, so the caller sees the exception rather than false.
                    return transaction.WasCommitted;
                }
            }
        }

        public override void DeleteReleasePoint(int id, List<CustomFieldView> customFields)
        {
            // Deletion is refused when the data layer's `CanDelete` check fails, or when the
            // record has a `MasterReleasePointId`. The message text comes from the properties key.
            if (!this.ReleasePointData.CanDelete(id) || this.ReleasePointData.GetById<AgencyReleasePoint>(id).MasterReleasePointId != null)
            {
                throw new CannotDeleteException(Properties.Get("agency.releasepoint.cannot.delete.message"));
            }

            using (var session = ReleasePointData.GetSession())
            {
                using (var trans = session.BeginTransaction())
                {
                    trans.Begin();
                    // Identifiers, comments and custom field values are removed before the release
                    // point itself, all within one transaction.
                    ReleasePointIdentifierData.DeleteAllByReleasePoint(id, session);
                    CommentData.DeleteReleasePointComments(id, session);
                    foreach (var cfv in customFields)
                    {
                        // Each view is converted into a value entity bound to this release point
                        // and to its field's Id, so the data layer can locate the row to delete.
                        var fv = cfv.Value.Convert<AgencyReleasePointCustomFieldValue>();
                        fv.EntityId = id;
                        fv.FieldValue.CustomFieldId = cfv.Field.Id;
                        CustomFieldValueData.Delete(session, fv);
                    }
                    // The release point row is deleted last, after its dependent rows.
                    ReleasePointData.Delete<AgencyReleasePoint>(id, session);
                    trans.Commit();
                }
            }
        }
    }
}
