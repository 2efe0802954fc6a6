/*
 * Each time the start menu is enabled, it retries any pending armory and stats uploads and fetches
 * a message of the day. It shows the message's Content text, or hides the message container if the
 * request fails or the reply does not parse as JSON.
 */
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using System.Collections;
using UnityEngine;
using Boomlagoon.JSON;

public class MAWindowStartMenu : UIWindow
{
        public GameObject motdContainer;
        public UILabel motdMessage;
        public string motdUrl = "http://motd.example/home/getmotd";

        private void OnEnable()
        {
                ArmoryWebManager.UploadIfPending();
                StatsWebManager.UploadIfPending();
                // The download runs as a coroutine on this window, so deactivating the window's
                // GameObject stops it mid-request.
                StartCoroutine(DownloadMotd());
        }

        private IEnumerator DownloadMotd()
        {
                string url = motdUrl;
                var headers = new Hashtable();
                headers["Accept"] = "application/json";
                WWW www = new WWW(url, null, headers);
                yield return www;

                if (www.error != null || JSONObject.Parse(www.text) == null)
                {
                        motdContainer.SetActive(false);
                }
                else
                {
                        motdContainer.SetActive(true);
                        // Content is read with GetString, so the parsed reply only needs a
                        // top-level Content field; Motd carries just that one string.
                        Motd motd = DeserializeJSON(www.text);
                        motdMessage.text = motd.Content;
                }
                www.Dispose();
        }

        private Motd DeserializeJSON(string json)
        {
                var jsonObject = JSONObject.Parse(json);

                string content = jsonObject.GetString("Content");

                return new Motd
                {
                        Content = content
                };
        }
}

public class Motd
{
        public string Content { get; set; }
}
