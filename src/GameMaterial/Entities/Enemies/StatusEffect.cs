namespace GameMaterial.Entities.Enemies
{
    /// <summary>
    /// A value type: changing a copied effect leaves the original untouched.
    /// </summary>
    public struct StatusEffect
    {
        public float uDmg; //Amount of Damage
        public float uDur; //Duration of Damage
        public bool active; //Is status still going?
    }//struct StatusEffect
}//Namespace GameMaterial.Entities.Enemies
