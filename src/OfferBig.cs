/*
 * Inspector asset for the big offer: duration in hours, discount percent, prices, and the money
 * and three boost counts it grants.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OfferBig", menuName = "OfferBig")]
public class OfferBig : ScriptableObject
{
    public int hoursAvailable;

    public int percent;
    public int price;
    public int oldPrice;

    [Header("Number Of Prizes")]
    public int money;
    public int frostBoost;
    public int rewindBoost;
    public int eraserBoost;
}
