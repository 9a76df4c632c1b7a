/*
 * Fills one shop entry's price and quantity labels on Start from the PriceData tables. The table
 * is chosen by type and the row by n, so n must be a valid index for that type's arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopInfoPriceData : MonoBehaviour {

    public enum ShopType { money, energy, rewind, slow, eraser };
    public ShopType type;
    public int n;

    public Text textPrice, textQuantity;

    void Start()
    {
        PriceData pData = PriceData.Instance;
        switch (type)
        {
            case ShopType.money:
                {
                    textPrice.text = "$" + pData.MoneyPrice[n].ToString();
                    textQuantity.text = pData.MoneyQuantity[n].ToString();
                    // Entries other than index 3 prefer the store's price string from Purchaser,
                    // keeping the "$" table price when it returns an empty string.
                    if (n != 3)
                    {
                        string s = Purchaser.Instance.GetItemPrice(Purchaser.shopMoneyIDs[n]);
                        if (s != string.Empty)
                            textPrice.text = s;
                    }

                    break;
                }
            case ShopType.energy:
                {
                    textPrice.text = pData.EnergyPrice[n].ToString();
                    // The quantity label is optional for energy. Row 0 reads FULL, and other rows
                    // show the amount with a plus sign.
                    if (textQuantity != null)
                        if (n == 0)
                            textQuantity.text = "FULL";
                        else
                            textQuantity.text = "+" + pData.EnergyQuantity[n].ToString();

                    break;
                }
            case ShopType.rewind:
                {
                    textPrice.text = pData.RewindPrice[n].ToString();
                    textQuantity.text = pData.RewindQuantity[n].ToString();

                    break;
                }
            case ShopType.slow:
                {
                    textPrice.text = pData.SlowPrice[n].ToString();
                    textQuantity.text = pData.SlowQuantity[n].ToString();
                    break;
                }
            case ShopType.eraser:
                {
                    textPrice.text = pData.EraserPrice[n].ToString();
                    textQuantity.text = pData.EraserQuantity[n].ToString();
                    break;
                }

        }
    }
}
