using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the coin packs and the two offers through the platform store. A paid purchase grants the
/// goods and records its time under "purchaser_timeoflastbought", which turns the between-level ads
/// off and times the offers.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public static Purchaser Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "Purchaser";
                _instance = go.AddComponent<Purchaser>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    static Purchaser _instance;

    public const string PP_TIMEOFLASTBOUGHT = "purchaser_timeoflastbought";

    /// <summary>
    /// Store ids of the coin packs, indexed like PriceData.MoneyQuantity.
    /// </summary>
    public static string[] shopMoneyIDs = { "coins_pack_0", "coins_pack_1", "coins_pack_2", "coins_pack_3" };

    /// <summary>
    /// [0] is the big offer, [1] the energy offer.
    /// </summary>
    public static string[] offerIDs = { "offer_big", "offer_energy" };

    public void BuyShopItem(int pack)
    {
        Buy(shopMoneyIDs[pack], () => Constants.Instance.ChangeMoney(PriceData.Instance.MoneyQuantity[pack]));
    }

    public void BuyOfferItem(int offer)
    {
        Buy(offerIDs[offer], () =>
        {
            if (offer == 0)
                Offers.Instance.BigOfferBought();
            else
                Offers.Instance.EnergyOfferBought();
        });
    }

    void Buy(string productId, Action grant)
    {
        Store.Purchase(productId, id =>
        {
            grant();
            PlayerPrefs.SetString(PP_TIMEOFLASTBOUGHT, DateTime.Now.ToBinary().ToString());
            Debug.Log("Purchase complete: " + id);
        }, (id, reason) => Debug.Log("Purchase failed: " + id + ", " + reason));
    }

    public void RestorePurchases()
    {
        Store.RestoreTransactions(result => Debug.Log("RestorePurchases continuing: " + result));
    }

    /// <summary>
    /// The store's localized price, or string.Empty while the store does not know it.
    /// </summary>
    public string GetItemPrice(string productId)
    {
        return Store.LocalizedPrice(productId);
    }

    /// <summary>
    /// The store's price as a number, or 0 while the store does not know it.
    /// </summary>
    public decimal GetItemPriceDecimal(string productId)
    {
        return Store.Price(productId);
    }
}
