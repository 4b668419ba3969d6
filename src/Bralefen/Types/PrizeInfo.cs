namespace Bralefen.Types
{
    using Bralefen.Serialization;

    /// <summary>
    /// A prize as JSON: its prize code and how many of it.
    /// </summary>
    public class PrizeInfo : Jsonlizable
    {
        public PrizeInfo()
        {
            code = string.Empty;
            amount = 0;
        }

        public string code { get; set; }

        public int amount { get; set; }

        public virtual void GetObjectData(JsonlizationInfo info)
        {
            info.AddValue(() => code);
            info.AddValue(() => amount);
        }
    }
}
