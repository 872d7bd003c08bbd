// Stand-in for the maker's licence check (RT_CoreUi.Services.StartupValidation), which validates the licence
// against the maker's web service. That service cannot be reached here, so the check always refuses: the
// program's start ends at its message. It contacts no server, makes no key, and nothing changes its answer.
using System.Threading.Tasks;
using EntityServices.Models;
using EntityServices.Services;
using IdeaBlade.Persistence;
using RT2_5.Models.Unmapped;

namespace RT_CoreUi.Services
{
    public static class StartupValidation
    {
        /// <summary>The message of the refusal.</summary>
        public const string RefusalMessage = "The licence could not be validated. QB Desktop Link will close.";

        /// <summary>Always answers: do not continue, show RefusalMessage. (The two flags' meaning is not shown by the caller.)</summary>
        public static Task<StartupResult> RunStartupProcess(string webApiUri, string licenseDir, string key, string encryptionKey,
            bool option1, bool option2, LoggingService logger, ExCoreInfo exCoreInfo, QueryStrategy queryStrategy)
        {
            logger?.LogWarning("RunStartupProcess", "Licence not validated: the licence service is not available", exCoreInfo?.LoggingLevel);
            return Task.FromResult(new StartupResult
            {
                Log = "Licence not validated",
                Continue = false,
                ShowMessage = true,
                MessageToShow = RefusalMessage,
            });
        }
    }
}
