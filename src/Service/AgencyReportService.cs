/*
 * Builds agency-side report views: a facility view with addresses, primary NAICS code, lookup
 * values and contacts, and a complete validation view that adds release points, control devices,
 * emission units and unit processes. GetCompleteReport calls GetReportFacility, which fills the
 * view through LoadViewModel, and stops when that returns null. Otherwise it loads the four entity
 * lists on parallel tasks, each writing only its own list of the shared view model, and waits for
 * all of them. After the wait it links unit process release points to the release points loaded by
 * the first task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Utility;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models.CustomFields;
using System.Dynamic;
using System.Threading.Tasks;

namespace Eltatra.Service
{
    public class AgencyReportService : ReportService, IReportService
    {
        public override List<int> GetStageableReportingYears()
        {
            return ReportData.GetStageableReportingYears();
        }

        /// <summary>
        /// Deletes the report as an AgencyReport entity, so the id must belong to the agency report
        /// table.
        /// </summary>
        public override void DeleteReport(int reportId)
        {
            ReportData.Delete<AgencyReport>(reportId);
        }

        [Obsolete("Moved to Facility Service logic.  View building logic moved to being handled on controller.")]
        public override FacilityView GetReportFacility(int facilityId, int reportId)
        {
            // A zero or negative report id means no report exists yet; the null result tells
            // GetCompleteReport to return an empty view.
            if (reportId > 0)
            {
                FacilityView view = new FacilityView();
                // The facility is found through the report, so facilityId is used only when
                // reading the report itself.
                view.Facility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);
                // Both addresses are looked up by the loaded facility's own id, so the facility
                // must be set before these calls.
                view.Facility.MailAddress = FacilityMailAddressData.GetFacilityMailAddress(view.Facility.Id);
                view.Facility.SiteAddress = FacilitySiteAddressData.GetFacilitySiteAddress(view.Facility.Id);
                view.Report = FacilityData.GetReport(facilityId, reportId);
                LoadViewModel(view);
                return view;
            }
            return null;
        }

        protected override void LoadViewModel(FacilityView model)
        {
            // A facility may have no primary NAICS record; in that case Naics keeps whatever value
            // the loaded facility already had.
            AgencyFacilityNaicsModel naics = FacilityNaicsData.GetPrimaryNaics<AgencyFacilityNaicsModel>(model.Facility.Id);
            if (naics != null)
            {
                model.Facility.Naics = naics.Naics;
            }

            // Each stored code is turned into its lookup object so the view can show the
            // description as well as the code.
            model.Facility.Status = LookupUtility.Get<EpaFacilityStatus>(model.Facility.FacilityStatus);
            model.Facility.Category = LookupUtility.Get<EpaFacilityCategory>(model.Facility.FacilityCategory);
            model.Facility.Location.CollectionMethod = LookupUtility.Get<EpaFacilityCollectionMethod>(model.Facility.Location.CollectionMethodCode);
            model.Facility.Location.ReferencePoint = LookupUtility.Get<EpaFacilityGeoReferencePoint>(model.Facility.Location.ReferencePointCode);
            model.Facility.Location.ReferenceSystem = LookupUtility.Get<EpaFacilityGeodeticRefSystem>(model.Facility.Location.ReferenceSystemCode);

            List<FacilityContactModel> models = FacilityContactData.GetAllFacilityContacts<AgencyFacilityContact>(model.Facility.Id).ToList<FacilityContactModel>();
            // The contact list is rebuilt from scratch on every call, so calling this twice never
            // duplicates contacts.
            model.Facility.Contacts = new List<FacilityContact>();

            FacilityContact contact;
            foreach (FacilityContactModel m in models)
            {
                contact = new FacilityContact(m);
                // Contact methods are read only for contacts that hold data; empty contacts are
                // still added, just without methods.
                if (contact.HasData == true)
                {
                    contact.Contacts = FacilityContactMethodData.GetFacilityContactMethods(contact.Id);
                }

                model.Facility.Contacts.Add(contact);
            }
        }

        public override ReportValidationView GetCompleteReport(int facilityId, int reportId)
        {
            ReportValidationView model = new ReportValidationView();
            model.FacilityIdentity = GetReportFacility(facilityId, reportId);

            if (model.FacilityIdentity != null)
            {
                // Each task reads model.FacilityIdentity.Report, which is set before any task
                // starts, and adds only to its own list on the model.
                Task[] tasks = new Task[] {
                    Task.Factory.StartNew(()=>{            
                        foreach (SimpleReleasePointModel simpleRp in ReleasePointService.GetReleasePoints(reportId))
                        {
                            // The list call gives summary rows; the full release point is then
                            // loaded per id to build the detail view.
                            ReleasePointDetailView vm = new ReleasePointDetailView(model.FacilityIdentity.Report, ReleasePointService.GetReleasePoint(reportId, simpleRp.Id));
                            // Custom field values are keyed by entity id, reporting year
                            // (Report.Number) and entity type.
                            vm.CustomFields = GetCustomFields<AgencyReleasePointCustomFieldValue>(simpleRp.Id, model.FacilityIdentity.Report.Number, CustomFieldEntityType.ReleasePoint);
                            model.ReleasePoints.Add(vm);
                        }
                    }),
                    Task.Factory.StartNew(()=>{
                        ControlDeviceDetailView vm;
                        foreach (AgencyControlDevice simpleC in ControlDeviceService.GetControlDeviceListByReport(reportId))
                        {
                            vm = new ControlDeviceDetailView();
                            vm.Item = ControlDeviceService.GetControlDevice(simpleC.Id);
                            vm.Report = model.FacilityIdentity.Report;
                            vm.CustomFields = GetCustomFields<AgencyControlDeviceCustomFieldValue>(simpleC.Id, model.FacilityIdentity.Report.Number, CustomFieldEntityType.ControlDevice);
                            model.ControlDevices.Add(vm);
                        }
                    }),
                    Task.Factory.StartNew(()=>{
                        EmissionUnitDetailView vm;
                        foreach (AgencyEmissionUnit simpleEU in EmissionUnitService.GetEmissionUnitListByReport(reportId))
                        {
                            vm = new EmissionUnitDetailView();
                            vm.Item = EmissionUnitService.GetEmissionUnit(simpleEU.Id);
                            vm.Report = model.FacilityIdentity.Report;
                            vm.CustomFields = GetCustomFields<AgencyEmissionUnitCustomFieldValue>(simpleEU.Id, model.FacilityIdentity.Report.Number, CustomFieldEntityType.EmissionUnit);
                            model.EmissionUnits.Add(vm);
                        }
                    }),
                    Task.Factory.StartNew(()=>{
                        UnitProcessDetailView vm;
                        foreach (AgencyUnitProcess simpleUP in UnitProcessService.GetUnitProcessListByReport(reportId))
                        {
                            vm = new UnitProcessDetailView();
                            // The unit process row from the list is used directly as the item and
                            // is then given its process emission.
                            vm.Item = simpleUP;
                            vm.Report = model.FacilityIdentity.Report;
                            vm.Item.ProcessEmission = ProcessEmissionService.GetProcessEmission(0, simpleUP);
                            // The emission is pointed back at its unit process so it can reach its
                            // parent.
                            vm.Item.ProcessEmission.UnitProcess = simpleUP;
                            vm.Item.ProcessEmission.SetContext("~");
                            vm.CustomFields = GetCustomFields<AgencyUnitProcessCustomFieldValue>(simpleUP.Id, model.FacilityIdentity.Report.Number, CustomFieldEntityType.UnitProcess);
                            model.UnitProcesses.Add(vm);
                        }
                    })
                };

                // Waiting is required because the linking below reads both ReleasePoints and
                // UnitProcesses, which are filled by different tasks.
                Task.WaitAll(tasks);

                //hydratue the release point only for now.  the view model does not need more than this.
                foreach (UnitProcessDetailView up in model.UnitProcesses)
                {
                    foreach (UnitProcessReleasePoint rp in up.Item.UnitProcessReleasePoints)
                    {
                        // Matches by id, so release point 7 on a unit process receives the
                        // CurrentReleasePoint of the loaded release point whose id is 7;
                        // SingleOrDefault throws if two loaded release points share that id.
                        rp.ReleasePoint = model.ReleasePoints.SingleOrDefault(x => x.CurrentReleasePoint.Id == rp.ReleasePointId).CurrentReleasePoint;
                    }
                }
            }
            return model;
        }
    }
}
