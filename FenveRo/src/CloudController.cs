/*
 * Wraps a cloud API behind static, blocking calls that log in and read accounts, statuses,
 * machines, projects, cut files, project parts and project files, and that create, update or
 * delete some of them. Login state lives in the shared static token and token_expiration fields.
 * CheckCredentials fills these fields from a JWT, and the request methods log in first when the
 * token is empty or its exp time has passed. Each request runs on the thread pool and is waited
 * on, and it is repeated up to three times until a usable reply arrives; most methods also log in
 * again after a 401. SendCutFile chains several of these steps: it creates a cut file, uploads its
 * parts in batches, then can upload image files.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FenveRo.Helpers;
using FenveRo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace FenveRo
{
    /// <summary>
    /// All members are static, so one login is shared by every caller in the process.
    /// </summary>
    public class CloudController
    {
        /// <summary>
        /// Bearer JWT from the last successful login. Empty means logged out, and every request
        /// method treats empty as a reason to log in before calling the API.
        /// </summary>
        public static string token = string.Empty;
        /// <summary>
        /// Expiry of token in Unix seconds, copied from the JWT payload's exp claim. 0 together
        /// with an empty token marks no login. It is compared against the local clock converted to
        /// Unix seconds.
        /// </summary>
        internal static int token_expiration = 0;
        /// <summary>
        /// Retry loops run from 1 while index &lt; maxRetries, so 4 gives three attempts per
        /// request, not four.
        /// </summary>
        internal static int maxRetries = 4;

        /// <summary>
        /// Reads token at call time, so headers built after a re-login carry the new token. The app
        /// key goes in its own header.
        /// </summary>
        private static WebHeaderCollection GenerateHeaders(string appKey) => new WebHeaderCollection
        {
            {"Authorization", "Bearer " + CloudController.token},
            {"app-key", appKey}
        };
        
        /// <summary>
        /// Holds the same two headers as a dictionary, for the PostRequest overload that
        /// SendCutFile uses to upload files.
        /// </summary>
        private static Dictionary<string, String> GenerateDictionaryHeaders(string appKey) => new Dictionary<string, string>
        {
            {"Authorization", "Bearer " + CloudController.token},
            {"app-key", appKey}
        };

        /// <summary>
        /// Logs in and stores the returned JWT and its expiry in the static fields. Returns true
        /// only when a non-empty token was received, with message describing the outcome.
        /// </summary>
        public static bool CheckCredentials(string username, string password, out string message)
        {
            // Cleared first so that a failed login leaves no usable token behind.
            CloudController.token = string.Empty;
            CloudController.token_expiration = 0;
            // On a null response the method returns false, with whatever message GetWebToken wrote
            // into message.
            AuthResponse authResponse = WebUtils.GetWebToken(username, password, out message);
            if (authResponse == null)
                return false;
            if (!string.IsNullOrEmpty(authResponse.jwt))
            {
                CloudController.token = authResponse.jwt;
                // A JWT is header.payload.signature. The payload segment is base64url, so '-' and
                // '_' are mapped back to '+' and '/' before standard Base64 decoding.
                string str = CloudController.token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                // Base64url drops '=' padding, so padding is restored to a multiple of four: a
                // 10-character segment gets (4 - 10 % 4) % 4 = 2 '=' signs, and a 12-character one
                // gets (4 - 0) % 4 = 0. The decoded UTF-8 JSON is read into JWTPayload.
                JWTPayload jwtPayload = JsonConvert.DeserializeObject<JWTPayload>(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(str + new string('=', (4 - str.Length % 4) % 4))));
                CloudController.token_expiration = jwtPayload.exp;
            }
            // True whenever a jwt was stored above. If the server sent no jwt, token is still
            // empty from the reset at the start.
            if (!string.IsNullOrEmpty(CloudController.token))
            {
                message = "Successful Login";
                return true;
            }
            // Uses the server's own message when there is one; otherwise prefixes the text that
            // GetWebToken reported.
            message = string.IsNullOrEmpty(authResponse.message) ? "Server error:" + message : authResponse.message;
            return false;
        }

        /// <summary>
        /// Forgets the login locally without sending any request. The next request method will log
        /// in again because the token is empty.
        /// </summary>
        public static void ClearCredentials(out string message)
        {
            CloudController.token = string.Empty;
            CloudController.token_expiration = 0;
            message = "Logged out";
        }

        /// <summary>
        /// Returns null only when the login needed before the request fails. Otherwise the returned
        /// object always has a message, either from the server or a fixed error text.
        /// </summary>
        public static CloudAccountResponse GetAccounts(string email, string password, string appKey)
        {
            // Logs in again when there is no token or the current Unix time is past exp. For
            // example, with exp 1000 a clock at 1001 forces a login, while 1000 still uses the
            // token.
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                string message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }

            // Starts empty so that the message check below can tell whether any attempt got an
            // answer.
            CloudAccountResponse accountResponse = new CloudAccountResponse();
            // Built once before the loop, so every attempt sends the token that was current here.
            WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                // The async call runs on the thread pool, and Wait blocks the caller until it
                // ends. The lambda captures accountResponse, so the assignment inside replaces the
                // local that is checked after Wait.
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudAccountResponse> response = await ApiRequestHelper.GetRequest<CloudAccountResponse>(Paths.psAPI_Account + "/read.php", webHeaderCollection);
                    if (response.Result != null)
                        accountResponse = response.Result;
                }).Wait();
                // A non-empty message is taken as a completed reply, whether success or error, and
                // ends retrying. With no reply, the loop makes all three attempts.
                if (!string.IsNullOrEmpty(accountResponse.message))
                    break;
            }
            // Reached with an empty message only when no attempt returned a body carrying one.
            if (string.IsNullOrEmpty(accountResponse.message))
                accountResponse.message = "Error retrieving account.";
            return accountResponse;
        }

        /// <summary>
        /// Reads the statuses for user_id, following the same login, retry and fallback-message
        /// pattern as GetAccounts, plus a re-login after a 401.
        /// </summary>
        public static CloudStatusResponse GetStatuses(int user_id, string email, string password, string appKey)
        {
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudStatusResponse statusResponse = new CloudStatusResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                // Rebuilt on each attempt, so a token refreshed after a 401 in the previous
                // attempt gets sent.
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudStatusResponse> response = await ApiRequestHelper.GetRequest<CloudStatusResponse>(Paths.psAPI_Status + "/read.php?user_id=" + user_id.ToString(), webHeaderCollection);
                    // A 401 triggers a fresh login. The new token is used only by the next
                    // attempt, because this one has already failed.
                    if (response.Status == HttpStatusCode.Unauthorized)
                        CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                        statusResponse = response.Result;
                }).Wait();
                if (!string.IsNullOrEmpty(statusResponse.message))
                    break;
            }
            if (string.IsNullOrEmpty(statusResponse.message))
                statusResponse.message = "Error retrieving statuses.";
            return statusResponse;
        }

        /// <summary>
        /// Creates a project for user_id with the given name and location by posting it as JSON.
        /// Returns null if login fails; otherwise the response always has a message.
        /// </summary>
        public static CloudNewProjectResponse CreateProject(
          int user_id,
          string email,
          string password,
          string appKey,
          string projectName,
          string projectLocation)
        {
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                string message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            // Serialized with JsonConvert on each attempt, so the JSON keys follow CloudProject's
            // property names.
            CloudProject cp = new CloudProject()
            {
                user_id = user_id,
                project_name = projectName,
                project_location = projectLocation
            };
            CloudNewProjectResponse projectResponse = new CloudNewProjectResponse();
            // Built once, and this loop has no 401 re-login, so all three attempts send the same
            // token.
            WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudNewProjectResponse> response = await ApiRequestHelper.PostRequest<CloudNewProjectResponse>(Paths.psAPI_Project + "/create.php", JsonConvert.SerializeObject(cp), webHeaderCollection);
                    if (response.Result != null)
                        projectResponse = response.Result;
                }).Wait();
                if (!string.IsNullOrEmpty(projectResponse.message))
                    break;
            }
            if (string.IsNullOrEmpty(projectResponse.message))
                projectResponse.message = "Error creating project.";
            return projectResponse;
        }

        /// <summary>
        /// Lists the projects of user_id. include is passed into the query;
        /// CheckDuplicateProjectName uses it with a comma-separated field list.
        /// </summary>
        public static CloudProjectResponse GetProjects( int user_id, string include, string email, string password, string appKey)
        {
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectResponse projectResponse = new CloudProjectResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    // string.Format writes user_id and include into the query as they are, without
                    // escaping them.
                    ApiRequestHelper.Response<CloudProjectResponse> response = await ApiRequestHelper.GetRequest<CloudProjectResponse>(Paths.psAPI_Project +  string.Format("/read.php?user_id={0}&include={1}", user_id, include), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized) CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null) projectResponse = response.Result;
                }).Wait();
                if (!string.IsNullOrEmpty(projectResponse.message)) break;
            }
            if (string.IsNullOrEmpty(projectResponse.message)) projectResponse.message = "Error retrieving projects.";
            return projectResponse;
        }
        
        /// <summary>
        /// Lists the machines of user_id, with the same login, retry and 401 handling as
        /// GetStatuses.
        /// </summary>
        public static CloudMachineResponse GetMachines( int user_id, string email, string password, string appKey)
        {
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            
            CloudMachineResponse machineResponse = new CloudMachineResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    var response = await ApiRequestHelper.GetRequest<CloudMachineResponse>(Paths.psAPI_Machine + "/read.php?user_id=" + user_id.ToString(), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                        CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                        machineResponse = response.Result;
                }).Wait();
                if (!string.IsNullOrEmpty(machineResponse.message))
                    break;
            }
            if (string.IsNullOrEmpty(machineResponse.message))
                machineResponse.message = "Error retrieving machines.";
            return machineResponse;
        }
        
        /// <summary>
        /// Returns the cut files of a project, or null if login fails. The result is the data field
        /// of the last response received, so it can be null when the server sent none.
        /// </summary>
        public static CloudCutFile[] GetCloudCutFiles(int projectId, string include, string email, string password, string appKey)
        {
            // Set once any attempt gets a non-null result. Unlike the message-based loops above,
            // any body counts as success here.
            bool success = false;
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudCutFileGetAllResponse cutfileResponse = new CloudCutFileGetAllResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                // Example: projectId 7 and include "cutfile_id,cutfile_name" give
                // ?project_id=7&include=cutfile_id,cutfile_name.
                string postData = string.Format("?project_id={0}&include={1}",projectId,include);
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudCutFileGetAllResponse> response = await ApiRequestHelper.GetRequest<CloudCutFileGetAllResponse>(Paths.psAPI_CutFile + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized) CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                    {
                        cutfileResponse = response.Result;
                        if (cutfileResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = "Unspecified Error";
            // If every attempt failed, this is the data of the empty response created before the
            // loop.
            return cutfileResponse.data;
        }
        
        /// <summary>
        /// Fetches a single cut file by id from read_single.php and returns its data, or null when
        /// login fails.
        /// </summary>
        public static CloudCutFile GetCloudCutFile(int cutFileId, string email, string password, string appKey)
        {
            bool success = false;
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudCutFileGetResponse cutfileResponse = new CloudCutFileGetResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudCutFileGetResponse> response = await ApiRequestHelper.GetRequest<CloudCutFileGetResponse>(string.Format("{0}/read_single.php?cutfile_id={1}", 
                        Paths.psAPI_CutFile, cutFileId), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                        CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                    {
                        cutfileResponse = response.Result;
                        if (cutfileResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = "Unspecified Error";
            return cutfileResponse.data;
        }

        /// <summary>
        /// Deletes a cut file by sending its id as a JSON body with the DELETE request. Returns
        /// true once any response body arrives, and false if login or all three attempts fail.
        /// </summary>
        public static bool DeleteCloudCutFile(int cutFileId, string email, string password, string appKey)
        {
            bool success = false;
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return false;
            }
            // The body is {"cutfile_id": id}; it is built once and reused by every attempt.
            JObject body = new JObject();
            body.Add("cutfile_id", cutFileId);
            CloudCutFileDeleteResponse deleteResponse = new CloudCutFileDeleteResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudCutFileDeleteResponse> response = await ApiRequestHelper.DeleteRequest<CloudCutFileDeleteResponse>(Paths.psAPI_CutFile + "/delete.php", JsonConvert.SerializeObject(body), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized) CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                    {
                        deleteResponse = response.Result;
                        if (deleteResponse != null)
                        {
                            message = deleteResponse.message;
                            success = true;
                        }
                    }
                }).Wait();
                if (success) break;
            }
            if (!success) message = "Unspecified Error";
            return success;
        }

        /// <summary>
        /// Looks up project parts by item code and returns the first match, or null if login fails
        /// or nothing matches. message is the last received body's message, or that of the empty
        /// response made before the loop.
        /// </summary>
        public static CloudProjectPart GetCloudProjectPart(string itemCode, string email, string password, string appKey, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectPartResponse projectPartResponse = new CloudProjectPartResponse();
            // EscapeDataString encodes the code for the URL, so a space becomes %20 and a '&' or
            // '=' in the code cannot split the query.
            string postData = "?&item_code=" + Uri.EscapeDataString(itemCode);
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectPartResponse> response = await ApiRequestHelper.GetRequest<CloudProjectPartResponse>(Paths.psAPI_ProjectPart + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        // The login text goes to a separate variable, so the out message is set
                        // only from the response after the loop.
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        projectPartResponse = response.Result;
                        if (projectPartResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = projectPartResponse.message;
            // A missing or empty list yields null, the same as a failed login.
            if (projectPartResponse.project_parts != null && projectPartResponse.project_parts.Any())
                return projectPartResponse.project_parts.First();
            return null;
        }
        
        /// <summary>
        /// Lists the parts of a project, optionally narrowed to one cut file. Returns null only on
        /// a failed login; otherwise returns an array, which is empty when no parts came back.
        /// </summary>
        public static CloudProjectPart[] GetCloudProjectParts(int projectId, int cutfileId, string email, string password, string appKey, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectPartResponse projectPartResponse = new CloudProjectPartResponse();
            string postData = string.Format("?project_id={0}", projectId);
            // cutfile_id is added only for positive ids, so 0 means every part of the project.
            // projectId 5 with cutfileId 0 gives ?project_id=5, and with cutfileId 9 gives
            // ?project_id=5&cutfile_id=9.
            if (cutfileId > 0)
            {
                postData += string.Format("&cutfile_id={0}", cutfileId);
            }
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectPartResponse> response = await ApiRequestHelper.GetRequest<CloudProjectPartResponse>(Paths.psAPI_ProjectPart + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        projectPartResponse = response.Result;
                        if (projectPartResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = projectPartResponse.message;
            if (projectPartResponse.project_parts != null && projectPartResponse.project_parts.Any())
                return projectPartResponse.project_parts.ToArray();
            // An empty array, not null, lets callers tell "no parts" apart from a failed login.
            return new CloudProjectPart[0];
        }
        
        /// <summary>
        /// Lists the parts assigned to a machine from the assigned-part endpoint, optionally
        /// filtered by project and device, with the same return rules as GetCloudProjectParts.
        /// </summary>
        public static CloudProjectPart[] GetAssignedProjectParts(int projectId, int machineId, string email, string password, string appKey, string deviceId, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectPartResponse projectPartResponse = new CloudProjectPartResponse();
            // machine_id is always sent. project_id is added only when positive, and device_id
            // only when non-empty; deviceId is appended without URL escaping.
            string postData = string.Format("?machine_id={0}",machineId);
            if (projectId > 0)
            {
                postData += string.Format("&project_id={0}", projectId);
            }
            if (!string.IsNullOrEmpty(deviceId))
            {
                postData += "&device_id=" + deviceId;
            }
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectPartResponse> response = await ApiRequestHelper.GetRequest<CloudProjectPartResponse>(Paths.psAPI_AssignedPart + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        projectPartResponse = response.Result;
                        if (projectPartResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = projectPartResponse.message;
            if (projectPartResponse.project_parts != null && projectPartResponse.project_parts.Any())
                return projectPartResponse.project_parts.ToArray();
            return new CloudProjectPart[0];
        }
        
        /// <summary>
        /// Reads project files filtered by project, cut file, spool and include. Returns the last
        /// response object, or null when login fails.
        /// </summary>
        public static CloudProjectFileResponse GetCloudProjectFiles(int projectId, int cutfileId, string projectFileSpool, string include, string email, string password, string appKey)
        {
            bool success = false;
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectFileResponse projectFileResponse = new CloudProjectFileResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                // All four parameters are always written, even a cutfileId of 0 or a null spool;
                // string.Format renders a null spool as empty.
                string postData = string.Format("?project_id={0}&cutfile_id={1}&project_file_spool={2}&include={3}",projectId,cutfileId,projectFileSpool,include);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectFileResponse> response = await ApiRequestHelper.GetRequest<CloudProjectFileResponse>(Paths.psAPI_ProjectFile + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized) CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                    {
                        projectFileResponse = response.Result;
                        if (projectFileResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = "Unspecified Error";
            return projectFileResponse;
        }
        
        /// <summary>
        /// Reads one project file by its id, with the same login, retry and return rules as
        /// GetCloudProjectFiles.
        /// </summary>
        public static CloudProjectFileResponse GetCloudProjectFile(int projectFileId, string include, string email, string password, string appKey)
        {
            bool success = false;
            string message = string.Empty;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return null;
            }
            CloudProjectFileResponse projectFileResponse = new CloudProjectFileResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                string postData = string.Format("?project_file_id={0}&include={1}",projectFileId,include);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectFileResponse> response = await ApiRequestHelper.GetRequest<CloudProjectFileResponse>(Paths.psAPI_ProjectFile + "/read.php" + postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized) CloudController.CheckCredentials(email, password, out message);
                    if (response.Result != null)
                    {
                        projectFileResponse = response.Result;
                        if (projectFileResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = "Unspecified Error";
            return projectFileResponse;
        }
        
        /// <summary>
        /// Posts postData unchanged to the project-part update endpoint, so the caller builds the
        /// body. Returns true once any response body arrives, with message taken from that body.
        /// </summary>
        public static bool SetCloudProjectPartStatus(string postData, string email, string password, string appKey, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return false;
            }
            CloudProjectPartResponse projectPartResponse = new CloudProjectPartResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudProjectPartResponse> response = await ApiRequestHelper.PostRequest<CloudProjectPartResponse>(Paths.psAPI_ProjectPart + "/update.php", postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        projectPartResponse = response.Result;
                        if (projectPartResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = projectPartResponse.message;
            return success;
        }

        /// <summary>
        /// Posts a new status for a cut file as JSON. Returns true once any reply body arrives.
        /// </summary>
        public static bool SetCloudCutFileStatus(int user_id, int cutfile_id, int status_id, string spool_name, string email, string password, string appKey, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return false;
            }
            // The anonymous object serializes with its property names as the JSON keys: user_id,
            // status_id, cutfile_id and spool_name.
            var body = new
            {
                user_id = user_id,
                status_id = status_id,
                cutfile_id = cutfile_id,
                spool_name = spool_name
            };
            ApiResponse apiResponse = new ApiResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<ApiResponse> response = await ApiRequestHelper.PostRequest<ApiResponse>(Paths.psAPI_CutFile + "/update_status.php", JsonConvert.SerializeObject(body), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        apiResponse = response.Result;
                        if (apiResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            // When no attempt got a body, message comes from the empty ApiResponse made before the
            // loop.
            message = apiResponse.message;
            return success;
        }
        
        /// <summary>
        /// Uploads a cut file in up to three stages and returns true only when every stage it ran
        /// succeeded. cutfile_id receives the server's id for the new cut file, or 0 if creation
        /// failed.
        /// </summary>
        public static bool SendCutFile(
          CloudCutFile ccf,
          string email,
          string password,
          string appKey,
          List<CloudProjectPart> projectParts,
          bool captureImages,
          FileInfo[] files,
          out string message,
          out int cutfile_id)
        {
            // Both outs are set first so that every early return leaves them defined.
            message = string.Empty;
            cutfile_id = 0;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                if (!CloudController.CheckCredentials(email, password, out message))
                    return false;
            }
            bool success = false;
            CloudCutFileResponse cutfileResponse = new CloudCutFileResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<CloudCutFileResponse> response = await ApiRequestHelper.PostRequest<CloudCutFileResponse>(Paths.psAPI_CutFile + "/create.php", JsonConvert.SerializeObject(ccf), webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null) cutfileResponse = response.Result;
                }).Wait();
                // Creation counts as done only when the reply holds a cutfile. A reply with only a
                // message is retried, and its message is kept for the caller.
                if (cutfileResponse.cutfile != null)
                {
                    success = true;
                    cutfile_id = cutfileResponse.cutfile.cutfile_id.Value;
                }
                if (!string.IsNullOrEmpty(cutfileResponse.message))
                    message = cutfileResponse.message;
                if (success) break;
            }
            if (!success)
                return false;
            // Tags the caller's part objects in place with the new ids before upload, so the list
            // passed in is changed even if later steps fail.
            foreach (CloudProjectPart projectPart in projectParts)
            {
                projectPart.project_id = ccf.project_id.Value;
                projectPart.cutfile_id = cutfile_id;
            }
            // ChunkBy is given 100, and each list it yields is posted as one request carrying the
            // project and user ids of the cut file.
            foreach (List<CloudProjectPart> cloudProjectPartList in projectParts.ChunkBy(100))
            {
                CloudProjectPartRequest cppr = new CloudProjectPartRequest()
                {
                    project_id = ccf.project_id.Value,
                    user_id = ccf.user_id.Value,
                    project_parts = cloudProjectPartList
                };
                CloudProjectPartResponse cloudProjectPartResponse = new CloudProjectPartResponse();
                // Reset for each chunk so that a failed chunk cannot inherit success from the
                // chunk before it.
                success = false;
                for (int index = 1; index < CloudController.maxRetries; ++index)
                {
                    WebHeaderCollection webHeaderCollection = GenerateHeaders(appKey);
                    Task.Run(async () =>
                    {
                        ApiRequestHelper.Response<CloudProjectPartResponse> response = await ApiRequestHelper.PostRequest<CloudProjectPartResponse>(Paths.psAPI_ProjectPart + "/create.php", JsonConvert.SerializeObject(cppr), webHeaderCollection);
                        if (response.Status == HttpStatusCode.Unauthorized)
                        {
                            string retryMessage = string.Empty;
                            CheckCredentials(email, password, out retryMessage);
                        }
                        if (response.Result != null) 
                            cloudProjectPartResponse = response.Result;
                    }).Wait();
                    // A chunk succeeds only when the reply lists project_parts. Each successful
                    // chunk overwrites message, so message ends with the last chunk's text.
                    if (cloudProjectPartResponse.project_parts != null)
                    {
                        success = true;
                        message = cloudProjectPartResponse.message;
                    }
                    if (success)
                        break;
                }
                if (!success)
                {
                    // a chunk that never went up: the parts are not all there
                    message = string.IsNullOrEmpty(cloudProjectPartResponse.message) ? "Error creating project parts." : cloudProjectPartResponse.message;
                    return false;
                }
            }
            // Skipped when captureImages is false or files is empty; success then stays true from
            // the part upload, or from cut file creation when projectParts is empty.
            if (captureImages && files.Any())
            {
                for (int index = 0; index < files.Length; ++index)
                {
                    // Each file gets one attempt, unlike the retried stages above. The file's path
                    // is passed along with its JSON record to the PostRequest overload that takes
                    // dictionary headers.
                    success = false;
                    FileInfo file = files[index];
                    CloudProjectFile cpf = new CloudProjectFile();
                    cpf.user_id = ccf.user_id.Value;
                    cpf.project_id = ccf.project_id.Value;
                    cpf.cutfile_id = cutfile_id;
                    cpf.project_file_name = file.Name;
                    // The spool name is the file name without its extension: "A12.png" gives
                    // "A12".
                    cpf.project_file_spool = Path.GetFileNameWithoutExtension(file.Name);
                    CloudProjectFileResponse cloudProjectFileResponse = new CloudProjectFileResponse();
                    Dictionary<string, string> webHeaderCollection = GenerateDictionaryHeaders(appKey);
                    Task.Run(async () =>
                    {
                        ApiRequestHelper.Response<CloudProjectFileResponse> response = await ApiRequestHelper.PostRequest<CloudProjectFileResponse>(Paths.psAPI_ProjectFile + "/create.php", 
                            JsonConvert.SerializeObject(cpf), file.FullName, webHeaderCollection);
                        if (response.Status == HttpStatusCode.Unauthorized)
                        {
                            string retryMessage;
                            CheckCredentials(email, password, out retryMessage);
                        }
                        if (response.Result != null) cloudProjectFileResponse = response.Result;
                    }).Wait();
                    if (cloudProjectFileResponse.project_files != null)
                    {
                        success = true;
                        message = cloudProjectFileResponse.message;
                    }
                    // Stops at the first failed file and returns false. Files before it stay
                    // uploaded, and later files are not tried.
                    if (!success)
                    {
                        message = string.IsNullOrEmpty(cloudProjectFileResponse.message) ? "Error uploading project files." : cloudProjectFileResponse.message;
                        break;
                    }
                }
            }
            // Holds the result of the last stage that ran.
            return success;
        }

        /// <summary>
        /// Returns true if any project of the account has projectName, compared case-insensitively
        /// through ToLower. Also returns false when the project list could not be read.
        /// </summary>
        public static bool CheckDuplicateProjectName(int accountId, string projectName, string email, string password, string appKey)
        {
            // Only the id and name fields are requested, and accountId is passed as the user_id
            // filter.
            CloudProjectResponse response = GetProjects(accountId, "project_id,project_name", email, password, appKey);
            if (response == null || response.projects == null || !response.projects.Any())
                return false;

            foreach (CloudProject cloudProject in response.projects)
            {
                if (cloudProject.project_name.ToLower() == projectName.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches a project's cut files for a case-insensitive name match and returns its id
        /// through cutfile_id. Returns false with cutfile_id 0 when nothing matches or the list
        /// could not be read.
        /// </summary>
        public static bool CheckDuplicateCutFileName(
          int accountId,
          int projectId,
          string cutFileName,
          string email,
          string password,
          string appKey,
          out int cutfile_id)
        {
            // A null from GetCloudCutFiles, from a failed login or missing data, is treated as an
            // empty list.
            foreach (CloudCutFile cutFile in GetCloudCutFiles(projectId, "cutfile_id,cutfile_name", email, password, appKey) ?? new CloudCutFile[0])
            {
                // The first match wins, so with duplicate names the id of the first one in the
                // returned array is given back.
                if (cutFile.cutfile_name.ToLower() == cutFileName.ToLower())
                {
                    cutfile_id = cutFile.cutfile_id.Value;
                    return true;
                }
            }
            cutfile_id = 0;
            return false;
        }
        
        /// <summary>
        /// Registers a device against a machine by posting machine_id and device_id as JSON.
        /// Returns true once any reply body arrives, with message taken from it.
        /// </summary>
        public static bool RegisterMachine(int accountId, int machineId, string email, string password, string appKey, string deviceId, out string message)
        {
            bool success = false;
            if (string.IsNullOrEmpty(CloudController.token) || new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() > CloudController.token_expiration)
            {
                message = string.Empty;
                if (!CloudController.CheckCredentials(email, password, out message))
                    return false;
            }
            JObject jobject = new JObject();
            jobject["machine_id"] = machineId;
            jobject["device_id"] = deviceId;
            // Serialized once outside the loop, so every attempt posts the same body.
            string postData = JsonConvert.SerializeObject(jobject);
            ApiResponse registerResponse = new ApiResponse();
            for (int index = 1; index < CloudController.maxRetries; ++index)
            {
                WebHeaderCollection webHeaderCollection = CloudController.GenerateHeaders(appKey);
                Task.Run(async () =>
                {
                    ApiRequestHelper.Response<ApiResponse> response = await ApiRequestHelper.PostRequest<ApiResponse>(Paths.psAPI_Machine + "/register.php", postData, webHeaderCollection);
                    if (response.Status == HttpStatusCode.Unauthorized)
                    {
                        string retryMessage = string.Empty;
                        CloudController.CheckCredentials(email, password, out retryMessage);
                    }
                    if (response.Result != null)
                    {
                        registerResponse = response.Result;
                        if (registerResponse != null) success = true;
                    }
                }).Wait();
                if (success) break;
            }
            message = registerResponse.message;
            return success;
        }
    }
}
