/*
 * Stores, deletes and reads seal checks through a connection taken from the injected database,
 * converting each SealCheck to and from a SealCheckDataObject row. Every call asks the database
 * for a connection again rather than keeping one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Database.SealChecks
{
    /// <summary>
    ///     Provides functions for persisting seal-check-related information.
    /// </summary>
    internal class SealCheckRepository : ISealCheckRepository
    {
        private readonly IDatabase _database;

        /// <summary>
        /// The dependency name picks which IDatabase registration Unity injects here.
        /// </summary>
        public SealCheckRepository([Dependency("DataDatabase")] IDatabase database)
        {
            _database = database;
        }

        public void AddSealCheck(SealCheck sealCheck)
        {
            var connection = _database.GetConnection();
            var dataObject = SealCheckDataObject.FromSealCheck(sealCheck);
            connection.Insert(dataObject);
        }

        public void DeleteSealCheck(SealCheck sealCheck)
        {
            var connection = _database.GetConnection();
            // Rows are matched by Id alone, so other fields of the passed check play no part.
            connection.Table<SealCheckDataObject>().Delete(dataObject => dataObject.Id == sealCheck.Id);
        }

        public Task<IEnumerable<SealCheck>> GetAllSealChecksAsync()
        {
            // The query runs on the calling thread before the completed task is returned.
            return Task.FromResult(GetAllSealChecks());
        }

        private IEnumerable<SealCheck> GetAllSealChecks()
        {
            var connection = _database.GetConnection();
            var query = connection.Table<SealCheckDataObject>();
            // Converting into a list reads every row now, not lazily after returning.
            var sealChecks = new List<SealCheck>();
            foreach (var dataObject in query)
            {
                sealChecks.Add(dataObject.ToSealCheck());
            }
            return sealChecks;
        }
    }
}
