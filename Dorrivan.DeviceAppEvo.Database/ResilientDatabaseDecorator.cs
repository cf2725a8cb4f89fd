/*
 * Decorates an IDatabase so that opening and closing the connection run through a Polly policy,
 * which DatabaseModule configures to retry SQLite lock and busy errors.
 */
namespace Dorrivan.DeviceAppEvo.Database
{
    using System.Threading.Tasks;
    using Polly;
    using SQLite;

    /// <summary>
    /// Wraps an <see cref="IDatabase"/> and retries connection handling according to a policy.
    /// </summary>
    internal class ResilientDatabaseDecorator : IDatabase
    {
        private readonly IDatabase _decoratedDatabaseInstance;

        private readonly Policy _exceptionPolicy;

        public ResilientDatabaseDecorator(IDatabase decoratedDatabaseInstance, Policy exceptionPolicy)
        {
            _decoratedDatabaseInstance = decoratedDatabaseInstance;
            _exceptionPolicy = exceptionPolicy;
        }

        public SQLiteConnection GetConnection()
        {
            // The method group is invoked anew on each attempt, so a retry calls the wrapped
            // GetConnection again.
            return _exceptionPolicy.Execute<SQLiteConnection>(_decoratedDatabaseInstance.GetConnection);
        }

        /// <summary>
        /// Existence checks bypass the policy and go straight to the wrapped database.
        /// </summary>
        public Task<bool> ExistsAsync()
        {
            return _decoratedDatabaseInstance.ExistsAsync();
        }

        public void CloseConnection()
        {
            _exceptionPolicy.Execute(_decoratedDatabaseInstance.CloseConnection);
        }
    }
}
