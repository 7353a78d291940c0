using System.Collections.Generic;

namespace Chronos
{
    /// <summary>
    /// Interface provider for web API access.
    /// </summary>
    public interface IAPIProvider
    {
        /// <summary>
        /// Executes a GET API call and gets (returns) the expected data entity type.
        /// </summary>
        /// <typeparam name="TResultObject">The expected data entity type.</typeparam>
        /// <param name="url">URL to use as endpoint.</param>
        /// <param name="headers">header-data, which must be sended to the endpoint.</param>
        /// <returns>An entity of the expected type (or null in case of an error).</returns>
        TResultObject Get<TResultObject>(string url, Dictionary<string, string> headers) where TResultObject : class, new();

        /// <summary>
        /// Executes a POST API call and gets (returns) the expected data entity type.
        /// </summary>
        /// <typeparam name="TResultObject">The expected data entity type.</typeparam>
        /// <param name="url">URL to use as endpoint.</param>
        /// <param name="body">Body-data (JSON object) which must be sended to the endpoint.</param>
        /// <returns>An entity of the expected type (or null in case of an error).</returns>
        TResultObject Post<TResultObject>(string url, string body = "") where TResultObject : class, new();

        /// <summary>
        /// Uploads a file to the passed URL.
        /// </summary>
        /// <typeparam name="TResultObject">The expected data entity type.</typeparam>
        /// <param name="url">URL to use as endpoint.</param>
        /// <param name="filecontent">File content (byte array) which must be sended to the endpoint.</param>
        TResultObject Upload<TResultObject>(string url, byte[] filecontent) where TResultObject : class, new();
    }
}
