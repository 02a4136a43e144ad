namespace FenveRo.Models
{
    /// <summary>
    /// Identifies the application that produced or submitted data.
    /// </summary>
    public enum AppIdentifier
    {
        None = 0,
        PSNative = 1,
        PSConnect = 2,
        Evolve = 3,
        SysQue = 4,
        BrivaNex = 5,
        FieldOrders = 6,
        Novarc = 7,
    }
}
