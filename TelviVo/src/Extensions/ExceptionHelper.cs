using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.DataAccess.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Writes the exception to the debug log and reports it, as the catch blocks elsewhere do.
        /// </summary>
        public static void ManageException(this Exception ex)
        {
            Debug.WriteLine(ex);
            var properties = new Dictionary<string, string> {
                { "Analytics Message", $"Exception: {ex.Message}" }
            };
            Crashes.TrackError(ex, properties);
        }
    }
}
