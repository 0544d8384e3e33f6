/*
 * Counts and inserts rows in a TrialActivations table over MySQL. Each call opens its own
 * connection from the connection string in the DIMIQ_CLOUD_DB environment variable and disposes it
 * when done. The lookup matches on the email stored in the current user's registry settings
 * through AppSettings, while the insert takes its email from the caller.
 */
using MySqlConnector;
using System;
using System.Threading.Tasks;

namespace DimIQ.AppSettingsDB
{
    /// <summary>
    /// The cloud record of trial activations, in the database that DIMIQ_CLOUD_DB connects to
    /// (schema in CloudAppSettings.sql).
    /// </summary>
    public static class CloudAppSettings
    {
        public static async Task<bool> HasUserPreviouslyActivatedTrial()
        {
            string userEmail = AppSettings.GetRegValueString("UserEmail", false);

            using (MySqlConnection connection = await OpenAsync())
            using (MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM TrialActivations WHERE UserEmail = @UserEmail", connection))
            {
                // The email travels as a parameter, not spliced into the SQL text, so quotes in it
                // cannot change the query.
                command.Parameters.AddWithValue("@UserEmail", userEmail);
                // ExecuteScalarAsync hands back the COUNT boxed as an object; Convert.ToInt64
                // accepts any numeric type, and any count above zero means the email has activated
                // a trial before.
                return Convert.ToInt64(await command.ExecuteScalarAsync()) > 0;
            }
        }

        public static async Task LogTrialActivationAsync(string appName, string userEmail)
        {
            using (MySqlConnection connection = await OpenAsync())
            using (MySqlCommand command = new MySqlCommand("INSERT INTO TrialActivations (AppName, UserEmail) VALUES (@AppName, @UserEmail)", connection))
            {
                command.Parameters.AddWithValue("@AppName", appName);
                command.Parameters.AddWithValue("@UserEmail", userEmail);
                await command.ExecuteNonQueryAsync();
            }
        }

        private static async Task<MySqlConnection> OpenAsync()
        {
            MySqlConnection connection = new MySqlConnection(Environment.GetEnvironmentVariable("DIMIQ_CLOUD_DB"));
            // The connection is opened before it is returned, so callers only need to wrap it in
            // using.
            await connection.OpenAsync();
            return connection;
        }
    }
}
