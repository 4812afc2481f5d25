/*
 * Builds report views for public facilities. GetReportFacility loads the report's facility and
 * addresses, calls LoadViewModel to add lookup objects, the primary NAICS, contacts and custom
 * fields, and then replaces missing addresses with empty ones. GetCompleteReport starts from that
 * facility view and loads release points, control devices, emission units and unit processes in
 * four concurrent tasks. Each task adds only to its own collection on the shared model. After all
 * four tasks finish, it links each unit process's release point entries to the release points it
 * loaded. The remaining methods pass straight through to data classes.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    public class PublicReportService : ReportService, IReportService
    {
        public override List<int> GetStageableReportingYears()
        {
            // Delegates directly to ReportData.
            return ReportData.GetStageableReportingYears();
        }

        public override void DeleteReport(int reportId)
        {
            // Deletes the report row by id as a PublicReportModel.
            ReportData.Delete<PublicReportModel>(reportId);
        }

        public override FacilityView GetReportFacility(int facilityId, int reportId)
        {
            var model = new FacilityView();

            // The facility is resolved from reportId alone; facilityId is used only for the report
            // lookup below.
            model.Facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            model.Facility.MailAddress = FacilityMailAddressData.GetFacilityMailAddress(model.Facility.Id);
            model.Facility.SiteAddress = FacilitySiteAddressData.GetFacilitySiteAddress(model.Facility.Id);

            model.Report = FacilityData.GetReport(facilityId, reportId);

            // LoadViewModel runs before the address defaults below, so while it runs the addresses
            // may still be null.
            LoadViewModel(model);

            // A missing mailing or site address is replaced by an empty model, so the returned
            // view has non-null addresses.
            if (model.Facility.MailAddress == null)
            {
                model.Facility.MailAddress = new PublicFacilityMailAddressModel();
            }

            if (model.Facility.SiteAddress == null)
            {
                model.Facility.SiteAddress = new PublicFacilitySiteAddressModel();
            }

            return model;
        }

        /// <summary>
        /// Expects model.Facility, its Location and model.Report to be set already, as
        /// GetReportFacility does. Each code on the facility and its location is turned into a
        /// lookup object through LookupUtility.
        /// </summary>
        protected override void LoadViewModel(FacilityView model)
        {
            //load pimary Naics
            var naics = FacilityNaicsData.GetPrimaryNaics<PublicFacilityNaicsModel>(model.Facility.Id);

            //load status
            model.Facility.Status = LookupUtility.Get<EpaFacilityStatus>(model.Facility.FacilityStatus);

            //load facility category
            model.Facility.Category = LookupUtility.Get<EpaFacilityCategory>(model.Facility.FacilityCategory);

            //load collection method
            model.Facility.Location.CollectionMethod = LookupUtility.Get<EpaFacilityCollectionMethod>(model.Facility.Location.CollectionMethodCode);

            //load reference point
            model.Facility.Location.ReferencePoint = LookupUtility.Get<EpaFacilityGeoReferencePoint>(model.Facility.Location.ReferencePointCode);

            //load reference system
            model.Facility.Location.ReferenceSystem = LookupUtility.Get<EpaFacilityGeodeticRefSystem>(model.Facility.Location.ReferenceSystemCode);

            //if pimary naics, load naics codes description
            if (naics != null)
            {
                // When a primary NAICS exists, its code is copied onto the facility and the
                // matching NAICS entry is fetched by that code.
                model.Facility.Naics = naics.Naics;
                model.Facility.FacNaics = FacilityNaicsData.GetSingle<EpaFacilityNaics>(x => x.Code == naics.Naics);
            }

            // The facility's contacts are read and then typed as the base FacilityContactModel.
            var contacts = FacilityContactData.GetAllFacilityContacts<PublicFacilityContactModel>(model.Facility.Id).ToList<FacilityContactModel>();

            // The contact list is rebuilt on every call, so nothing from an earlier load remains.
            model.Facility.Contacts = new List<FacilityContact>();
            foreach (var contact in contacts)
            {
                var entity = new FacilityContact(contact);

                // Contact methods are loaded only for contacts whose HasData is true; the others
                // are added without them.
                if (entity.HasData)
                {
                    entity.Contacts = FacilityContactMethodData.GetFacilityContactMethods(entity.Id);
                }

                model.Facility.Contacts.Add(entity);
            }

            //load custom field
            var customFields = new List<CustomFieldView>();
            CustomFieldView customField;

            foreach (var field in CustomFieldData.Get(CustomFieldEntityType.Facility))
            {
                customField = new CustomFieldView(field);
                // The stored value is looked up by facility Id and custom field Id.
                customField.Value = CustomFieldValueData.Get<FacilityCustomFieldValue>(model.Facility.Id, customField.Field.Id);

                // A field is kept when it has no last reporting year (0), when the report Number
                // is at or below that year, or when it already holds a value. For example, with
                // LastReportingYear 10 and report Number 12, an empty field is dropped, while a
                // field with a stored value is kept.
                if (
                    (field.LastReportingYear == 0 || field.LastReportingYear >= model.Report.Number) ||
                    !customField.ValueIsNullOrEmpty
                    )
                {
                    if (customField.Value == null)
                    {
                        // A kept field with no stored value gets an empty value object, so every
                        // field in the result has a non-null Value.
                        customField.Value = new CustomFieldEntityValue();
                    }

                    customFields.Add(customField);
                }
            }

            model.CustomFields = customFields;
        }

        public override ReportValidationView GetCompleteReport(int facilityId, int reportId)
        {
            // Each of the four collections on this model is written by exactly one task below.
            var model = new ReportValidationView();

            //load facility information
            model.FacilityIdentity = GetReportFacility(facilityId, reportId);

            //load report information
            if (model.FacilityIdentity != null)
            {
                // The four loads run at the same time. They share only reportId and the already
                // loaded FacilityIdentity.Report, which each view reads for context and for the
                // report Number that filters custom fields.
                var loadTaskList = new[]
                                       {
                                           Task.Factory.StartNew(() =>
                                                                      {
                                                                          ReleasePointDetailView view;
                                                                          foreach (var rp in ReleasePointService.GetReleasePoints(reportId))
                                                                          {
                                                                              // Each release point is wrapped in a detail view
                                                                              // together with the report, and then gets the
                                                                              // release point custom fields for the report Number.
                                                                              view = new ReleasePointDetailView(model.FacilityIdentity.Report, rp);
                                                                              view.CustomFields = GetCustomFields<ReleasePointCustomFieldValue>(rp.Id,
                                                                                                                                      model.FacilityIdentity.Report.
                                                                                                                                          Number, CustomFieldEntityType.ReleasePoint);
                                                                              model.ReleasePoints.Add(view);
                                                                          }
                                                                      }),
                                           Task.Factory.StartNew(() =>
                                                                      {
                                                                          ControlDeviceDetailView view;
                                                                          foreach (var cd in ControlDeviceService.GetControlDeviceListByReport(reportId))
                                                                          {
                                                                              // Each control device view carries the report, the
                                                                              // device and its control device custom fields.
                                                                              view = new ControlDeviceDetailView();
                                                                              view.Report = model.FacilityIdentity.Report;
                                                                              view.Item = cd;
                                                                              view.CustomFields = GetCustomFields<ControlDeviceCustomFieldValue>(cd.Id,
                                                                                                                                      model.FacilityIdentity.Report.
                                                                                                                                          Number, CustomFieldEntityType.ControlDevice);
                                                                              model.ControlDevices.Add(view);
                                                                          }
                                                                      }),
                                           Task.Factory.StartNew(() =>
                                                                      {
                                                                          EmissionUnitDetailView view;
                                                                          foreach (var eu in EmissionUnitService.GetEmissionUnitListByReport(reportId))
                                                                          {
                                                                              // Each emission unit view carries the report, the
                                                                              // unit and its emission unit custom fields.
                                                                              view = new EmissionUnitDetailView();
                                                                              view.Report = model.FacilityIdentity.Report;
                                                                              view.Item = eu;
                                                                              view.CustomFields = GetCustomFields<EmissionUnitCustomFieldValue>(eu.Id,
                                                                                                                                      model.FacilityIdentity.Report.
                                                                                                                                          Number, CustomFieldEntityType.EmissionUnit);
                                                                              model.EmissionUnits.Add(view);
                                                                          }
                                                                      }),
                                           Task.Factory.StartNew(()=> 
                                                                      {
                                                                          // This task is created with
                                                                          // TaskCreationOptions.LongRunning, which asks the
                                                                          // scheduler for a dedicated thread. For each unit
                                                                          // process, it also loads a process emission and
                                                                          // links it back to the unit process.
                                                                          UnitProcessDetailView view;
                                                                          foreach (var up in UnitProcessService.GetUnitProcessListByReport(reportId))
                                                                          {
                                                                              view = new UnitProcessDetailView();
                                                                              view.Item = up;
                                                                              view.Report = model.FacilityIdentity.Report;

                                                                              //load process emission
                                                                              view.Item.ProcessEmission = ProcessEmissionService.GetProcessEmission(0, up); // get most current release point bppe
                                                                              // The process emission is linked back to its unit
                                                                              // process.
                                                                              view.Item.ProcessEmission.UnitProcess = up;
                                                                              view.Item.ProcessEmission.SetContext("~"); // set context to the process emission does not look like subproperty

                                                                              //load entity custom field values
                                                                              view.CustomFields = GetCustomFields<UnitProcessCustomFieldValue>(up.Id,
                                                                                                                                   model.FacilityIdentity.Report.
                                                                                                                                       Number, CustomFieldEntityType.UnitProcess);

                                                                              model.UnitProcesses.Add(view);
                                                                          }
                                                                      }, TaskCreationOptions.LongRunning),
                                       };

                //wait for all the phisical records to load
                Task.WaitAll(loadTaskList);

                //load unitprocess process emissions and load release point entities only if they exist
                foreach(var up in model.UnitProcesses)
                {
                    // This loop reads model.ReleasePoints, so it has to run after WaitAll, once
                    // the release point task has filled that list.
                    foreach(var rp in up.Item.UnitProcessReleasePoints)
                    {
                        // Each link gets the CurrentReleasePoint of the one loaded view whose
                        // CurrentReleasePoint.Id equals ReleasePointId; SingleOrDefault throws if
                        // more than one view matches.
                        rp.ReleasePoint = model.ReleasePoints.SingleOrDefault(x => x.CurrentReleasePoint.Id == rp.ReleasePointId).CurrentReleasePoint;
                    }
                }
            }

            // The returned model always holds the facility view, plus the four loaded collections
            // and their links whenever FacilityIdentity is not null.
            return model;
        }
    }
}
