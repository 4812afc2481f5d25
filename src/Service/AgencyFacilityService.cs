/*
 * Loads and saves agency-owned facilities through the data objects inherited from FacilityService.
 * SaveFacility writes the facility and all of its child records inside one NHibernate session and
 * transaction. For a master facility, the comment is moved out of the facility row and stored as a
 * separate comment record. GetFacility and GetFacilityByReport each fetch a facility, and both
 * finish by calling LoadFacility, which fills in addresses, the updating user, the NAICS code and
 * contacts.
 */
#region

using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;
using Eltatra.ViewModels;

#endregion

namespace Eltatra.Service
{
    /// <summary>
    /// Service Layer for a Agency Facility.
    /// </summary>
    public class AgencyFacilityService : FacilityService
    {
        #region Abstract Overridden Methods

        /// <summary>
        /// Updates the Facility details for the given FacilityId
        /// </summary>
        /// <param name="facility"> </param>
        /// <param name="siteAddress"> </param>
        /// <param name="mailAddress"> </param>
        /// <param name="customFields"> </param>
        public override void SaveFacility(FacilityModel facility,
                                          FacilityAddressModel siteAddress, FacilityAddressModel mailAddress, List<CustomFieldView> customFields)
        {
            // The rest of the method uses agencyFacility directly, so the facility passed in is
            // expected to be an AgencyFacilityModel.
            var agencyFacility = facility as AgencyFacilityModel;
            using (ISession session = FacilityData.GetSession())
            {
                using (ITransaction tran = session.BeginTransaction())
                {
                    // These stamps are set before any write, so the facility row and the records
                    // that follow share the same session and transaction.
                    facility.LastUpdated = System.DateTime.Now;
                    facility.LastUpdatedBy = SessionUtility.CurrentUser;

                    //Don't save the shared comment.  Its not user editable, yet.
                    string sharedComment = "";
                    // For a master facility with a non-blank comment, the text is copied aside and
                    // cleared. The facility row is then stored with an empty comment, and the text
                    // is saved as its own comment record.
                    if (agencyFacility.IsMaster && !string.IsNullOrWhiteSpace(facility.Comment))
                    {
                        sharedComment = agencyFacility.Comment;
                        agencyFacility.Comment = "";
                    }

                    //Save all data for a Agency Facility
                    FacilityData.SaveOrUpdate(agencyFacility, session);
                    // This step runs after the facility save and reads facility.Id as the owner of
                    // the new comment record.
                    if (agencyFacility.IsMaster && !string.IsNullOrWhiteSpace(sharedComment))
                    {
                        var sCom = new AgencyFacilityCommentModel();
                        sCom.Text = sharedComment;
                        sCom.FacilityId = facility.Id;
                        sCom.UserId = SessionUtility.CurrentUser.Id;
                        sCom.Date = System.DateTime.Now;
                        AgencyFacilityCommentData.SaveOrUpdate(sCom, session);
                    }

                    FacilitySiteAddressData.UpdateSiteAddress(session, agencyFacility.Id, siteAddress);
                    FacilityMailAddressData.UpdateMailAddress(session, agencyFacility.Id, mailAddress);

                    //alternate names
                    AlternateNameData.DeleteAllByFacility(agencyFacility.Id, session);
                    // Existing alternate names were all deleted just above. Resetting each Id to 0
                    // makes every name save as a new row, not update a deleted one.
                    if (agencyFacility.AlternateNames != null && agencyFacility.AlternateNames.Count > 0)
                    {
                        foreach (AlternateName an in agencyFacility.AlternateNames)
                        {
                            an.Id = 0;
                            an.FacilityId = agencyFacility.Id;
                            AlternateNameData.SaveOrUpdate(an, session);
                        }
                    }


                    //save facility compliance contact methods
                    FacilityContactMethodData.DeleteContactMethodsByFacility(agencyFacility.Id, session);

                    //save facility contacts
                    FacilityContactData.SaveFacilityContacts(session, agencyFacility.Id,
                                                             new[]
                                                                        {
                                                                            agencyFacility.Contacts[0],
                                                                            agencyFacility.Contacts[1],
                                                                            agencyFacility.Contacts[2],
                                                                        });
                    // Contact methods for the facility were deleted earlier, so only contacts with
                    // HasData get their methods written back. This loop covers every contact,
                    // although the save above passes only indices 0 to 2, so the list must hold at
                    // least three contacts.
                    foreach (FacilityContact fc in agencyFacility.Contacts)
                    {
                        if (fc.HasData)
                        {
                            FacilityContactMethodData.SaveFacilityContactMethods(session, fc);
                        }
                    }

                    //save facility naics information
                    FacilityNaicsData.SaveOrUpdate(session, agencyFacility.Id, agencyFacility.Naics);

                    this.SaveCustomFields<AgencyFacilityCustomFieldValue>(customFields, agencyFacility.Id, session);

                    // If anything throws before this commit, none of the writes above are
                    // committed.
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Gets the facility details for the given FacilityId
        /// </summary>
        /// <param name="id">Facility Id</param>
        /// <returns></returns>
        public override FacilityModel GetFacility(int id)
        {
            AgencyFacilityModel facility = FacilityData.GetById<AgencyFacilityModel>(id);

            // Only master facilities load comments and alternate names. A non-master facility
            // returns with whatever those properties held after GetById.
            if (facility.IsMaster)
            {
                facility.Comments =
                    AgencyFacilityCommentData.Get(c => c.FacilityId == id).ToList<Comment>();
                foreach (Comment comment in facility.Comments)
                {
                    // The user is looked up separately for each comment, so a facility with 5
                    // comments makes 5 user queries.
                    comment.User = UserData.GetSingle(u => u.Id == comment.UserId);
                }
                facility.AlternateNames = AlternateNameData.Get<AlternateName>(n => n.FacilityId == facility.Id);
            }

            LoadFacility(facility);
            return facility;
        }

        /// <summary>
        /// Gets the facility details by report.
        /// </summary>
        /// <param name="reportId">The report id.</param>
        /// <returns></returns>
        public override FacilityModel GetFacilityByReport(int reportId)
        {
            // A facility fetched by report never gets comments or alternate names. It only
            // receives what LoadFacility fills in.
            AgencyFacilityModel facility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);
            LoadFacility(facility);
            return facility;
        }

        /// <summary>
        /// Loads the the facility.
        /// </summary>
        /// <param name="facility">The facility.</param>
        public override void LoadFacility(FacilityModel facility)
        {
            facility.SiteAddress = FacilitySiteAddressData.GetFacilitySiteAddress(facility.Id);
            facility.MailAddress = FacilityMailAddressData.GetFacilityMailAddress(facility.Id);

            // The stored LastUpdatedBy may carry only an Id. When that Id is positive, it is
            // replaced with the full user record. A null user or an Id of 0 is left as it is.
            if (facility.LastUpdatedBy != null && facility.LastUpdatedBy.Id > 0)
            {
                facility.LastUpdatedBy = UserData.GetById(facility.LastUpdatedBy.Id);
            }

            // Only the primary NAICS record is read. When one exists, both the code and the
            // matching EpaFacilityNaics lookup entry are set. Otherwise both are left unchanged.
            var naics = FacilityNaicsData.GetPrimaryNaics<AgencyFacilityNaicsModel>(facility.Id);
            if (naics != null)
            {
                facility.Naics = naics.Naics;
                facility.FacNaics = FacilityNaicsData.GetSingle<EpaFacilityNaics>(x => x.Code == naics.Naics);
            }

            var facilityContacts = FacilityContactData.GetAllFacilityContacts<AgencyFacilityContact>(facility.Id).ToList<FacilityContactModel>();

            // Contacts are always rebuilt from the database, replacing any list the facility
            // already held.
            facility.Contacts = new List<FacilityContact>();
            foreach (var fc in facilityContacts)
            {
                var newFc = new FacilityContact(fc);
                // Contact methods are fetched only for contacts that have data, matching how
                // SaveFacility writes them.
                if (newFc.HasData)
                {
                    newFc.Contacts =
                        FacilityContactMethodData.GetFacilityContactMethods(newFc.Id);
                }

                facility.Contacts.Add(newFc);
            }

            //do not allows site/mail addresses to be null return empty models
            
            if (facility.SiteAddress == null || facility.SiteAddress.Id < 1)
            {
                // A missing address, or one with an Id below 1, becomes an empty
                // AgencyFacilitySiteAddress. Callers therefore never receive a null site address.
                facility.SiteAddress = new AgencyFacilitySiteAddress();
            }
            if (facility.MailAddress == null || facility.MailAddress.Id < 1)
            {
                // The same rule applies to the mail address, which falls back to an empty
                // AgencyFacilityMailAddress.
                facility.MailAddress = new AgencyFacilityMailAddress();
            }
        }

        #endregion
    }
}
