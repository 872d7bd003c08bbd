using System;
using EntityServices.Models;
using EntityServices.Services;
using IdeaBlade.Persistence;
using RT2_5.Models;

namespace RT_QbDesktopLink
{
    /// <summary>
    /// Holds the one persistence manager of the program, with the company and inventory group that
    /// startup found for the licence, and the save and connection helpers every part uses.
    /// </summary>
    public sealed class GlobalPM
    {
        /// <summary>
        /// Lazy defers creation until Instance is first read. Nothing here touches the database, so
        /// Instance can be read before the persistence manager exists (startup and last-chance logging).
        /// </summary>
        private static readonly Lazy<GlobalPM> lazy = new Lazy<GlobalPM>(() => new GlobalPM());

        public static GlobalPM Instance => lazy.Value;

        /// <summary>
        /// Null until startup creates it (InitializePersistanceManager).
        /// </summary>
        public PersistenceManager PersistenceManager { get; set; }

        /// <summary>
        /// Set by the Load handler; CompanyCode is taken from it, 0 while it is unset.
        /// </summary>
        public CompanyInfo CompanyInfo { get; set; }

        /// <summary>
        /// Set by the Load handler; InvGroupId is taken from it, 0 while it is unset.
        /// </summary>
        public InvGroup InvGroup { get; set; }

        public long CompanyCode => CompanyInfo == null || CompanyInfo.IsNullEntity ? 0 : CompanyInfo.CompanyCode;

        public long InvGroupId => InvGroup == null || InvGroup.IsNullEntity ? 0 : InvGroup.InvGroupId;

        /// <summary>
        /// Handed to the logger and the outside helpers; it carries the logging level from the settings.
        /// </summary>
        public ExCoreInfo ExCoreInfo { get; } = new ExCoreInfo { LoggingLevel = Properties.Settings.Default.LoggingLevel };

        /// <summary>
        /// The result of the last CheckIsConnected.
        /// </summary>
        public bool IsConnected { get; private set; }

        private GlobalPM()
        {
        }

        /// <summary>
        /// Refreshes IsConnected from the persistence manager and returns the state as text for the log.
        /// </summary>
        public string CheckIsConnected()
        {
            if (PersistenceManager == null)
            {
                IsConnected = false;
                return "No PersistenceManager";
            }

            IsConnected = PersistenceManager.IsConnected;
            return IsConnected ? "PersistenceManager Connected" : "PersistenceManager Not Connected";
        }

        /// <summary>
        /// Reads the data source first while connected; offline the normal strategy answers from the cache.
        /// </summary>
        public QueryStrategy GetQueryStrategy()
        {
            CheckIsConnected();
            return IsConnected ? QueryStrategy.DataSourceThenCache : QueryStrategy.Normal;
        }

        /// <summary>
        /// Saves every pending change held by the persistence manager.
        /// </summary>
        public SaveResult SaveChanges()
        {
            return SaveChanges(1);
        }

        /// <summary>
        /// Saves every pending change, trying up to attempts times while a save fails.
        /// </summary>
        public SaveResult SaveChanges(int attempts)
        {
            SaveResult result = null;
            for (int attempt = 1; attempt <= Math.Max(1, attempts); attempt++)
            {
                CheckIsConnected();
                result = PersistenceManager.SaveChanges();
                if (result?.Ok == true)
                {
                    break;
                }

                LoggingService.Instance.LogWarning(nameof(SaveChanges), $"Save attempt {attempt} failed: {result?.Exception?.Message}", ExCoreInfo.LoggingLevel);
            }

            return result;
        }

        /// <summary>
        /// Saves only the listed entities. A failure is logged and reported in the result rather than
        /// thrown; ConnectionLostDurringSave tells whether the connection was gone after a failed save.
        /// </summary>
        public SaveResultWrapper SaveEntitesSafely(EntityList<Entity> entities, LoggingService logger, string loggingLevel)
        {
            var wrapper = new SaveResultWrapper();
            try
            {
                wrapper.SaveResult = PersistenceManager.SaveChanges(entities);
                if (wrapper.SaveResult?.Exception != null)
                {
                    logger.LogException(wrapper.SaveResult.Exception, ExCoreInfo);
                }
            }
            catch (Exception ex)
            {
                logger.LogException(ex, ExCoreInfo);
            }

            if (wrapper.SaveResult?.Ok != true)
            {
                CheckIsConnected();
                wrapper.ConnectionLostDurringSave = !IsConnected;
                logger.LogWarning(nameof(SaveEntitesSafely), $"Save of {entities?.Count ?? 0} entities failed. Connected: {IsConnected}", loggingLevel);
            }

            return wrapper;
        }
    }
}
