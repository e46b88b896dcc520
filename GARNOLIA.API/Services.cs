/*
 * Checks every data library and document library returned by Modules, passing each one the expiry
 * span from GARNOLIAAPIConsts. Run starts ServicesWork asynchronously, so the request that calls
 * it does not wait. ServicesWork lets one run proceed at a time through the isWork flag and a
 * lock, logs any exception and clears the flag. ScheduledCheckDataBases acts only when the
 * configured interval has passed since the last check, or when forced.
 */
namespace GARNOLIA.API
{
    using System;

    using GARNOLIA.DataBase;


    public class Services
    {
        private delegate void ServicesDelegate();

        private static object _lock = new object();
        private static bool isWork = false;

        private static DateTime LastCheckDataBase = DateTime.MinValue;

        public static void Run()
        {
            ServicesDelegate servicesStart = new ServicesDelegate(ServicesWork);
            // BeginInvoke runs the work on a thread-pool thread with no callback, so exceptions
            // are caught and logged inside ServicesWork.
            servicesStart.BeginInvoke(null, null);
        }

        private static void ServicesWork()
        {
            // The unlocked check lets concurrent callers return at once while a run is active. The
            // second check inside the lock stops a caller that waited on the lock from starting
            // another run.
            if (!isWork)
            {
                lock (_lock)
                {
                    if (!isWork)
                    {
                        isWork = true;
                        try
                        {
                            ScheduledCheckDataBases();
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Services error", ex);
                        }
                        finally
                        {
                            isWork = false;
                        }
                    }
                }
            }
        }

        public static void ScheduledCheckDataBases(bool force = false)
        {
            if (IsNeedCheckDataBases() || force)
            {
                // The timestamp is set before the check runs, so a failing check still waits a
                // full interval. Because the field starts at MinValue, the first call always
                // checks.
                LastCheckDataBase = DateTime.Now;

                CheckDataBases();
            }
        }

        private static bool IsNeedCheckDataBases()
        {
            return DateTime.Now - LastCheckDataBase > GARNOLIAAPIConsts.SCHEDULED_CHECK_DATABASES_TIMESPAN;
        }

        private static void CheckDataBases()
        {
            CheckDataBases(GARNOLIAAPIConsts.EXPIRED_ITEMS_TIME_SPAN);
        }

        private static void CheckDataBases(TimeSpan expiredTimeSpan)
        {
            //all lists

            IDataLibraryAccess[] allDataBaseData = Modules.GetAllDataLibraryes();

            CheckDataBasesData(allDataBaseData, expiredTimeSpan);

            //all Document libraries

            IDocumentLibraryAccess[] allDataBaseDocument = Modules.GetAllDocumentLibraryes();

            CheckDataBasesDocuments(allDataBaseDocument, expiredTimeSpan);
        }

        private static void CheckDataBasesData(IDataLibraryAccess[] allDataBaseData, TimeSpan expiredTimeSpan)
        {
            foreach (IDataLibraryAccess library in allDataBaseData)
            {
                library.DataAdapter.AllData.CheckAllDataItems(expiredTimeSpan);
            }
        }

        private static void CheckDataBasesDocuments(IDocumentLibraryAccess[] allDataBaseDocument, TimeSpan expiredTimeSpan)
        {
            foreach (IDocumentLibraryAccess library in allDataBaseDocument)
            {
                library.CheckFiles(expiredTimeSpan);
            }
        }
    }
}
