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
    /// Switches to the offer version while the offer runs, and back to the plain shop once it ends.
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

        if (isBig ? !Offers.Instance.offerBigAvailable : !Offers.Instance.offerEnergyAvailable)
        {
            Shop.SetActive(true);
            ShopWithOffer.SetActive(false);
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
