using UnityEngine;

namespace Dalmevan
{
    /// <summary>
    /// Name also picks the upgrade in GameManager.TryBuyObject. Cost is charged from the spendable
    /// score.
    /// </summary>
    [CreateAssetMenu(fileName = "Purchasable Data", menuName = "Purchasable/Purchasable Data", order = 1)]
    public class PurchasableData : ScriptableObject
    {
        public string Name;
        public int Cost, UnlockScore;
        public bool IsObject;
        //Can only be used if IsObject is true
        public Transform Object;
        //Pegs and paddle are placed in a location by the player
        public bool IsPlaced;
    }
}
