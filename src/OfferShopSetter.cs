using UnityEngine;

/// <summary>
/// Swaps the plain shop for its offer version while the matching offer is active.
/// </summary>
public class OfferShopSetter : MonoBehaviour
{
    public GameObject Shop;
    public GameObject ShopWithOffer;
    public bool isBig = true;

    void Start()
    {
    }

    /// <summary>
    /// This only switches toward the offer version. Nothing here switches back when the offer ends.
    /// </summary>
    void Set()
    {
        if (isBig && Offers.Instance.offerBigAvailable)
        {
            Shop.SetActive(false);
            ShopWithOffer.SetActive(true);
        }

        if (!isBig && Offers.Instance.offerEnergyAvailable)
        {
            Shop.SetActive(false);
            ShopWithOffer.SetActive(true);
        }
    }

    /// <summary>
    /// The check runs every time the object is enabled, so the shop reflects offer state whenever
    /// it is shown.
    /// </summary>
    void OnEnable()
    {
        Set();
    }
}
