/*
 * Registers a player name by posting the name and the device's unique identifier to the Register
 * action, with no id in the URL, and passes the reply to callback unchanged.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;

        public static class PlayerWebManager
        {
                public static string registerAction = "Register";

                public static void Register(string name, Action<bool, string> callback)
                {
                        var json = new JSONObject();
                        json.Add("Name", new JSONValue(name));
                        json.Add("DeviceId", SystemInfo.deviceUniqueIdentifier);

                        Singleton<WebManager>.Instance.WWWRequest(registerAction, callback, Guid.Empty, json, true);
                }
        }
