/*
 * Carries one error-log entry for JSON transfer. Each property is mapped by JsonProperty to a
 * camel-case key, so the serialized names differ from the C# property names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace cspMiddleware.Dto
{
    public class SaveErrorLogDto
    {
        [JsonProperty("ykiho")]
        public string Ykiho { get; set; }

        [JsonProperty("computerName")]
        public string ComputerName { get; set; }

        [JsonProperty("moduleName")]
        public string ModuleName { get; set; }

        [JsonProperty("logLevel")]
        public string LogLevel { get; set; }

        [JsonProperty("exceptionType")]
        public string ExceptionType { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("stackTrace")]
        public string StackTrace { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>
        /// Holds free-form extra fields. Because the values are typed as object, Newtonsoft
        /// serializes each one by its runtime type.
        /// </summary>
        [JsonProperty("additionalData")]
        public Dictionary<string, object> AdditionalData { get; set; }

        [JsonProperty("clientVersion")]
        public string ClientVersion { get; set; }


    }
}
