namespace Eltatra.Service
{
    /// <summary>
    /// Interface for BaseService
    /// </summary>
    public interface IBaseService
    {
        #region Properties

        /// <summary>
        /// Utility used for sending emails.
        /// </summary>
        Utility.EmailUtility EmailUtility { get; set; }

        /// <summary>
        /// Template used when replying to a repudiation.
        /// </summary>
        string AgencyResponseToRepudiationEmailTemplate { get; set; }

        /// <summary>
        /// Template used when replying to an amendment.
        /// </summary>
        string AgencyResponseToAmendmentEmailTemplate { get; set; }

        /// <summary>
        /// Gets or sets the AmendmentRequestData property.
        /// </summary>
        Data.AmendmentRequestData AmendmentRequestData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the UserData property.
        /// </summary>
        Data.IUserData UserData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the CustomFieldData property.
        /// </summary>
        Data.CustomFieldData CustomFieldData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the CustomFieldValueData property.
        /// </summary>
        Data.CustomFieldValueData CustomFieldValueData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the EncryptionUtility property.
        /// </summary>
        Utility.EncryptionUtility EncryptionUtility
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the EpaData property.
        /// </summary>
        Data.EpaData EpaData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the EventData property.
        /// </summary>
        Data.EventData EventData { get; set; }

        /// <summary>
        /// Gets or sets the FacilityData property.
        /// </summary>
        Data.IFacilityData FacilityData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the RepudiationData property.
        /// </summary>
        Data.RepudiationData RepudiationData
        {
            get; set;
        }

        /// <summary>
        /// Provides access to the snake case application properties from the Spring.config
        /// Note: use spring to inject the implementing class with properties
        /// </summary>
        Utility.IPropertyPlaceholder Properties
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the SimpleLookupItemData property
        /// </summary>
        Data.SimpleLookupItemData SimpleLookupItemData
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the PageService property
        /// </summary>
        PageService PageService
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Insert audit record
        /// </summary>
        /// <param name="audit">audit event record</param>
        void Audit(Models.AppEventModel audit);

        /// <summary>
        /// Generates a single ZIP file from given input FileStreams
        /// </summary>
        /// <param name="fileStreams">Input FileStreams</param>
        /// <param name="outputStream">stream the ZIP file is written to</param>
        void GenerateZip(System.IO.FileStream[] fileStreams, System.IO.Stream outputStream);

        /// <summary>
        /// Gets a list of sommery custom fields
        /// </summary>
        /// <typeparam name="T">the entity type</typeparam>
        /// <param name="id">the id of the entity to query fields on</param>
        /// <param name="reportYear">the report year of which to query fields on</param>
        /// <returns>list of custom field view (e.g. HTML input fields)</returns>
        System.Collections.Generic.List<ViewModels.CustomFieldView> GetCustomFields<T>(int id, int reportYear,
            Models.CustomFieldEntityType entityType) where T : Models.CustomFields.CustomFieldEntityValue;

        /// <summary>
        /// Count of repudiations still open.
        /// </summary>
        int GetPendingRepudiationsCount();

        /// <summary>
        /// Count of requests still open.
        /// </summary>
        int GetPendingRequestsCount();

        
        /// <summary>
        /// Open amendment requests.
        /// </summary>
        System.Collections.Generic.List<Models.AmendmentRequestModel> GetPendingAmendmentRequests();

        /// <summary>
        /// Open repudiation requests.
        /// </summary>
        System.Collections.Generic.List<Models.RepudiateRequestModel> GetPendingRepudiations();

        /// <summary>
        /// Closes the amendment as approved or denied; returns false when it fails.
        /// </summary>
        bool CloseAmendment(Models.AmendmentRequestModel amendment, bool approved, string comment);

        /// <summary>
        /// Closes the repudiation as approved or denied; returns false when it fails.
        /// </summary>
        bool CloseRepudiation(Models.RepudiateRequestModel repudiation, bool approved, string comment);

        /// <summary>
        /// Fetches one amendment request by id.
        /// </summary>
        Models.AmendmentRequestModel GetAmendmentRequest(int id);

        /// <summary>
        /// Fetches one repudiation request by id.
        /// </summary>
        Models.RepudiateRequestModel GetRepudiationRequest(int id);

        /// <summary>
        /// Runs the named lookup query; facilityId and reportId default to 0 when no scope is
        /// given.
        /// </summary>
        System.Collections.Generic.List<Models.SimpleLookupItem> GetSimpleLookupItemByCustomQuery(string queryName,
            string searchTerm, int facilityId = 0, int reportId = 0);

        /// <summary>
        /// Overrides to string method to return the implmentor's class name
        /// </summary>
        /// <returns>a string representing the implmentor's class name</returns>
        string ToString();

        /// <summary>
        /// Initialization method called after dom injection
        /// </summary>
        void Init();

        #endregion
    }
}
