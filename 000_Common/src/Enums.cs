namespace Common
{
    // The plug-in builds caption keys such as "Lang.Enum.Public." + (int)value from these numbers,
    // so they must stay as they are.

    public enum ClientSource
    {
        Web = 1,
        Visit = 2,
        TheLines = 3
    }

    /// <summary>
    /// Values 1 to 5, as the hand-numbered caption keys Lang.Enum.DeliveryType.1 to .5 list them.
    /// </summary>
    public enum DeliveryType
    {
        Delivery = 1,
        Pickup = 2,
        Dropoff = 3,
        Pickup_Picking = 4,
        Delivery_Sorting = 5
    }

    /// <summary>
    /// The order fee's is_publish flag: 1 once the fee is released (sent).
    /// </summary>
    public enum OrderFeeStatus
    {
        Pending = 0,
        Sended = 1
    }

    /// <summary>
    /// Caption keys Lang.Enum.ProductChannel.Type.1 and .2.
    /// </summary>
    public enum ProductChannelType
    {
        Delivery = 1,
        Pickup = 2
    }

    /// <summary>
    /// A yes/no flag (IS_TAX, IS_INSURED are shown through Lang.Enum.Public.n): 1 yes, 0 no.
    /// </summary>
    public enum PublicEnum
    {
        Private = 0,
        Public = 1
    }

    /// <summary>
    /// The divisor of the volumetric weight, so the value is the mode itself.
    /// </summary>
    public enum VolumetricWeightMode
    {
        Mode6000 = 6000,
        Mode8000 = 8000
    }

    /// <summary>
    /// Captions Lang.Status.Client.0 and .2.
    /// </summary>
    public enum ClientStates
    {
        Normal = 0,
        Closed = 2
    }
}
