namespace GooglePlayGames.BasicApi
{
    public class CommonTypesUtil
    {
        /// <summary>Determines whether the status code is a success.</summary>
        /// <returns><c>true</c> if the status is considered a success; otherwise, <c>false</c>.</returns>
        /// <param name="status">Status.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive codes count as success; zero and negatives are failures.
            return status > 0;
        }
    }
}
