namespace TALNEZO
{
    /// <summary>
    /// Stats of one unit kind. AttackSpeed is seconds between attacks; zero or less means one
    /// attack only.
    /// </summary>
    [System.Serializable]
    public class ShootObjStaticData
    {
        public float HP;
        public float Attack;
        public float AttackRange;
        public float AttackSpeed;
        public float MoveSpeed;
    }
}
