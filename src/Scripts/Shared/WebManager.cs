/*
 * Sends JSON requests to an MVC-style API and reports each result through an Action<bool, string>
 * callback. WWWRequest builds the URL, headers and body, and SendRequest starts the WWW download.
 * The WaitForResponse coroutine then decides success from the StatusCode field in the response
 * body. It passes the whole text on success, or an error message otherwise. The nested helpers
 * assemble the URL, headers and body bytes.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Text;
using Boomlagoon.JSON;

public class WebManager : Singleton<WebManager>
{
        public string baseUrl = "http://api.example";
        public string controller = "Unity";
        public string checksumHeaderName = "Checksum";

        public void WWWRequest(string action, Action<bool, string> callback, Guid id, JSONObject json = null, bool returnJson = false)
        {
                var url = WebManagerHelpers.MvcUrlBuilder(baseUrl, controller, action);
                
                // Guid.Empty means no id segment, giving baseUrl/Unity/Leaderboard; any other Guid
                // is appended, giving baseUrl/Unity/GetHighscore/<guid>.
                if (id != Guid.Empty)
                {
                        url = WebManagerHelpers.AddIdToUrl(url, id);
                }
                
                var data = WebManagerHelpers.GetBytes(json);
                // Whether a body is present decides both the Checksum header and the JSON
                // Content-Type; returnJson only adds the Accept header.
                var headers = WebManagerHelpers.HeaderBuilder(json, checksumHeaderName, json != null, returnJson);

                SendRequest(url, data, headers, callback);
        }

        private void SendRequest(string url, byte[] data, Hashtable headers, Action<bool, string> callback)
        {

                WWW www = new WWW(url, data, headers);
                // The coroutine runs on this component, so deactivating its GameObject stops the
                // wait and the callback does not run.
                StartCoroutine(WaitForResponse(www, callback));
        }

        private IEnumerator WaitForResponse(WWW www, Action<bool, string> callback)
        {
                yield return www;

                //------------------------
                // Checks if the result of request is ok
                //------------------------
                if (!string.IsNullOrEmpty(www.error))
                {
                        callback(false, "Connection error!");
                }
                else if (StatusCodeIsOk(www.text))
                {
                        callback(true, www.text);
                }
                else
                {
                        callback(false, GetContent(www.text));
                }
                www.Dispose();
        }
        
        private string GetContent(string jsonString)
        {
                var jsonObj = JSONObject.Parse(jsonString);
                // A reply that is not JSON or has no Content falls back to the same Connection
                // error! text as a transport failure.
                if (jsonObj == null || jsonObj.GetValue("Content") == null)
                {
                        return "Connection error!";
                }
                var content = jsonObj.GetValue("Content").Str;
                return content;
        }
        
        private bool StatusCodeIsOk(string jsonString)
        {
                var jsonObj = JSONObject.Parse(jsonString);
                if(jsonObj != null && jsonObj.ContainsKey("StatusCode"))
                {
                        var statusCode = jsonObj.GetNumber("StatusCode");
                        // Only 200 and 201 count as success; a missing StatusCode or an
                        // unparseable body counts as failure.
                        if (statusCode == 200 || statusCode == 201)
                        {
                                return true;
                        }
                }
                return false;
        }
        
        private static class WebManagerHelpers
        {
                public static string MvcUrlBuilder(string domain, string controller = "", string action = "")
                {
                        var url = domain;
                        // Each part is appended only if the part before it is present. For
                        // example, base, Unity and an empty action give base/Unity, and an empty
                        // controller drops the action too.
                        if (string.IsNullOrEmpty(controller))
                        {
                                return url;
                        }

                        url = url + "/" + controller;
                        if (string.IsNullOrEmpty(action))
                        {
                                return url;
                        }

                        url = url + "/" + action;
                        return url;
                }

                public static string AddIdToUrl(string url, Guid id)
                {
                        // Guid.ToString gives the 36-character hyphenated form, which is appended
                        // as a path segment rather than as a query string.
                        string queryString = String.Format(@"{0}/{1}", url, id.ToString());
                        return queryString;
                }

                public static Hashtable HeaderBuilder(JSONObject data, string checksumHeaderName, bool contentTypeIsJson, bool acceptIsJson)
                {
                        var headers = new Hashtable();

                        if (data != null)
                        {
                                // The checksum is the Base64 HMAC-MD5 of json.ToString(), the same
                                // call GetBytes uses to build the body, keyed with the shared
                                // networking key.
                                headers[checksumHeaderName] = data.ToString().GenerateMD5Hash(Singleton<SecurityManager>.Instance.NetworkingSecureKey);
                        }

                        if (contentTypeIsJson)
                        {
                                headers["Content-Type"] = "application/json";
                        }

                        if (acceptIsJson)
                        {
                                headers["Accept"] = "application/json";
                        }

                        return headers;
                }

                public static byte[] GetBytes(JSONObject json)
                {
                        if (json == null)
                        {
                                // A null JSON object gives a null body rather than an empty array.
                                return null;
                        }

                        var encoding = new UTF8Encoding();
                        var data = encoding.GetBytes(json.ToString());
                        return data;
                }
        }
}
