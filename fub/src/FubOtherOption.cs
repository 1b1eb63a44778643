namespace fub
{
    /// <summary>
    /// Holds one option flag; UseHitaHint is false until set.
    /// </summary>
    public class FubOtherOption
    {
        /// <summary>
        /// 均縞検索に於けるHit Hintを使用するか
        /// </summary>
        public bool UseHitaHint;
    }
}
