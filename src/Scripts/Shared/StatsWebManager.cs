/*
 * Keeps the player's highscore, chest total and distance total in StatsPrefs and mirrors them to
 * the server through WebManager actions. GotStats merges one run's results and marks a pending
 * upload. UploadIfPending first requests the stored highscore through CheckIfReset, then posts all
 * three totals, and clears the pending flag only when the post succeeds. The Deserialize methods
 * turn leaderboard and highscore replies into Highscore objects.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Linq;
using Boomlagoon.JSON;

        public static class StatsWebManager
        {
                private static string leaderboardAction = "Leaderboard";
                private static string getHighscoreAction = "GetHighscore";
                private static string setStatsAction = "SetStats";
                        
                public static void GetLeaderboard(Action<bool, string> callback)
                {
                        // Guid.Empty keeps the id out of the URL, so the leaderboard request does
                        // not identify the player.
                        Singleton<WebManager>.Instance.WWWRequest(leaderboardAction, callback, Guid.Empty, returnJson: true);
                }

                public static void GetHighscore(Action<bool, string> callback)
                {
                        Singleton<WebManager>.Instance.WWWRequest(getHighscoreAction, callback, GamePrefs.PlayerGuid, returnJson: true);
                }
                
                private static void UploadStats()
                {
                        var json = new JSONObject();
                        // The totals are sent as JSON numbers after conversion to double.
                        json.Add("Score", (double)StatsPrefs.Highscore);
                        json.Add("TotalChests", (double)StatsPrefs.TotalChests);
                        json.Add("TotalDistance", (double)StatsPrefs.TotalDistance);
                        
                        // A failed post leaves HasPendingUpload true, so the next UploadIfPending,
                        // for instance when the start menu is enabled, tries again.
                        Singleton<WebManager>.Instance.WWWRequest(setStatsAction, (s, c) => StatsPrefs.HasPendingUpload = !s, GamePrefs.PlayerGuid, json, true);
                }
                
                public static void UploadIfPending()
                {
                        if(StatsPrefs.HasPendingUpload)
                        {
                                // UploadStats runs only after the highscore request has answered,
                                // whether that request succeeded or not.
                                CheckIfReset(reset => UploadStats());
                        }
                }
                
                public static void GotStats(int score, int newChests, int newDistance)
                {
                        // Only a better score replaces the stored one, while chests and distance
                        // accumulate. With Highscore 1200, a run with score 900, 2 chests and 0
                        // distance keeps 1200, adds 2 to TotalChests and marks an upload.
                        if (score > StatsPrefs.Highscore)
                        {
                                StatsPrefs.Highscore = score;
                                StatsPrefs.HasPendingUpload = true;
                        }
                        
                        if(newChests > 0)
                        {
                                StatsPrefs.TotalChests += newChests;
                                StatsPrefs.HasPendingUpload = true;
                        }
                        
                        if(newDistance > 0)
                        {
                                StatsPrefs.TotalDistance += newDistance;
                                StatsPrefs.HasPendingUpload = true;
                        }
                        
                        // This runs even when nothing changed in the run, so an upload left
                        // pending by an earlier failure is retried here too.
                        UploadIfPending();
                }
                
                private static void CheckIfReset(Action<bool> callback)
                {
                        GetHighscore((s, c) =>
                                {
                                        var reset = false;
                                        // reset is true only when the request succeeds and the
                                        // stored score is below 1, which after clamping means
                                        // exactly 0; a failed request gives false.
                                        if (s)
                                        {
                                                var highscore = DeserializeHighscore(c);
                                                if (highscore.Score < 1)
                                                {
                                                        reset = true;
                                                }
                                        }

                                        if(callback != null)
                                                callback(reset);
                                });
                }
                
                public static List<Highscore> DeserializeHighscores(string jsonString)
                {
                        var scores = new List<Highscore>();
                        
                        var jsonObj = JSONObject.Parse(jsonString);
                        var contentArray = jsonObj.GetArray("Content");
                        // Each array element is read as an object through Obj, and the entries
                        // keep their array order.
                        var jsons = contentArray.Select(c => c.Obj).ToList();
                        jsons.ForEach(c =>
                                      {
                                              var highscore = new Highscore();
                                              highscore.Name = c.GetString("Name");
                                              // JSON numbers are doubles, so these casts truncate
                                              // toward zero; negative scores are then clamped to
                                              // 0.
                                              highscore.Place = (int)c.GetNumber("Place");
                                              highscore.Score = (int)c.GetNumber("Score");

                                              if (highscore.Score < 0)
                                              {
                                                      highscore.Score = 0;
                                              }

                                              scores.Add(highscore);
                                      });
                        
                        return scores;
                }

                public static Highscore DeserializeHighscore(string jsonString)
                {
                        var jsonObj = JSONObject.Parse(jsonString);
                        // Expects Content to be a single object, unlike the array read by
                        // DeserializeHighscores.
                        var contentObj = jsonObj.GetObject("Content");
                        var highscore = new Highscore();
                        
                        highscore.Name = contentObj.GetString("Name");
                        highscore.Place = (int)contentObj.GetNumber("Place");
                        highscore.Score = (int)contentObj.GetNumber("Score");
                        
                        if (highscore.Score < 0)
                        {
                                highscore.Score = 0;
                        }
                        
                        return highscore;
                }
        }
        
        /// <summary>
        /// Plain holder for one leaderboard row or for the player's own highscore.
        /// </summary>
        public class Highscore
        {
                public string Name { get; set; }
                public int Score { get; set; }
                public int Place { get; set; }
        }
