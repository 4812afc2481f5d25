#region Using Directives

using System;

#endregion

namespace Eltatra.Models
{
    /// <summary>
    /// Collection of application constants
    /// </summary>
    public static class Constants
    {
        #region Properties

        /// <summary>
        /// Key used to lookup a message on the view model
        /// </summary>
        public const string GlobalMessageKey = "GlobalMessage";

        /// <summary>
        /// Kept separate from GlobalMessageKey so errors and plain messages can be shown apart.
        /// </summary>
        public const string GlobalErrorMessageKey = "GlobalErrorMessage";

        /// <summary>
        /// Key used to lookup the return url
        /// </summary>
        public const string ReturnUrlKey = "ReturnUrl";

        /// <summary>
        /// Regular expression string representation.
        /// </summary>
        public const string EmailFormatRegEx = @"^([\w\!\#$\%\&\'\*\+\-\/\=\?\^\`{\|\}\~]+\.)*[\w\!\#$\%\&\'\*\+\-\/\=\?\^\`{\|\}\~]+@((((([a-zA-Z0-9]{1}[a-zA-Z0-9\-]{0,62}[a-zA-Z0-9]{1})|[a-zA-Z])\.)+[a-zA-Z]{2,6})|(\d{1,3}\.){3}\d{1,3}(\:\d{1,5})?)$";

        /// <summary>
        /// General error message for validations
        /// </summary>
        public const string FormatErrorMessage = "The format is invalid.";

        /// <summary>
        /// Error message used for required validation errors.
        /// </summary>
        public const string RequiredErrorMessage = "This field is required.";

        /// <summary>
        /// Error message for invalid numeric format of a field
        /// </summary>
        public const string InvalidNumericFormatErrorMessage = "Invalid numeric format.";

        /// <summary>
        /// Error message for an invalid range
        /// </summary>
        public const string InvalidNumericValueErrorMessage = "Invalid numeric value.";

        /// <summary>
        /// When save erorr happen message
        /// </summary>
        public const string SavingDataErrorMessage = "Error while saving data. Please see logs for details.";

        /// <summary>
        /// When delete error happens message
        /// </summary>
        public const string DeletingDataErrorMessage = "Error while deleting data. Please see logs for details.";

        /// <summary>
        /// When tab error occurs
        /// </summary>
        public const string TabErrorMessage = "Validation error. Please correct issues on all highlighted " +
                                  "tabs and then save your changes again.";

        /// <summary>
        /// Regular expression string representation for decimal
        /// </summary>
        public const string DecimalFormatRegEx = @"^[-]?\d+(\.\d+)?$";

        /// <summary>
        /// regular expression string representation for integers
        /// </summary>
        public const string IntegerFormatRegEx = @"^[-]?\d+$";

        /// <summary>
        /// String to display count of filtered records 
        /// </summary>
        public const string DataTableCount = "showing <span class='shownRecCount em'></span>.";

        /// <summary>
        /// regular expression string represenation
        /// </summary>
        public const string DateRegEx = @"^(19|20)\d\d[- /.](0[1-9]|1[012])[- /.](0[1-9]|[12][0-9]|3[01])$";

        /// <summary>
        /// Error message for invalid date format
        /// </summary>
        public const string DateFormatErrorMessage = "Invalid date format.";

        /// <summary>
        /// Key used to lookup page on the view model
        /// </summary>
        public const string PageKey = "PageKey";

        /// <summary>
        /// Key used to lookup monthly totals enable on the view model
        /// </summary>
        public const string EnableMonthlyThroughputTotals = "app.enable.monthly.throughput.totals";

        /// <summary>
        /// Key use to sin the id in hidden field to check if there were updates in page redirected back
        /// </summary>
        public const string LastDocumentId = "LastDocumentId";

        /// <summary>
        /// Key used to lookup enable regulatory program in on the view model
        /// </summary>
        public const string EnableRegulatoryProgramIn = "app.enable.regulatory.program.in";

        /// <summary>
        /// Key used to determine if enable regulatory program 
        /// should be captured on emission unit or unit process.
        /// </summary>
        public const string EnableRegulatoryProgramInEmissionUnit = "emissionUnit";
        /// <summary>
        /// Configured value meaning regulatory programs are captured on the unit process; compared
        /// with the setting stored under EnableRegulatoryProgramIn.
        /// </summary>
        public const string EnableRegulatoryProgramInUnitProcess = "unitProcess";

        /// <summary>
        /// Key used to determine if use emission unit control approach list
        /// verses unit process.
        /// </summary>
        public const string UseEmissionUnitControlApproach = "app.use.emission.unit.control.approach";

        /// <summary>
        /// Key used to lookup page fields dictionary on the view model
        /// </summary>
        public const string PageFieldsKey = "PageFields";

        /// <summary>
        /// Key used to lookup a identifier type on the view model
        /// </summary>
        public const string IdentifierTypeKey = "IdentifierType";

        /// <summary>
        /// Key used to lookup a user subscription agreement message.
        /// </summary>
        public const string UserSubscriberAgreementMessage = "user.subscriber.agreement";

        /// <summary>
        /// Key used to lookup a app home welcome text.
        /// </summary>
        public const string AppHomeWelcomeTxt = "app.home.welcome.text";

        /// <summary>
        /// Key used to lookup download/Register textbox text.
        /// </summary>
        public const string AppHomeDownloadTxt = "app.home.register.text";

        /// <summary>
        /// Key used to lookup a app home download from the node text.
        /// </summary>
        public const string DownloadTxt = "app.downloadfroms.text";

        /// <summary>
        /// Key used to lookup a manager app home welcome text.
        /// </summary>
        public const string AppManagerHomeWelcomeTxt = "app.managerhome.welcome.text";

        /// <summary>
        /// Key to define whether fields on a process emission
        /// are fields that are considered to be confidential
        /// business information or not.
        /// </summary>
        public const string UseProcessIsCbi = "app.use.process.is.cbi";

        /// <summary>
        /// Key used to lookup props for the node end point.
        /// </summary>
        public const string NodeEndpointUrl = "node.endpoint.url";
        /// <summary>
        /// Property key naming the user for the node endpoint.
        /// </summary>
        public const string NodeEndpointUsername = "node.endpoint.username";
        /// <summary>
        /// Property key under which the node password is configured; the value lives in the
        /// properties file, not here.
        /// </summary>
        public const string NodeEndpointPassword = "node.endpoint.password";
        /// <summary>
        /// Property key for the node organization.
        /// </summary>
        public const string NodeOrganization = "node.organization";
        /// <summary>
        /// Property key for the node type.
        /// </summary>
        public const string NodeType = "node.type";
        /// <summary>
        /// Property key for the folder that holds node attachments.
        /// </summary>
        public const string NodeAttachmentFolderPath = "node.attachment.folder.path";

        /// <summary>
        /// Property key for the facility tab tooltip.
        /// </summary>
        public const string AppReportFacilityTooltip = "app.report.facility.tooltip";
        /// <summary>
        /// Property key for the release points tab tooltip.
        /// </summary>
        public const string AppReportReleasepointsTooltip = "app.report.releasepoints.tooltip";
        /// <summary>
        /// Property key for the control devices tab tooltip.
        /// </summary>
        public const string AppReportControldevicesTooltip = "app.report.controldevices.tooltip";
        /// <summary>
        /// Property key for the emission units tab tooltip.
        /// </summary>
        public const string AppReportEmissionunitsTooltip = "app.report.emissionunits.tooltip";
        /// <summary>
        /// Property key for the unit processes tab tooltip.
        /// </summary>
        public const string AppReportUnitprocessesTooltip = "app.report.unitprocesses.tooltip";
        /// <summary>
        /// Property key for the process emissions tab tooltip.
        /// </summary>
        public const string AppReportProcessemissionsTooltip = "app.report.processemissions.tooltip";
        /// <summary>
        /// Property key for the report attachments tab tooltip.
        /// </summary>
        public const string AppReportReportAttachmentsTooltip = "app.report.reportattachments.tooltip";
        /// <summary>
        /// Property key for the maximum number of autocomplete results.
        /// </summary>
        public const string AppAutocompleteResultsSize = "app.autocomplete.results.size";

        /// <summary>
        /// Property key naming the database provider; pair it with AppConnectionString.
        /// </summary>
        public const string AppDataProvider = "data.provider";

        /// <summary>
        /// Setup for the connection to the database
        /// </summary>
        public const string AppConnectionString = "data.connection";

        /// <summary>
        /// Setup for the ability to edit the scc
        /// </summary>
        public const string CanEditScc = "app.can.edit.scc";

        /// <summary>
        /// setup for the flag to check user profile validations
        /// </summary>
        public const string UserProfileInvalidMessage = "user.profile.invalid";

        /// <summary>
        /// Properties file setting to allow display of detailed exceptions.
        /// </summary>
        public const string EnableDetailedErrorMessages = "enable.detailed.error.message";

        /// <summary>
        /// Properties file setting for releasepoint cannot delete of detailed exceptions.
        /// </summary>
        public const string PublicReleasePointCannotDeleteMessage = "public.releasepoint.cannot.delete.message";

        /// <summary>
        /// Properties file setting for releasepoint cannot delete of detailed exceptions.
        /// </summary>
        public const string AgencyReleasePointCannotDeleteMessage = "agency.releasepoint.cannot.delete.message";

        /// <summary>
        /// Property key for the message shown when a control device cannot be deleted, as when
        /// IControlDeviceData.CanDelete returns false.
        /// </summary>
        public const string AgencyControlDeviceCannotDeleteMessage = "agency.controldevice.cannot.delete.message";

        /// <summary>
        /// Property key for the message shown when an emission unit cannot be deleted.
        /// </summary>
        public const string AgencyEmissionUnitCannotDeleteMessage = "agency.emissionunit.cannot.delete.message";

        /// <summary>
        /// Property key for the message shown when a unit process cannot be deleted.
        /// </summary>
        public const string AgencyUnitProcessCannotDeleteMessage = "agency.unitprocess.cannot.delete.message";

        /// <summary>
        /// View key, not a properties-file key.
        /// </summary>
        public const string ToggleInfo = "ToggleInfo";

        /// <summary>
        /// The default amount of entires a paginated list should show.
        /// </summary>
        public const string DefaultPageSize = "default.list.page.size";
        
        /// <summary>
        /// Setup property for FIPS code
        /// </summary>
        public const string AppFipsStateCode = "app.fips.state.code";

        /// <summary>
        /// Setup property for EIS Submission Id
        /// </summary>
        public const string EisSubmissionId = "eis.submission.id";

        /// <summary>
        /// Invalid reset password token
        /// </summary>
        public const string InvalidResetPasswordToken = "invalid.reset.password.token";


        #endregion
    }
}
