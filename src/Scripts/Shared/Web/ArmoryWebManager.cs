/*
 * Uploads the player's owned hammers and armors to the server, with their levels and the equipped
 * item of each kind. The work is driven by two ArmoryPrefs flags. The Pend methods and
 * registration raise them, and UploadIfPending sends whichever are raised. Each request's callback
 * clears its flag only on success, so a failed upload is retried on a later call.
 */
using Boomlagoon.JSON;

public static class ArmoryWebManager
{
        private static string setHammersAction = "SetHammers";
        private static string setArmorsAction = "SetArmors";
        private static void SetHammers()
        {
                // Builds a body shaped like {Hammers:[{Id,Level},...], Hammer:equippedId}, with
                // the ids written as strings.
                var hammerContainer = new JSONObject();
                var hammers = new JSONArray();
                Singleton<ArmoryPrefs>.Instance
                        .GetMyWeapons()
                        .ForEach(h =>
                        {
                                var obj = new JSONObject();
                                obj.Add("Id", new JSONValue(h.Id.ToString()));
                                obj.Add("Level", new JSONValue(Singleton<ArmoryPrefs>.Instance.GetWeaponLevel(h)));
                                hammers.Add(new JSONValue(obj));
                        });
                hammerContainer.Add("Hammers", new JSONValue(hammers));
                hammerContainer.Add("Hammer", new JSONValue(Singleton<ArmoryPrefs>.Instance.GetCurrentHammer().Id.ToString()));

                // The flag is cleared only when the reply arrives, so calling UploadIfPending
                // again before then sends the hammers a second time.
                Singleton<WebManager>.Instance.WWWRequest(setHammersAction, (s, c) => ArmoryPrefs.HasPendingHammerUpload = !s, GamePrefs.PlayerGuid, hammerContainer, true);
        }
        private static void SetArmors()
        {
                // Uses the same shape as the hammer body, with the Armors list and the equipped
                // Armor id.
                var armorContainer = new JSONObject();
                var armors = new JSONArray();
                Singleton<ArmoryPrefs>.Instance
                        .GetMyArmors()
                        .ForEach(a =>
                        {
                                var obj = new JSONObject();
                                obj.Add("Id", new JSONValue(a.Id.ToString()));
                                obj.Add("Level", new JSONValue(Singleton<ArmoryPrefs>.Instance.GetArmorLevel(a)));
                                armors.Add(new JSONValue(obj));
                        });
                armorContainer.Add("Armors", new JSONValue(armors));
                armorContainer.Add("Armor", new JSONValue(Singleton<ArmoryPrefs>.Instance.GetCurrentArmor().Id.ToString()));

                Singleton<WebManager>.Instance.WWWRequest(setArmorsAction, (s, c) => ArmoryPrefs.HasPendingArmorUpload = !s, GamePrefs.PlayerGuid, armorContainer, true);
        }
        //------------------------
        // Sets the PendingUpload bool to true, so the next UploadIfPending will upload it
        //------------------------
        public static void PendHammerUpload()
        {
                // Only raises the flag; nothing is sent until UploadIfPending runs.
                ArmoryPrefs.HasPendingHammerUpload = true;
        }

        //------------------------
        // Sets the PendingUpload bool to true, so the next UploadIfPending will upload it
        //------------------------
        public static void PendArmorUpload()
        {
                ArmoryPrefs.HasPendingArmorUpload = true;
        }

        public static void UploadIfPending()
        {
                // The two flags are checked independently, so one call can send either request,
                // both or neither.
                if (ArmoryPrefs.HasPendingHammerUpload)
                {
                        SetHammers();
                }

                if (ArmoryPrefs.HasPendingArmorUpload)
                {
                        SetArmors();
                }
        }
}
