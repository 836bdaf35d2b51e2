namespace Fantasia.Imaging
{
    /// <summary>
    /// A dialog's answer. Ok is the same answer as OK, under the spelling one dialog uses.
    /// </summary>
    public enum ResultType
    {
        OK,
        Positive,
        Negative,
        Ok = OK,
    }
}
