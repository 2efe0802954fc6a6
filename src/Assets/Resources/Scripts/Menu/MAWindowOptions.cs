/*
 * Keeps an options window in step with stored preferences. Show first copies the OptionsPrefs
 * values into the checkboxes and labels and then lets the base window appear. Each checkbox
 * handler writes its change straight back to OptionsPrefs. Save pushes the current tutorial,
 * graphics and sound settings into the spawn and gameplay managers.
 */
using Dallevex.NGUIExtensions;
using UnityEngine;

        public class MAWindowOptions : UIWindow
        {
                public UILabel username;
                public UILabel startLevelLabel;
                public GameObject backButton;
                
                public UICheckbox tutorialCheckbox;
                public UICheckbox graphicsCheckbox1;
                public UICheckbox graphicsCheckbox2;
                public UICheckbox graphicsCheckbox3;
                public UICheckbox soundCheckbox;
                
               public override void Show()
                {
                        // Prefs are loaded before base.Show so the checkboxes already hold the
                        // stored values when the window appears.
                        GetPlayerPrefs();
                        base.Show();
                }
                
                /// <summary>
                /// The tutorial box is inverted relative to the stored flag: ticked means the
                /// tutorial should play and is stored as PlayedTutorial 0, while unticked stores 1.
                /// </summary>
                public void tutorialChecked(bool check)
                {
                        if(check == true)
                        {
                                OptionsPrefs.PlayedTutorial = 0;
                        }
                        else
                        {
                                OptionsPrefs.PlayedTutorial = 1;
                        }
                }
                /// <summary>
                /// Sound is stored directly, 1 for ticked and 0 for unticked, which matches the
                /// check in GetPlayerPrefs.
                /// </summary>
                public void soundChecked(bool check)
                {
                        if(check == true)
                        {
                                OptionsPrefs.SoundEnabled = 1;
                        }
                        else
                        {
                                OptionsPrefs.SoundEnabled = 0;
                        }
                }
                
                /// <summary>
                /// Ignores its argument and reads the three boxes in the order 1, 2, 3, storing the
                /// level of the first ticked one; if none is ticked, GraphicsLevel keeps its old
                /// value.
                /// </summary>
                public void graphicsChecked(bool check)
                {
                        if(graphicsCheckbox1.isChecked)
                        {
                                OptionsPrefs.GraphicsLevel = 1;
                        }
                        else if(graphicsCheckbox2.isChecked)
                        {
                                OptionsPrefs.GraphicsLevel = 2;
                        }
                        else if(graphicsCheckbox3.isChecked)
                        {
                                OptionsPrefs.GraphicsLevel = 3;
                        }
                }

                public void Save()
                {
                        int level=0;
                        // Is startlevel custom, or is it the start level?
                        if(!int.TryParse(startLevelLabel.text, out level))
                        {
                                level = 0;
                        }
                        // The tutorial value comes from the checkbox itself. Graphics and sound
                        // come from the stored prefs, which the handlers above keep current.
                        Singleton<SpawnManager>.Instance.tutorialSetActive(tutorialCheckbox.isChecked);
                        Singleton<GameplayManager>.Instance.graphicsLevelSet(OptionsPrefs.GraphicsLevel);
                        Singleton<GameplayManager>.Instance.setSound(OptionsPrefs.SoundEnabled);
                }

                void GetPlayerPrefs()
                {
                        // A stored 0 ticks the tutorial box; any other value leaves it unticked.
                        if(OptionsPrefs.PlayedTutorial == 0)
                        {
                                tutorialCheckbox.isChecked = true;
                        }
                        else
                        {
                                tutorialCheckbox.isChecked = false;
                        }
                        
                        // Levels 3 and 2 tick their own box; every other value, including 0 or
                        // anything out of range, falls back to box 1.
                        if(OptionsPrefs.GraphicsLevel == 3)
                        {
                                graphicsCheckbox3.isChecked = true;
                        }
                        
                        else if(OptionsPrefs.GraphicsLevel == 2)
                        {
                                graphicsCheckbox2.isChecked = true;
                        }
                        else
                        {
                                graphicsCheckbox1.isChecked = true;
                        }
                        
                        soundCheckbox.isChecked = OptionsPrefs.SoundEnabled == 1;
                        username.text = GamePrefs.PlayerName;
                        startLevelLabel.text = OptionsPrefs.PlayedTutorial.ToString();
                }

        }
