namespace RMSPaymentAddin
{
    /// <summary>
    /// One request field for the PIN pad, by the name the definition file gives it, e.g. "ECR
    /// Transaction Amount" with the amount in cents.
    /// </summary>
    public class DataPacket
    {
        public string Name;
        public string Value;

        public DataPacket(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
