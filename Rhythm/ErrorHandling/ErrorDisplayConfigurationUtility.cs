/*
 * Gets the error display settings and never throws. It tries the settings store first. If that
 * throws, it reads a JSON file under App_Data/Config in the application base directory. It falls
 * back to ErrorDisplayConfiguration.Default when the file is empty, holds JSON null, or cannot be
 * read or parsed.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// The error display configuration utility.
    /// </summary>
    public class ErrorDisplayConfigurationUtility
    {

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns>The <see cref="ErrorDisplayConfiguration"/></returns>
        public static ErrorDisplayConfiguration GetConfiguration(IContext context)
        {
            try
            {
                // Any exception here, whether from resolving the manager or from parsing the
                // stored JSON, leads to the file fallback; a null result is returned as is.
                return Configuration.SettingManager.Default.Get<ErrorDisplayConfiguration>(context);
            }
            catch (Exception)
            {
                try
                {
                    var path = Path.Combine(AppDomainEx.CurrentDomain.BaseDirectory, "App_Data", "Config", "ErrorDisplayConfiguration.slave.json");
                    var text = File.ReadAllText(path);

                    if (string.IsNullOrEmpty(text))
                    {
                        return ErrorDisplayConfiguration.Default;
                    }

                    // A file containing the JSON literal null deserializes to null, which the ??
                    // turns into Default.
                    return JsonConvert.DeserializeObject<ErrorDisplayConfiguration>(text) ?? ErrorDisplayConfiguration.Default;
                }
                catch (Exception)
                {
                    // A missing file or bad JSON also gives Default.
                    return ErrorDisplayConfiguration.Default;
                }
            }
        }
    }
}
