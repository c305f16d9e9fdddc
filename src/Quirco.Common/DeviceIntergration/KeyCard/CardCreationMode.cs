namespace Quirco.Common.DeviceIntergration.KeyCard
{
    public enum CardCreationMode
    {
        New,

        /// <summary>
        /// The new card replaces the cards issued before it.
        /// </summary>
        Override,
    }
}
