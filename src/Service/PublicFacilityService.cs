using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    /// <summary>
    /// Public Facility Service
    /// </summary>
    public class PublicFacilityService : FacilityService, IFacilityService, IBaseService
    {
        public override void SaveFacility(FacilityModel facility, FacilityAddressModel siteAddress, FacilityAddressModel mailAddress, List<CustomFieldView> customFields)
        {
            // The data calls below use pfacility, so a facility that is not a PublicFacilityModel
            // fails at the first use.
            PublicFacilityModel pfacility = facility as PublicFacilityModel;

            // The facility, addresses, contacts, contact methods, NAICS code and custom fields are
            // all written in one transaction.
            using (ISession s = this.FacilityData.GetSession())
            {
                using (ITransaction t = s.BeginTransaction())
                {
                    facility.LastUpdated = DateTime.Now;
                    facility.LastUpdatedBy = SessionUtility.CurrentUser;

                    //Save the facility
                    FacilityData.SaveOrUpdate<PublicFacilityModel>(pfacility, s);

                    //Insert the site and mailing addresses.
                    FacilitySiteAddressData.UpdateSiteAddress(s, pfacility.Id, siteAddress);
                    // Addresses are saved after the facility so that pfacility.Id is set for a new
                    // facility.
                    FacilityMailAddressData.UpdateMailAddress(s, pfacility.Id, mailAddress);

                    //Delete all existing contact methods and add them back in.
                    //This is easier than trying to manage each contact method in a one to many relationship.
                    FacilityContactMethodData.DeleteContactMethodsByFacility(pfacility.Id, s);

                    // Exactly three contacts are saved. Fewer than three throws, and any after the
                    // third are not saved.
                    FacilityContactData.SaveFacilityContacts(s, pfacility.Id, new FacilityContact[] {pfacility.Contacts[0], pfacility.Contacts[1], pfacility.Contacts[2] });

                    //Insert contact methods, where applicable
                    foreach (FacilityContact contact in pfacility.Contacts)
                    {
                        // Contacts without data get no contact methods. Their old methods were
                        // already deleted above.
                        if (contact.HasData)
                        {
                            FacilityContactMethodData.SaveFacilityContactMethods(s, contact);
                        }
                    }

                    // Only the single code in pfacility.Naics is saved.
                    FacilityNaicsData.SaveOrUpdate(s, pfacility.Id, pfacility.Naics);

                    //Update the custom fields.
                    SaveCustomFields<FacilityCustomFieldValue>(customFields, pfacility.Id, s);

                    // Nothing is written unless every step above succeeds.
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Gets the facility.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Returns a facility.</returns>
        public override FacilityModel GetFacility(int id)
        {
            //Get the primary naics code
            PublicFacilityModel facility = FacilityData.GetById<PublicFacilityModel>(id);
            // Only the primary code is loaded. With none, Naics and FacNaics stay as loaded.
            FacilityNaicsModel naics = FacilityNaicsData.GetPrimaryNaics<PublicFacilityNaicsModel>(id);

            if (naics != null)
            {
                facility.Naics = naics.Naics;
                // Looks up the code's details in the EpaFacilityNaics table.
                facility.FacNaics = FacilityNaicsData.GetSingle<EpaFacilityNaics>(x => x.Code == naics.Naics);
            }

            //Get the contact data
            //Get the list of contacts.
            List<FacilityContactModel> list = FacilityContactData.GetAllFacilityContacts<PublicFacilityContactModel>(id).ToList<FacilityContactModel>();

            //We need to hydrate the facility contact model with facility contact method info.
            facility.Contacts = new List<FacilityContact>();
            // The contact list is built from PublicFacilityContactModel rows, as in
            // GetFacilityByReport.
            foreach (FacilityContactModel f in list)
            {
                // A contact without data stays in the list with no methods, so its position in the
                // list is kept.
                FacilityContact fc = new FacilityContact(f);

                // Contact methods are only loaded for contacts that have data.
                if (fc.HasData)
                {
                    //Load facility contact methods
                    fc.Contacts = FacilityContactMethodData.GetFacilityContactMethods(fc.Id);
                }

                facility.Contacts.Add(fc);
            }

            //Get the last updated user:
            facility.LastUpdatedBy = UserData.GetById(facility.LastUpdatedBy.Id);

            // Unlike GetFacilityByReport, this does not load the site or mail address. It also
            // throws if the id matches no facility or LastUpdatedBy is null.
            return facility;
        }

        public override FacilityModel GetFacilityByReport(int reportId)
        {
            // A report with no facility throws on facility.Id in the next line.
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            // Only the code is copied, and FacNaics is not loaded here.
            FacilityNaicsModel naics = FacilityNaicsData.GetPrimaryNaics<PublicFacilityNaicsModel>(facility.Id);

            if (naics != null)
            {
                facility.Naics = naics.Naics;
            }

            //Get the contact data
            //Get the list of contacts.
            List<FacilityContactModel> rawContacts = FacilityContactData.GetAllFacilityContacts<PublicFacilityContactModel>(facility.Id).ToList<FacilityContactModel>();

            //We need to hydrate the facility contact model with facility contact method info.
            facility.Contacts = new List<FacilityContact>();
            // Contacts are copied in the same way as GetFacility, keeping those without data.
            foreach (FacilityContactModel rc in rawContacts)
            {
                FacilityContact fc = new FacilityContact(rc);

                if (fc.HasData)
                {
                    //Load facility contact methods
                    fc.Contacts = FacilityContactMethodData.GetFacilityContactMethods(fc.Id);
                }

                facility.Contacts.Add(fc);
            }

            //Get the site address
            facility.SiteAddress = FacilitySiteAddressData.GetFacilitySiteAddress(facility.Id);

            //Get the mail address
            facility.MailAddress = FacilityMailAddressData.GetFacilityMailAddress(facility.Id);

            //Get the last updated user:
            if (facility.LastUpdatedBy != null && facility.LastUpdatedBy.Id > 0)
            {
                // Looked up only when a user is set, so a facility never updated keeps its empty
                // value.
                facility.LastUpdatedBy = UserData.GetById(facility.LastUpdatedBy.Id);
            }

            return facility;
        }

        /// <summary>
        /// Left empty on the public side, so calling it does nothing.
        /// </summary>
        public override void LoadFacility(FacilityModel facility)
        {
            // Nothing here   
        }
    }
}
