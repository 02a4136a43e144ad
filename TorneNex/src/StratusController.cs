/*
 * Wraps a REST API behind blocking static calls that return plain results. Each method adds the
 * given app-key and app-id as request headers, hands the request to ApiRequestHelper, and waits
 * for it inside Task.Run(...).Wait(). Each method makes up to three attempts and stops at the
 * first non-null result, or the first true one for deletes. If every attempt fails, it returns
 * null, false or an empty string, depending on its return type. List methods that page ask for
 * page 0, 1, 2 and so on while each reply carries a links.next value, and they add every page's
 * data to one list. The only state the methods share is the static logger, and setting it also
 * hands it to ApiRequestHelper.
 */
using FileLogger;
using TorneNex.Helpers;
using TorneNex.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace TorneNex
{
    /// <summary>
    /// Every member is static and keeps its working state in locals. Two calls running at the same
    /// time therefore share nothing in this class except the logger field.
    /// </summary>
    public class StratusController
    {
        /// <summary>
        /// Retry loops run i from 1 while i &lt; maxRetries, so the value 4 gives at most three
        /// attempts per request or per page. Setting it to 5 would give four attempts.
        /// </summary>
        private const int maxRetries = 4;

        /// <summary>
        /// Static, so one logger serves the whole process and every method of this class.
        /// </summary>
        private static FileLog _fileLogger;
        public static FileLog FileLogger
        {
            get
            {
                return _fileLogger;
            }
            set
            {
                // The setter stores the logger and passes the same instance to ApiRequestHelper.
                // Assigning ApiRequestHelper.FileLogger directly does not update this field.
                // Requests made before this setter runs reach the helper with whatever logger it
                // held at that time.
                _fileLogger = value;
                ApiRequestHelper.FileLogger = _fileLogger;
            }
        }



          /// <summary>
          /// This method pings the VALRELIO2 and check if VALRELIO2 is running or not.
          /// </summary>
          /// <param name="appKey"></param>
          /// <param name="appId"></param>
          /// <returns></returns>
        public static bool CheckConnection(string appKey, string appId)
        {
            // Stays null until some attempt gets a reply body. The final check reads only whether
            // it is null, not what it contains.
            JObject apiResponse = null;

            // The headers are built once and the same collection is reused for every attempt in
            // the loop.
            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // Runs with i = 1, 2 and 3, so there are three pings at most. If all three return no
            // result, the method reports false.
            for (int i = 1; i < maxRetries; i++)
            {
                // The await runs on a thread-pool thread, so its continuation does not need the
                // calling thread, which stays blocked in Wait until the request ends. If the task
                // faults, Wait rethrows the exception wrapped in an AggregateException.
                Task.Run(async () =>
                {
                    var responseFromApi = await ApiRequestHelper.GetRequest<JObject>(Paths.valrelioAPI_ping, headers: webHeaderCollection);
                    // Only a non-null Result counts as a reply. Any other outcome leaves
                    // apiResponse null, and the loop tries again.
                    if(responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                // Wait has returned by this point, so the value assigned inside the lambda is
                // visible here and can end the loop early.
                if (apiResponse != null)
                    break;
            }

            // A true result means some attempt got any non-null body. What the ping reply says is
            // not examined.
            if (apiResponse == null)
                return false;
            else
                return true;
        }


        #region "GET API Request Methods"

        /// <summary>
        /// This API contains all the projects visible for authenticated request. This API supports pagination.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusProject> GetStratusProjects(string appKey, string appId)
        {
            // Collects the items of every page in page order. It is created the first time a page
            // arrives.
            List<StratusProject> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // Page numbers start at 0, so the first request sends page=0.
            int pageNum = 0;

            // The loop ends in one of two ways: a break on the last page, or a return of null when
            // a page cannot be fetched.
            while (true)
            {
                // A fresh response object for each page, so response.data reflects only the page
                // being fetched now, both in the retry test and in the check after it.
                var response = new StratusProjectResponse();

                #region make request API Call with Retry

                // a page is asked for again when it fails, as the other calls do
                for (int i = 1; i < maxRetries && response.data == null; i++)
                {
                    Task.Run(async () =>
                    {
                        // On page 2 this asks for the project path followed by
                        // ?page=2&disabletotal=true.
                        var responseFromApi = await ApiRequestHelper.GetRequest<StratusProjectResponse>(string.Format("{0}?page={1}&disabletotal=true", Paths.valrelioAPI_project, pageNum), headers: webHeaderCollection);
                        // On success, the page is kept in response, which ends the retry loop, and
                        // its data is added to the combined list.
                        if (responseFromApi.Result != null)
                        {
                            //if null, initialize
                            response = responseFromApi.Result;
                            // The list is created lazily, so it stays null if no page has ever
                            // arrived.
                            if (apiResponse == null)
                                apiResponse = new List<StratusProject>();

                            //then you can addRange
                            apiResponse.AddRange(responseFromApi.Result.data);
                        }
                    }).Wait();
                }

                #endregion

                // If three attempts at any page all fail, the items from earlier pages are dropped
                // and the caller gets null rather than part of the list.
                if (response.data == null)
                    return null; // a page that never came: the list is not whole

                // A page whose links.next is set moves on to the next page number. For example,
                // pages 0 and 1 with next set, then page 2 without it, give three requests and one
                // merged list.
                if (response.links == null || string.IsNullOrEmpty(response.links.next))
                    break;
                else
                    pageNum++;
            }


            // Returns the merged list built from all the pages that were fetched.
            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusProjects


        /// <summary>
        /// This API contains all the models with field orderz set to true for authenticated request. This API supports pagination.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusModel> GetStratusFieldOrderzModels(string appKey, string appId)
        {
            List<StratusModel> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // The %3D and %22 are URL-encoded '=' and '"', so the filter reads
            // where=isFieldOrderz="true". It starts with '?', so the paging parameters are added
            // after it with '&'.
            string whereClause = $"?where=isFieldOrderz%3D%22{"true"}%22";

            int pageNum = 0;

            while (true)
            {
                // Reset for each page, so the check after the retry loop sees only the page just
                // requested.
                var response = new StratusModelResponse();


                #region make request API Call with Retry
                
                // a page is asked for again when it fails, as the other calls do
                for (int i = 1; i < maxRetries && response.data == null; i++)
                {
                    Task.Run(async () =>
                    {
                        // Page 0 becomes the model path followed by the filter and then
                        // &page=0&disabletotal=true.
                        var responseFromApi = await ApiRequestHelper.GetRequest<StratusModelResponse>(string.Format("{0}{1}&page={2}&disabletotal=true", Paths.valrelioAPI_model, whereClause, pageNum), headers: webHeaderCollection);
                        if (responseFromApi.Result != null)
                        {
                            //if null, initialize
                            response = responseFromApi.Result;
                            if (apiResponse == null)
                                apiResponse = new List<StratusModel>();

                            //then you can addRange
                            apiResponse.AddRange(responseFromApi.Result.data);
                        }
                    }).Wait();
                }

                #endregion


                // One page that fails on all three attempts makes the whole result null, even if
                // earlier pages arrived.
                if (response.data == null)
                    return null; // a page that never came: the list is not whole

                // Paging follows links.next only. The page number is never compared with a total.
                if (response.links == null || string.IsNullOrEmpty(response.links.next))
                    break;
                else
                    pageNum++;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusFieldOrderzModels

        /// <summary>
        /// This API gets all the models for a project.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusModel> GetStratusModels(string appKey, string appId, string projectId)
        {
            // Holds the models from every page, in the order the pages arrived.
            List<StratusModel> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // %3D%3D is an encoded '==', so the filter reads where=projectId=="<projectId>". The
            // projectId value is inserted as given, without escaping, so it needs to be URL-safe
            // text.
            string whereClause = $"?where=projectId%3D%3D%22{projectId}%22";

            int pageNum = 0;

            while (true)
            {
                // A new response object for each page, so the retry test starts over for every
                // page.
                var response = new StratusModelResponse();

                #region make request API Call with Retry

                // a page is asked for again when it fails, as the other calls do
                for (int i = 1; i < maxRetries && response.data == null; i++)
                {
                    Task.Run(async () =>
                    {
                        // Uses the same model path and paging parameters as the field-filtered
                        // query, with only the where clause changed.
                        var responseFromApi = await ApiRequestHelper.GetRequest<StratusModelResponse>(string.Format("{0}{1}&page={2}&disabletotal=true", Paths.valrelioAPI_model, whereClause, pageNum), headers: webHeaderCollection);
                        if (responseFromApi.Result != null)
                        {
                            //if null, initialize
                            response = responseFromApi.Result;
                            if (apiResponse == null)
                                apiResponse = new List<StratusModel>();

                            //then you can addRange
                            apiResponse.AddRange(responseFromApi.Result.data);
                        }
                    }).Wait();
                }

                #endregion


                // A page that never arrives means the caller gets null, not a partial list of
                // models.
                if (response.data == null)
                    return null; // a page that never came: the list is not whole

                // Stops after the first page whose links is missing or whose next is empty.
                if (response.links == null || string.IsNullOrEmpty(response.links.next))
                    break;
                else
                    pageNum++;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusModels


        /// <summary>
        /// This API contains the packages for authenticated request on a specific model id.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusPackage> GetStratusPackages(string appKey, string appId, string modelId, string whereClause="")
        {
            // A call with exactly three string arguments binds to the other overload, whose third
            // parameter is whereClause, because C# prefers the candidate that needs no default
            // values. To reach this overload with no filter, pass whereClause explicitly or name
            // the modelId argument.
            List<StratusPackage> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // Paging starts at page 0 and goes up by one while the server reports a next link.
            int pageNum = 0;

            while (true)
            {
                var response = new StratusPackageResponse();

                #region make request API Call with Retry

                // a page is asked for again when it fails, as the other calls do
                for (int i = 1; i < maxRetries && response.data == null; i++)
                {
                    Task.Run(async () =>
                    {
                        // whereClause goes straight after "packages", so it must begin with '?'.
                        // When it is empty, a lone '?' is used instead. For example, "?where=x" on
                        // page 1 gives
                        // <model>/<modelId>/packages?where=x&page=1&disabletotal=true.
                        var responseFromApi = await ApiRequestHelper.GetRequest<StratusPackageResponse>(string.Format("{0}/{1}/packages{2}page={3}&disabletotal=true", Paths.valrelioAPI_model, modelId, string.IsNullOrEmpty(whereClause) ? "?" : whereClause + "&", pageNum), headers: webHeaderCollection);
                        if (responseFromApi.Result != null)
                        {
                            //if null, initialize
                            response = responseFromApi.Result;
                            if (apiResponse == null)
                                apiResponse = new List<StratusPackage>();

                            //then you can addRange
                            apiResponse.AddRange(responseFromApi.Result.data);
                        }
                    }).Wait();
                }

                #endregion


                // A page that fails all three attempts discards everything collected so far and
                // returns null.
                if (response.data == null)
                    return null; // a page that never came: the list is not whole

                // The loop stops on the first page whose links object is missing or whose next is
                // empty.
                if (response.links == null || string.IsNullOrEmpty(response.links.next))
                    break;
                else
                    pageNum++;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusPackages

        /// <summary>
        /// This API contains all the packages visible for authenticated request. This API supports pagination.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusPackage> GetStratusPackages(string appKey, string appId, string whereClause="")
        {
            // Asks the package path directly, with no model in the path. The same three-string
            // overload rule sends every three-argument call here.
            List<StratusPackage> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);


            // Paging works as in the other list methods: it starts at 0 and follows links.next.
            int pageNum = 0;

            while (true)
            {
                var response = new StratusPackageResponse();

                #region make request API Call with Retry

                // a page is asked for again when it fails, as the other calls do
                for (int i = 1; i < maxRetries && response.data == null; i++)
                {
                    Task.Run(async () =>
                    {
                        // Builds the URL the same way as the model overload. An empty whereClause
                        // gives <package>?page=N&disabletotal=true, and otherwise whereClause,
                        // which must start with '?', is followed by '&'.
                        var responseFromApi = await ApiRequestHelper.GetRequest<StratusPackageResponse>(string.Format("{0}{1}page={2}&disabletotal=true"
                            , Paths.valrelioAPI_package, string.IsNullOrEmpty(whereClause) ? "?" : whereClause + "&", pageNum)
                            , headers: webHeaderCollection);
                        if (responseFromApi.Result != null)
                        {
                            //if null, initialize
                            response = responseFromApi.Result;
                            if (apiResponse == null)
                                apiResponse = new List<StratusPackage>();

                            //then you can addRange
                            apiResponse.AddRange(responseFromApi.Result.data);
                        }
                    }).Wait();
                }

                #endregion

                // If a page never arrives, the caller gets null, not the pages gathered before it.
                if (response.data == null)
                    return null; // a page that never came: the list is not whole

                // A missing links object or an empty next link marks the last page.
                if (response.links == null || string.IsNullOrEmpty(response.links.next))
                    break;
                else
                    pageNum++;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusPackages

        /// <summary>
        /// Makes one request with no page number and returns the data of that single reply. The
        /// retry logic is the same three-attempt loop used for pings.
        /// </summary>
        public static List<StratusPart> GetStratusPart(string appKey, string appId, string cadId)
        {
            List<StratusPart> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);



            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Filters with where=cadId=="<cadId>", where %3D%3D is '==' and %22 is '"'.
                    // The cadId value is inserted without escaping.
                    var responseFromApi = await ApiRequestHelper.GetRequest<StratusPartResponse>(Paths.valrelioAPI_part + "?where=cadId%3D%3D%22" + cadId + "%22"
                        , headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        // Keeps only the data list of the reply. A reply whose data is null counts
                        // as a failed attempt and is retried.
                        apiResponse = responseFromApi.Result.data;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusPart

        
        /// <summary>
        /// This API contains a cut list for authenticated request with specified cut listID.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static StratusCutList GetStratusCutList(string appKey, string appId, string cutlistId)
        {
            // Holds a single cut list, deserialized straight from the reply rather than from a
            // data wrapper.
            StratusCutList apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The cut list id is appended as a path segment after the cut list path.
                    var responseFromApi = await ApiRequestHelper.GetRequest<StratusCutList>(Paths.valrelioAPI_cutlist + "/" + cutlistId, headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusCutList

        /// <summary>
        /// This API contains all cut lists for authenticated request by packageId.
        /// This is different from above, in the response it has data as Array instead of single one.
        /// I have to create another response object.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusCutList> GetStratusCutLists(string appKey, string appId, string packageId)
        {
            // The reply wraps an array in data, which is why a separate response type is used here
            // instead of StratusCutList.
            List<StratusCutList> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Filters with where=packageId=="<packageId>". There is no page parameter, so
                    // the result is whatever one reply holds.
                    var responseFromApi = await ApiRequestHelper.GetRequest<StratusCutListResponse>(Paths.valrelioAPI_cutlist + "?where=packageId%3D%3D%22" + packageId + "%22", headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        // If a reply arrives but its data is null, apiResponse stays null and the
                        // request is tried again.
                        apiResponse = responseFromApi.Result.data;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusCutLists

        /// <summary>
        /// This API gets all the tracking statuses.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusTrackingStatus> GetStratusStatuses(string appKey, string appId)
        {
            List<StratusTrackingStatus> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The reply body is deserialized directly as a JSON array of statuses, with no
                    // data or links wrapper.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusTrackingStatus>>(Paths.valrelioAPI_trackingStatuses, headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        // An empty array is still non-null, so it ends the retries and is returned
                        // as an empty list.
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusStatuses

        /// <summary>
        /// This API contains the stations for the organization.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusStation> GetStratusStations(string appKey, string appId)
        {
            // Like the status list, this method makes one request with no paging and returns the
            // array from the reply.
            List<StratusStation> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The reply body is a bare JSON array of stations.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusStation>>(Paths.valrelioAPI_stations, headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusStations

        #endregion




        #region "DELETE API Request Methods"

        /// <summary>
        /// This API deletes the message from message queue, for authenticated request. This action is only allowed to authenticated tool.
        /// The message is removed from the message queue after it has been sent to the tool.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static bool DeleteMessage(string appKey, string appId, string messageId)
        {
            // Starts false. Only a true result from the helper changes it, so anything else counts
            // as a failed attempt.
            bool apiResponse = false;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            //this is the http request that will permanetly delete message from the toolmessage queue api

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Deletes at <toolmessage>/queue/<messageId> and sends an empty string as the
                    // body. The read method for messages puts the tool id before "queue" instead.
                    var responseFromApi = await ApiRequestHelper.DeleteRequest<bool>(Paths.valrelioAPI_toolmessage + "/" + "queue" + "/" + messageId
                        , string.Empty, headers: webHeaderCollection);
                    // A reply of false is ignored, so the delete is sent again, up to three times
                    // in all.
                    if (responseFromApi.Result == true)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                //we need to get a true from the request; if not we retry API Call
                if (apiResponse == true)
                    break;
            }


            // Returns true as soon as any one of the attempts reports true.
            if (apiResponse == false)
                return false;
            else
                return true;

        }

        #endregion

        #region "TOOL Requests"

        /// <summary>
        /// With profilersOnly false, the method requests every tool. With profilersOnly true, it
        /// adds a filter on the tool type.
        /// </summary>
        public static List<StratusTool> GetStratusTools(string appKey, string appId, bool profilersOnly=false)
        {
            List<StratusTool> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

 
            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The filter ?where=toolType%3D2 is URL-encoded where=toolType=2, with a
                    // single '=' and an unquoted number.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusTool>>(Paths.valrelioAPI_tools + (profilersOnly ? "?where=toolType%3D2" : string.Empty)
                        , headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetStratusTools

        /// <summary>
        /// Reads the message queue for one tool. Messages taken from here can be removed with
        /// DeleteMessage using their own message id.
        /// </summary>
        public static List<StratusToolMessage> GetStratusToolMessages(string appKey, string appId, string toolId)
        {
            List<StratusToolMessage> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The path is <toolmessage>/<toolId>/queue, so the tool id comes before
                    // "queue".
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusToolMessage>>(Paths.valrelioAPI_toolmessage + "/" + toolId + "/" + "queue"
                        , headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        }

        /// <summary>
        /// GetPartsForTool sends a request to the same download path and reads it as raw JObjects.
        /// This method reads it as typed cut lists.
        /// </summary>
        public static List<StratusToolCutList> GetStratusToolCutLists(string appKey, string appId, string toolId)
        {
            List<StratusToolCutList> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The path is <toolV1>/<toolId>/download. If that reply's shape changes, this
                    // method and GetPartsForTool are both affected.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusToolCutList>>(Paths.valrelioAPI_toolV1 + "/" + toolId + "/" + "download"
                        , headers: webHeaderCollection);

                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        }

        /// <summary>
        /// Gets a list of all available package categories
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<StratusPackageCategory> GetPackageCategories(string appKey, string appId)
        {
            // Makes one request with no paging and returns the category array as sent.
            List<StratusPackageCategory> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The reply body is a bare JSON array of categories.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusPackageCategory>>(Paths.valrelioAPI_packageCategories, headers: webHeaderCollection);

                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetPackageCategories



        /// <summary>
        /// Reads the tracking log list for one package in a model and returns only its first entry.
        /// </summary>
        public static StratusStatus GetPackageStatus(string appKey, string appId,  string modelId, string packageId)
        {
            StratusStatus apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The path is <model>/<modelId>/tracking-logs/<packageId>.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<StratusStatus>>(Paths.valrelioAPI_model + "/" + modelId + "/" + "tracking-logs/" +packageId
                        , headers: webHeaderCollection);

                    // An empty array counts the same as no reply. For example, three replies of []
                    // use up all the attempts and lead to null.
                    if (responseFromApi.Result != null && responseFromApi.Result.Count > 0)
                    {
                        apiResponse = responseFromApi.Result[0];
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;

            
        } //end GetPackageStatus

        #endregion

        #region "PATH Requests"

        /// <summary>
        /// This API creates a tracking log on top of the part: asonciate a tracking status to a part.This API has to be used to update the tracking status of the parts from sawing stations.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <param name="cadId"></param>
        /// <param name="trackingStatusId"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static bool SetTrackingStatus(string appKey, string appId, string modelId, string cadId, string trackingStatusId, string comment=null)
        {
            // Stays null until some attempt returns a parsed reply. The method then reports
            // success only as true or false.
            StratusStatusResponse apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // Serializes to {"statusId":...,"comment":...}. By default Newtonsoft writes a null
            // comment as "comment":null rather than leaving the field out.
            var jsonObject = new
            {
                statusId = trackingStatusId,
                comment = comment
            };

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // POSTs to <model>/<modelId>/part/<cadId>/tracking-status. The body is
                    // serialized again on each attempt, which gives the same JSON each time.
                    var responseFromApi = await ApiRequestHelper.PostRequest<StratusStatusResponse>(Paths.valrelioAPI_model + "/" + modelId + "/" + "part" + "/" + cadId + "/" + "tracking-status", JsonConvert.SerializeObject(jsonObject), headers:webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            // The content of the reply is not checked. Any non-null parsed body counts as success.
            if (apiResponse == null)
                return false;
            else
                return true;

        } //end SetTrackingStatus

        /// <summary>
        /// This API sets a property value on a part.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <param name="partId"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetPropertyValue(string appKey, string appId, string partId, string field, string value)
        {
            StratusPartProperty apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

             // The projection initializers name the JSON fields after the parameters, so the body
             // is {"field":...,"value":...}.
             var jsonObject = new
             {
                 field,
                 value
             };

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // PATCHes <part>/<partId>/property and counts any parsed reply as success.
                    var responseFromApi = await ApiRequestHelper.PatchRequest<StratusPartProperty>(Paths.valrelioAPI_part + "/" + partId + "/" + "property", JsonConvert.SerializeObject(jsonObject), headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return false;
            else
                return true;

        } //end SetPropertyValue


        /// <summary>
        /// This API gets all the parts for a tool.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static List<JObject> GetPartsForTool(string appKey, string appId, string toolId)
        {
            // Raw JObjects are returned, so callers read the fields by name, with no typed model
            // in between.
            List<JObject> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // This is the same download path used by GetStratusToolCutLists, with the
                    // reply left as untyped JSON objects.
                    var responseFromApi = await ApiRequestHelper.GetRequest<List<JObject>>(Paths.valrelioAPI_toolV1 + "/" + toolId + "/" + "download", headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }

                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        }


        /// <summary>
        /// Gets parts from the VALRELIO 2 Model
        /// </summary>
        /// <returns></returns>
        public static List<JObject> GetSamplePartsFromModel(string appKey, string appId, string modelId)
        {
            // Returns at most the single page of parts that was requested, not all the parts in
            // the model.
            List<JObject> apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Asks for page=0 with pagesize=10, so the result holds at most 10 parts if
                    // the server honours pagesize. The reply is unwrapped from its data field.
                    var responseFromApi = await ApiRequestHelper.GetRequest<Models.StratusToolPartList.StratusSamplePartListResponse>(Paths.valrelioAPI_model + "/" + modelId + "/" + "parts" + "?page=0&pagesize=10"
                        , headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result.data;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        } //end GetSamplePartsFromModel


        #endregion



        #region "PARTV2"

        /// <summary>
        /// Fetches one part by uniqueId from the second-version part path and returns it as a raw
        /// JObject.
        /// </summary>
        public static JObject GetPartV2(string appKey, string appId, string uniqueId)
        {
            JObject apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // The path is <partV2>/<uniqueId>.
                    var responseFromApi = await ApiRequestHelper.GetRequest<JObject>(Paths.valrelioAPI_partV2 + "/" + uniqueId
                    , headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }

            if (apiResponse == null)
                return null;
            else
                return apiResponse;
        }

        /// <summary>
        /// This API creates a tracking log on top of the part: asonciate a tracking status to a part.
        /// This API has to be used to update the tracking status of the parts from sawing stations.
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="appId"></param>
        /// <param name="uniqueId"></param>
        /// <param name="trackingStatusId"></param>
        /// <param name="isCut"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public static bool SetTrackingStatusByUniqueId(string appKey, string appId, string uniqueId, string trackingStatusId, bool isCut, string comment = null)
        {
            // A non-null reply from any attempt is enough for the method to return true.
            StratusStatusResponse apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            // The body holds only statusId and comment. isCut travels in the query string instead.
            var jsonObject = new
            {
                statusId = trackingStatusId,
                comment = comment
            };

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Uses the first-version part path, not the one used by GetPartV2. A bool in
                    // an interpolated string becomes "True" or "False", so the query ends in
                    // iscut=True or iscut=False.
                    var responseFromApi = await ApiRequestHelper.PostRequest<StratusStatusResponse>($"{Paths.valrelioAPI_part}/{uniqueId}/tracking-status?iscut={isCut}"
                        , JsonConvert.SerializeObject(jsonObject), headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            if (apiResponse == null)
                return false;
            else
                return true;

        }

        #endregion

        #region " Post Methods"

        /// <summary>
        /// Returns the reply body as raw text, or string.Empty after three failed attempts, never
        /// null. Callers should test for an empty string rather than null.
        /// </summary>
        public static string CreateStratusPackage(string appKey, string appId, string modelId, string packageName, string packageNumber, string categoryId)
        {
            // Serializes to {"name":...,"packageNumber":...,"categoryId":...}, with the package
            // name sent under the name field.
            var jsonObject = new
            {
                name = packageName,
                packageNumber = packageNumber,
                categoryId = categoryId
            };

            string apiResponse = null;

            var webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);


            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // POSTs to <model>/<modelId>/package and keeps the reply as a string without
                    // parsing it.
                    var responseFromApi = await ApiRequestHelper.PostRequest<string>(Paths.valrelioAPI_model + "/" + modelId + "/" + "package", JsonConvert.SerializeObject(jsonObject), headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }


            // Failure is turned into string.Empty here, unlike the other methods, which return
            // null.
            if (apiResponse == null)
                return string.Empty;
            else
                return apiResponse;
        }

        /// <summary>
        /// Unlike CreateStratusPackage, this method returns null when every attempt fails, because
        /// apiResponse is returned as it stands.
        /// </summary>
        public static StratusPackageAttachment CreateStratusPackageAttachment(string appKey, string appId, string packageId, string filePath) 
        {
            StratusPackageAttachment apiResponse = null;

            // A plain dictionary is passed here instead of a WebHeaderCollection, so this call
            // binds to the PostRequest overload that takes a file path.
            var webHeaderCollection = new System.Collections.Generic.Dictionary<string, string>();
            webHeaderCollection.Add("app-key", appKey);
            webHeaderCollection.Add("app-id", appId);

            for (int i = 1; i < maxRetries; i++)
            {
                Task.Run(async () =>
                {
                    // Sends an empty string body and the file path to
                    // <package>/<packageId>/attachment.
                    var responseFromApi = await ApiRequestHelper.PostRequest<StratusPackageAttachment>(Paths.valrelioAPI_package + "/" + packageId + "/" + "attachment", String.Empty, filePath, headers: webHeaderCollection);
                    if (responseFromApi.Result != null)
                    {
                        apiResponse = responseFromApi.Result;
                    }
                }).Wait();

                if (apiResponse != null)
                    break;
            }

            // Returns the attachment from the first attempt that succeeded, or null if none did.
            return apiResponse;
        }

        #endregion
    }
}
