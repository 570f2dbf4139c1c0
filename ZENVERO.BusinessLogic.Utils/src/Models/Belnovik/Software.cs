namespace ZENVERO.BusinessLogic.Utils.Models.Belnovik
{
    /// <summary>
    /// The name is sent as is to the version service and written in the logs.
    /// </summary>
    public enum Software
    {
        Acad,
        Belnovik
    }
}
