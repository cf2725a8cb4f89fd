/*
 * Immutable retry settings: the constructor sets each get-only property once.
 */
namespace Dorrivan.Libs.App.Communication.Contracts
{
    public class PolicyConfiguration
    {
        /// <summary>
        /// The defaults of 30 retries, a 1000 ms sleep and a 10000 ms timeout are the same as the
        /// defaults of ConnectAndRequestDevicesWithWaitAndRetry.
        /// </summary>
        public PolicyConfiguration(int retryCount = 30, int sleepDurationInMs = 1000, int timeoutInMs = 10000, bool answerExpected = true)
        {
            RetryCount = retryCount;
            SleepDurationInMs = sleepDurationInMs;
            TimeoutInMs = timeoutInMs;
            AnswerExpected = answerExpected;
        }

        public int RetryCount { get; }
        public int SleepDurationInMs { get; }
        public int TimeoutInMs { get; }
        public bool AnswerExpected { get; }
    }
}
