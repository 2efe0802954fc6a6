/*
 * Runs the in-app store window. When enabled, it fills each listed item's price label from
 * Unibiller if the store is ready; otherwise it hides the list and shows an error. It refreshes
 * the coin label in both cases. Bought takes a product id, finds the matching StoreItem and
 * dispatches its action string by name to one of the Buy methods. Each Buy method credits coins or
 * chests through the prefs classes and hands a description to chestUnlocker.
 */
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

        public class MAWindowStore : UIWindow
        {
                public GameObject storeList;
                public UILabel errorLabel;
                public UILabel coinLabel;
                public ChestUnlocker chestUnlocker;
                
                //------------------------
                // Items
                //------------------------
                
                public List<StoreItem> storeItems;

                private void OnEnable()
                {
                        if (StoreManager.UnibillIsReady)
                        {
                                storeList.SetActive(true);
                                storeItems.ForEach(s =>
                                {
                                        // An empty localized price shows the word error instead of
                                        // a blank label.
                                        var price = Unibiller.GetPurchasableItemById(s.id).localizedPriceString;
                                        if (string.IsNullOrEmpty(price))
                                        {
                                                price = "error";
                                        }
                                        s.price.text = price;
                                });
                        }
                        else
                        {
                                storeList.SetActive(false);
                                errorLabel.text = "Could not initialize the store";
                        }
                        
                        RefreshCoins();
                }

                public void Bought(string id)
                {
                        // Ids must be unique in storeItems, because SingleOrDefault throws on two
                        // matches. An unknown id skips the grant but still refreshes the coins.
                        var storeItem = storeItems.SingleOrDefault(s => s.id == id);
                        if (storeItem != null)
                        {
                                // SendMessage reaches private methods on this GameObject's
                                // components, so an action of Buy25000 calls that method. With
                                // DontRequireReceiver, an action name that matches no method does
                                // nothing and raises no error.
                                SendMessage(storeItem.action, options: SendMessageOptions.DontRequireReceiver);
                        }
                        RefreshCoins();
                }

                void Buy5000()
                {
                        StorePrefs.AddCoins(5000);
                        chestUnlocker.boughtFromStore("5000 gold", "ItemPortrait_Gold0");
                }

                void Buy25000()
                {
                        StorePrefs.AddCoins(25000);
                        chestUnlocker.boughtFromStore("25 000 gold", "ItemPortrait_Gold2");
                }

                void Buy75000()
                {
                        StorePrefs.AddCoins(75000);
                        chestUnlocker.boughtFromStore("75 000 gold", "ItemPortrait_Gold3");
                }

                void Buy150000()
                {
                        StorePrefs.AddCoins(150000);
                        chestUnlocker.boughtFromStore("150 000 gold", "ItemPortrait_Gold4");
                }

                void BuyTreasure()
                {
                        ArmoryPrefs.AddChest(ChestType.Rare, 1);
                        chestUnlocker.boughtFromStore("Treasure Chest", "ItemPortrait-ChestRare");
                }
                
                void Buy5Treasure()
                {
                        // Adds one rare chest per call, five in total, followed by a single store
                        // notification.
                        for(int i = 0; i < 5; i++ )
                        {
                                ArmoryPrefs.AddChest(ChestType.Rare, 1);
                        }
                        chestUnlocker.boughtFromStore("5x Treasure Chest", "ItemPortrait-ChestRare");
                }

                void RefreshCoins()
                {
                        // Shows the coin balance grouped by thousands plus an asterisk, e.g. 25000
                        // as 25,000* under an English culture.
                        coinLabel.text = StorePrefs.GetCoins().ToString("#,##0") + "*";
                }
        }
