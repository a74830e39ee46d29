/*
 * Sends each request as a POST to BASE_ENDPOINT/{endpoint} with a 10 second timeout. When the
 * first response is not a success, it logs in again with Settings.User and retries once, except
 * for login requests. A string result is the raw body, and any other type is deserialized with
 * Json.NET. Any failure returns default: an error status (with an optional message), a
 * cancellation (which also turns LocalService emergency mode on) or another exception (with an
 * optional message). A successful result turns emergency mode off.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Models.Http.Request;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using Newtonsoft.Json;

namespace ZalteDor.Services
{
    /// <inheritdoc cref="HttpClient" />
    public class NetworkService : HttpClient, INetworkService
    {
        /// <summary>
        /// Read once when the type initializes, from the ZALTEDOR_ENDPOINT environment variable,
        /// with a built-in fallback when it is unset.
        /// </summary>
        private static readonly string BASE_ENDPOINT = Environment.GetEnvironmentVariable("ZALTEDOR_ENDPOINT") ?? "https://gateway.example:8092";
        /// <summary>
        /// Set by LoginService after an offline login succeeds and shared through the process.
        /// </summary>
        public static bool LoginOffline;

        /// <inheritdoc />
        public NetworkService() => Timeout = TimeSpan.FromSeconds(10);

        private async Task<HttpResponseMessage> Post<T>(T item, string url)
        {
            // Serialized with Json.NET and sent as a UTF-8 application/json body.
            StringContent content = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await PostAsync(url, content);
        }
        
        private async Task<HttpResponseMessage> Post(string url)
        {
            // Requests without a payload are still sent as POST, with no body.
            return await PostAsync(url, null);
        }
        
        public async Task TryLogin()
        {
            LoginRequest loginRequest = new(Settings.User);
            // The response is discarded, and an exception here reaches the calling Get's catch
            // blocks.
            await Post(loginRequest, $"{BASE_ENDPOINT}/login");
        }

        /// <inheritdoc />
        public async Task<ResultType> Get<ResultType>(Endpoints endpoint, bool showError = false)
        {
            try
            {
                // The endpoint enum is formatted by name, so Endpoints.login becomes ".../login".
                var response = await Post($"{BASE_ENDPOINT}/{endpoint}");

                if (!response.IsSuccessStatusCode)
                {
                    // Only one retry is made, and its result is used whether or not it succeeds.
                    await TryLogin();
                    
                    await Task.Delay(100);
                    response = await Post($"{BASE_ENDPOINT}/{endpoint}");
                }

                
                // The body is read even on failure so IsError can show the server's own error
                // text.
                string json = await response.Content.ReadAsStringAsync();
                
                if (IsError(response, json, showError))
                {
                    return default;
                }
                
                // A string result skips JSON so the raw body is returned unchanged.
                if (IsString<ResultType>())
                {
                    LocalService.DisableEmergencyMode();
                    return (ResultType)(object)json;
                }

                // A JSON error throws into the general catch, which returns default and leaves
                // emergency mode unchanged.
                var result = JsonConvert.DeserializeObject<ResultType>(json);

                LocalService.DisableEmergencyMode();

                return result;
            }
            catch (OperationCanceledException)
            {
                // Cuando se cierra la app estando pendiente una respuesta, el task se cancela y devuelve este error.
                LocalService.EnableEmergencyMode();

                // HttpClient reports its Timeout as a TaskCanceledException, so a 10 second
                // timeout also ends here and turns emergency mode on.
                return default;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseContentPage.ShowMessage(ex.Message);
                }

                return default(ResultType);
            }
        }

        /// <inheritdoc />
        public async Task<ResultType> Get<ResultType, RequestType>(RequestType request, Endpoints endpoint,
            bool showError = false)
        {
            try
            {
                HttpResponseMessage response = await Post(request, $"{BASE_ENDPOINT}/{endpoint}");

                // Login requests skip the retry, so credentials under test are never replaced by
                // the stored Settings.User.
                if (!response.IsSuccessStatusCode && !IsLogin<RequestType>())
                {
                    await TryLogin();
                    
                    await Task.Delay(100);
                    
                    response = await Post(request, $"{BASE_ENDPOINT}/{endpoint}");
                }
                
                
                string json = await response.Content.ReadAsStringAsync();
                
                if (IsError(response, json, showError))
                {
                    return default;
                }
                
                if (IsString<ResultType>())
                {
                    LocalService.DisableEmergencyMode();
                    return (ResultType)(object)json;
                }
                
                var result = JsonConvert.DeserializeObject<ResultType>(json);

                LocalService.DisableEmergencyMode();

                return result;
            }
            catch (OperationCanceledException)
            {
                //cuando se cierra la app estando pendiente una respuesta, el task se cancela y devuele este error.
                LocalService.EnableEmergencyMode();

                return default;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseContentPage.ShowMessage(ex.Message);
                }

                return default;
            }
        }

        /// <summary>
        /// Returns false only for a success status. On failure it shows a message only when
        /// showErrors is true: the body when it is non-empty, otherwise a text chosen by status.
        /// For example, an empty 404 shows "User not found (Code 404)" and an empty 400 shows "Bad
        /// response (Code BadRequest)".
        /// </summary>
        private static bool IsError(HttpResponseMessage response, string json, bool showErrors)
        {
            if (response.IsSuccessStatusCode)
            {
                return false;
            }

            if (!showErrors)
            {
                return true;
            }

            BaseContentPage.ShowMessage(string.IsNullOrEmpty(json)
                ? response.StatusCode switch
                {
                    HttpStatusCode.Unauthorized => "Incorrect username or password",
                    HttpStatusCode.NotFound => "User not found (Code 404)",
                    HttpStatusCode.Forbidden => "User is not authorized to connect (Code 403)",
                    HttpStatusCode.Conflict => "Company exists, but its license does not allow connections. (Code 409)",
                    HttpStatusCode.InternalServerError => "Internal Server error (Code 500)",
                    HttpStatusCode.ServiceUnavailable => "Service unavailable (Code 503), try later",
                    _ => $"Bad response (Code {response.StatusCode})"
                }
                : json);

            return true;
        }

        private static bool IsString<T>()
        {
            return typeof(T) == typeof(string);
        }

        private static bool IsLogin<T>()
        {
            // Used to recognize login calls so they are not retried after a re-login.
            return typeof(T) == typeof(LoginRequest);
        }
    }
}
