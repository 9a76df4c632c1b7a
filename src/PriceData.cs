using UnityEngine;

/// <summary>
/// The shops' price and quantity tables, one row per pack. Coins are sold for dollars (MoneyPrice),
/// everything else for coins. Energy pack 0 refills to the maximum, so its quantity is not used.
/// Loaded from Resources/PriceData.
/// </summary>
[CreateAssetMenu(fileName = "PriceData", menuName = "PriceData")]
public class PriceData : ScriptableObject
{
    public static PriceData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<PriceData>("PriceData");
            }

            return _instance;
        }
    }

    static PriceData _instance;

    public float[] MoneyPrice;
    public int[] MoneyQuantity;

    public int[] EnergyPrice;
    public int[] EnergyQuantity;

    public int[] SlowPrice;
    public int[] SlowQuantity;

    public int[] RewindPrice;
    public int[] RewindQuantity;

    public int[] EraserPrice;
    public int[] EraserQuantity;
}
