/*
 * Loads, counts, saves and deletes public release points, keyed by either a facility or a report.
 * Reads that start from a report first resolve the report's facility through FacilityData and then
 * run the facility-based query. The list reads pass their results through the inherited LoadModel
 * before returning them. Writes open their own data session and transaction, so a release point
 * row and its custom field values are saved or deleted together. Adding simply reuses the update
 * path.
 */
using System.Linq;
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    public class PublicReleasePointService : ReleasePointService, IReleasePointService
    {
        /// <summary>
        /// Returns all of the report's release points without paging, straight from the
        /// report-based data query.
        /// </summary>
        public override List<ReleasePoint> GetReleasePoints(int reportId)
        {
            var rpList = ReleasePointData.GetReleasePointsByReport(reportId);
            LoadModel(rpList);
            return rpList;
        }

        public override List<ReleasePoint> GetReleasePoints(int reportId, int pageNum, int pageSize)
        {
            // If the report has no facility, or its facility Id is 0 or less, the result is an
            // empty list rather than an exception.
            var report = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            if (report != null && report.Id > 0)
            {
                return GetReleasePointsByFacility(report.Id, pageNum, pageSize);
            }
            return new List<ReleasePoint>();
        }

        public override List<ReleasePoint> GetReleasePointsByFacility(int facilityId, int pageNum, int pageSize)
        {
            // Rows are filtered by facility and sorted by Identifier ascending before pageNum and
            // pageSize are applied, which gives pages a fixed order; the results are then typed as
            // base ReleasePoint.
            var entities = ReleasePointData.Get<PublicReleasePoint>(x => x.FacilityId == facilityId, o => o.Asc(rp => rp.Identifier), pageNum, pageSize).ToList<ReleasePoint>();
            LoadModel(entities);
            return entities;
        }

        public override int CountReleasePointsByFacility(int facilityId)
        {
            return ReleasePointData.Count<PublicReleasePoint>(x => x.FacilityId == facilityId);
        }

        public override int CountReleasePointsByReport(int reportId)
        {
            var report = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            if (report != null && report.Id > 0)
            {
                return CountReleasePointsByFacility(report.Id);
            }
            // Unlike the paged GetReleasePoints, a report with no facility of positive Id makes
            // the count throw instead of returning zero.
            throw new System.Exception("No facility associated with current report.");
        }

        public override ReleasePoint GetReleasePoint(int reportId, int id)
        {
            var rp = ReleasePointData.GetReleasePoint(id);
            
            // A null release point, or one with Id 0 or less, is returned as it is, with no
            // related data loaded.
            if (rp != null && rp.Id > 0)
            {
                // The linked unit processes are looked up by both reportId and the release point
                // id.
                rp.RelatedUnitProcesses = UnitProcessData.GetReleasePointUnitProcesses(reportId, id);

                if(rp.LastUpdatedBy != null && rp.LastUpdatedBy.Id > 0)
                {
                    // Replaces the LastUpdatedBy reference with the full user record loaded by its
                    // Id.
                    rp.LastUpdatedBy = UserData.GetById(rp.LastUpdatedBy.Id); //get last updated by user
                }

                foreach(var up in rp.RelatedUnitProcesses) //link emissions unit with unit process
                {
                    // Each unit process gets its emission unit loaded by EmissionUnitId, and that
                    // unit's Identifier is copied onto EmissionIdentifier.
                    up.EmissionUnit = EmissionUnitData.GetById<PublicEmissionUnit>(up.EmissionUnitId);
                    up.EmissionIdentifier = up.EmissionUnit.Identifier;
                }

                if (rp.UsesFacilitySiteLocation)
                {
                    // When the flag is set, the returned object's Location is replaced by the
                    // facility's location.
                    rp.Location = FacilityData.GetById<PublicFacilityModel>(rp.FacilityId).Location;
                }

                rp.Status = LookupUtility.Get<EpaReleasePointStatus>(rp.StatusCode); //load status
                rp.Type = LookupUtility.Get<EpaReleasePointType>(rp.TypeCode); //load type
            }

            return rp;
        }

        public override void AddReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields)
        {
            // Adding goes through the same path as updating, which writes the row with
            // SaveOrUpdate.
            UpdateReleasePoint(releasePoint, customFields);
        }

        public override bool UpdateReleasePoint(ReleasePoint releasePoint, List<CustomFieldView> customFields)
        {
            CleanReleasePointValues(releasePoint);

            using (var nhSession = ReleasePointData.GetSession())
            {
                using (var tran = nhSession.BeginTransaction())
                {
                    // The audit fields use local server time and the current session user, and are
                    // set on the object before the uniqueness check.
                    releasePoint.LastUpdated = System.DateTime.Now;//set last updated date time
                    releasePoint.LastUpdatedBy = SessionUtility.CurrentUser; // set last updated by

                    // A duplicate Identifier throws UniqueIdentifierException before any row or
                    // custom field value is written.
                    if (!ReleasePointData.IsIdentifierUnique(releasePoint))
                    {
                        throw new UniqueIdentifierException("Release Point Identifier must be unique.");
                    }

                    tran.Begin();

                    //save releasepoint
                    ReleasePointData.SaveOrUpdate(releasePoint, nhSession);

                    //save custom fields
                    ReleasePointCustomFieldValue value;
                    // A null customFields list is treated as empty, so only the release point row
                    // is saved.
                    foreach (var field in customFields ?? new List<CustomFieldView>())
                    {
                        value = field.Value.Convert<ReleasePointCustomFieldValue>();
                        // The value is keyed by releasePoint.Id as read after SaveOrUpdate, and by
                        // the field's Id.
                        value.EntityId = releasePoint.Id;
                        value.FieldValue.CustomFieldId = field.Field.Id;

                        CustomFieldValueData.UpdateOrSave(nhSession, value);
                    }

                    tran.Commit();
                    // The result is the transaction's committed flag, read after Commit.
                    return tran.WasCommitted;
                }
            }
        }

        public override void DeleteReleasePoint(int id, List<CustomFieldView> customFields)
        {
            using (var nhSession = ReleasePointData.GetSession())
            {
                using (var tran = nhSession.BeginTransaction())
                {
                    tran.Begin();

                    var reportReleasePoint = ReleasePointData.GetById<PublicReleasePoint>(id);

                    // Only a release point with IsAdd set and no MasterReleasePointId can be
                    // deleted; anything else raises CannotDeleteException with a message read from
                    // Properties.
                    if (!reportReleasePoint.IsAdd || reportReleasePoint.MasterReleasePointId.HasValue)  
                    {
                        throw new CannotDeleteException(Properties.Get("public.releasepoint.cannot.delete.message"));
                    }

                    //delete release point custom field values
                    ReleasePointCustomFieldValue entityFieldValue;
                    foreach (var field in customFields)
                    {
                        // Each value is built the same way as in UpdateReleasePoint, but keyed by
                        // the id being deleted.
                        entityFieldValue = field.Value.Convert<ReleasePointCustomFieldValue>();
                        entityFieldValue.EntityId = id;
                        entityFieldValue.FieldValue.CustomFieldId = field.Field.Id;

                        CustomFieldValueData.Delete(nhSession, entityFieldValue);
                    }

                    // The release point row is removed after its custom field values, and all of
                    // these deletes are committed in one transaction.
                    ReleasePointData.Delete<PublicReleasePoint>(id, nhSession); // delete release point record
                    tran.Commit();
                }
            }
        }
    }
}
