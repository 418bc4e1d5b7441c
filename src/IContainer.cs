namespace SynoVio.Interface
{
    /// <summary>
    /// テーブルの1行を受け取るレコード.
    /// </summary>
    public interface IContainer<T>
    {
        //--------------------------------------------------
        /// <summary>
        /// 行からフィールドを読み込む.
        /// </summary>
        /// <param name="row">読み込み行</param>
        //--------------------------------------------------
        void DoField( T row );
        //--------------------------------------------------
        /// <summary>
        /// インデックス番号の取得.
        /// </summary>
        /// <returns>インデックス番号</returns>
        //--------------------------------------------------
        int getidx();
    }
}
