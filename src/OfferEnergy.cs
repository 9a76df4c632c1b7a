/*
 * Inspector asset for the energy offer: duration in hours, discount percent, prices, and the
 * energy capacity and money it grants.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OfferEnergy", menuName = "OfferEnergy")]
public class OfferEnergy : ScriptableObject
{
    public int hoursAvailable;

    public int percent;
    public int price;
    public int oldPrice;

    [Header("Number Of Prizes")]
    public int energyCapacityPlus;
    public int money;
}
