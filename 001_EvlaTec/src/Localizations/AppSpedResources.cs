/*
 * Gives read-only static text properties for fixed resource keys. Every property reads through one
 * shared ResourceManager, which is created on first use, and uses the Culture set on this class.
 * No value is cached: each read looks the text up again, so a change of Culture shows on the next
 * read. The properties raise no change notification.
 */
using System.Globalization;
using System.Resources;

namespace EvlaTec.Localizations
{
    /// <summary>
    /// Strongly typed access to the texts in AppSpedResources.resx and its language files.
    /// </summary>
    public class AppSpedResources
    {
        /// <summary>
        /// Shared by every property and created only once, on first use, by the ResourceManager
        /// getter.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// Every member is static, so callers never need an instance; the internal constructor
        /// keeps other assemblies from making one.
        /// </summary>
        internal AppSpedResources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                // Created on first use, so nothing is loaded until a text or the manager itself is
                // requested.
                if (_resourceManager == null)
                {
                    // The base name must match the embedded resource's name in this assembly; the
                    // language files are found through the same name. A culture with no entry
                    // falls back to the neutral resources.
                    _resourceManager = new ResourceManager("EvlaTec.Localizations.AppSpedResources", typeof(AppSpedResources).Assembly);
                }

                return _resourceManager;
            }
        }

        /// <summary>
        /// The culture the texts are read in; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// ResourceManager.GetString returns null for a key that no resource file contains, and the
        /// properties pass that null on to the caller.
        /// </summary>
        public static string ApplicationTitle => ResourceManager.GetString("ApplicationTitle", Culture);
        public static string ClearEventsGroupPrompt => ResourceManager.GetString("ClearEventsGroupPrompt", Culture);
        public static string ConnectionTestSuccessfulAlert => ResourceManager.GetString("ConnectionTestSuccessfulAlert", Culture);
        public static string ConnectionTestUnsuccessfulAlert => ResourceManager.GetString("ConnectionTestUnsuccessfulAlert", Culture);
        public static string CorrentLocationSendingFailure => ResourceManager.GetString("CorrentLocationSendingFailure", Culture);
        public static string CurrentLocationSended => ResourceManager.GetString("CurrentLocationSended", Culture);
        public static string Information => ResourceManager.GetString("Information", Culture);
        public static string NotAuthorizedErrorMessage => ResourceManager.GetString("NotAuthorizedErrorMessage", Culture);
        public static string OK => ResourceManager.GetString("OK", Culture);
        public static string ServiceGeneralFaultErrorMessage => ResourceManager.GetString("ServiceGeneralFaultErrorMessage", Culture);
        public static string StatusValidationMainMessageText => ResourceManager.GetString("StatusValidationMainMessageText", Culture);
        public static string StatusValidationMessageExactPhotoCountIsRequiredText => ResourceManager.GetString("StatusValidationMessageExactPhotoCountIsRequiredText", Culture);
        public static string StatusValidationMessagePhotoRequiredText => ResourceManager.GetString("StatusValidationMessagePhotoRequiredText", Culture);
        public static string StatusValidationMessageSignatureRequredText => ResourceManager.GetString("StatusValidationMessageSignatureRequredText", Culture);
        public static string StatusValidationMessageStatusNotSelected => ResourceManager.GetString("StatusValidationMessageStatusNotSelected", Culture);
        public static string UploadEventsGroupFailAlert => ResourceManager.GetString("UploadEventsGroupFailAlert", Culture);
        public static string UploadEventsGroupPrompt => ResourceManager.GetString("UploadEventsGroupPrompt", Culture);
        public static string UploadEventsGroupSuccessAlert => ResourceManager.GetString("UploadEventsGroupSuccessAlert", Culture);
        public static string WorkflowStatusMessagesTitleText => ResourceManager.GetString("WorkflowStatusMessagesTitleText", Culture);
    }
}
