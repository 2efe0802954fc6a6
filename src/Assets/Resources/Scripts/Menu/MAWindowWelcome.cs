/*
 * Handles first-run name entry. LoginClicked locks the form, checks the name locally and, if it
 * passes, registers it through PlayerWebManager. The reply carries either a full player object or
 * just an id string. A player object is accepted only when its HMAC checksum matches, and it then
 * seeds the local player id, stats and pending armory uploads. Both a rejected name and the
 * register callback finish with resetForm, which re-enables the button and swaps the loading
 * indicator back for the form.
 */
using System;
using Dallevex.NGUIExtensions;
using UnityEngine;
using Boomlagoon.JSON;

public class MAWindowWelcome : UIWindow
{
        public UILabel nameLabel;
        public UILabel messageLabel;
        public BoxCollider buttonCollider;
        public UIWindow startWindow;
        public GameObject form;
        public GameObject loading;
        
        public void LoginClicked()
        {
                // The form is locked before validation so a second click cannot start another
                // request; NameIsCorrect undoes this when it rejects the name.
                SetButtonEnabled(false);
                loading.SetActive(true);
                form.SetActive(false);
                
                string name = nameLabel.text;
                if(NameIsCorrect(name))
                {
                        PlayerWebManager.Register(name, (s, c) =>
                                {
                                        if (s == true)
                                        {
                                                //------------------------
                                                // Player registration is success
                                                //------------------------
                                                var init = JSONObject.Parse(c);
                                                var initContent = init.GetValue("Content");
                                                // When Content is a JSON object, it holds the id and
                                                // stats checked below; otherwise Content is expected
                                                // to be the id as a string.
                                                if(initContent.Obj != null)
                                                {
                                                        var json = initContent.Obj;
                                                        var checksum = init.GetString("Checksum");
                                                        var key = Singleton<SecurityManager>.Instance.NetworkingSecureKey;
                                                        // Recomputes the Base64 HMAC-MD5 of the
                                                        // re-serialized Content object with the shared
                                                        // networking key; the reply is accepted only if this
                                                        // equals its Checksum field.
                                                        var content = json.ToString().GenerateMD5Hash(key);

                                                        if (string.Equals(checksum, content))
                                                        {
                                                                var idString = json.GetString("Id");
                                                                // new Guid throws on a malformed Id, which would
                                                                // skip the resetForm call at the end of the
                                                                // callback.
                                                                GamePrefs.RegisterPlayer(new Guid(idString), name);

                                                                // Stats arrive as JSON numbers and are truncated to
                                                                // int.
                                                                StatsPrefs.Highscore = (int)json.GetNumber("Score");
                                                                StatsPrefs.TotalChests = (int)json.GetNumber("TotalChests");
                                                                StatsPrefs.TotalDistance = (int)json.GetNumber("TotalDistance");

                                                                // Both armory flags are raised so the next
                                                                // UploadIfPending pushes the local hammers and
                                                                // armors.
                                                                ArmoryPrefs.HasPendingArmorUpload = true;
                                                                ArmoryPrefs.HasPendingHammerUpload = true;

                                                                Singleton<WindowManager>.Instance.Show(startWindow);
                                                        }
                                                        else
                                                        {
                                                                messageLabel.text = "An unknown error occured";
                                                        }
                                                }
                                                else
                                                {
                                                        // On this path, Content's string value becomes the
                                                        // player id and no stats are copied.
                                                        var idString = initContent.Str;
                                                        GamePrefs.RegisterPlayer(new Guid(idString), name);
                                                        Singleton<WindowManager>.Instance.Show(startWindow);
                                                }
                                        }
                                        else
                                        {
                                                // On failure, c is the error text from WebManager,
                                                // such as Connection error! or the server's Content
                                                // message.
                                                messageLabel.text = c;
                                        }

                                        resetForm();
                                });
                }
        }
        
        //------------------------
        // Checks the name for unwanted characters and length
        //------------------------
        private bool NameIsCorrect(string name)
        {
                // The checks run in order. An empty name gets the letters message because
                // IsAlphaNum rejects empty strings, and the length checks only run on alphanumeric
                // input. Valid lengths are 4 to 20 inclusive, e.g. abc fails and abcd passes.
                if (!name.IsAlphaNum())
                {
                        messageLabel.text = "Only enter LETTERS and NUMBERS";
                }
                else if (name.Length < 4)
                {
                        messageLabel.text = "Minimum length is 4 characters";
                }
                else if (name.Length > 20)
                {
                        messageLabel.text = "Maximum length is 20 characters";
                }
                else
                {
                        return true;
                }
                
                resetForm();
                
                return false;
        }

        /// <summary>
        /// These public methods set the same message texts that NameIsCorrect uses.
        /// </summary>
        public void notAlphaNum()
        {
                messageLabel.text = "Only enter LETTERS and NUMBERS";
        }

        public void nameTooLong()
        {
                messageLabel.text = "Maximum length is 20 characters";
        }
        
        private void resetForm()
        {
                SetButtonEnabled(true);
                loading.SetActive(false);
                form.SetActive(true);
        }
        
        private void SetButtonEnabled(bool enabled)
        {
                buttonCollider.enabled = enabled;
        }
}
